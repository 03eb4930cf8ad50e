/*
 * Tests that AtlasAI keeps remembered values per app name across re-initialization and can read
 * another app's values, and that GuardianLicenseService reads its saved key back until the key
 * file is deleted; all tests share one temporary data directory per run.
 */
using System;
using System.IO;
using AtlasPlatform;
using Xunit;

namespace AtlasGuardian.Tests
{
    public class AtlasStoreTests
    {
        // On Mono, LocalApplicationData follows XDG_DATA_HOME.
        static AtlasStoreTests()
        {
            // Runs once before any test, so each run starts with an empty, unique data directory
            // instead of reusing real stored data.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "atlas-tests-" + Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void RememberedValueIsReadBackFromFile()
        {
            AtlasAI.Initialize("atlas-guardian");
            AtlasAI.Remember("lastCheck", "2024-05-01 10:00");
            // Switching to another app and back checks that the value survives re-initialization.
            AtlasAI.Initialize("driveclear-pro");
            AtlasAI.Initialize("atlas-guardian");
            Assert.Equal("2024-05-01 10:00", AtlasAI.Recall("lastCheck"));
            // A key never remembered reads back as an empty string, not null.
            Assert.Equal("", AtlasAI.Recall("neverRemembered"));
        }

        [Fact]
        public void RecallFromReadsAnotherAppsMemory()
        {
            AtlasAI.Initialize("autobackup-pro");
            AtlasAI.Remember("lastBackup", "2024-05-02");
            AtlasAI.Initialize("atlas-guardian");
            // Current app is atlas-guardian here, so the value must come from autobackup-pro's
            // memory.
            Assert.Equal("2024-05-02", AtlasAI.RecallFrom("autobackup-pro", "lastBackup"));
        }

        [Fact]
        public void SavedKeyIsReadUntilKeyFileIsDeleted()
        {
            GuardianLicenseService.SaveAtlasKey("ATLAS-TEST-0001");
            Assert.Equal("ATLAS-TEST-0001", GuardianLicenseService.GetAtlasKey());
            // Once this file is gone GetAtlasKey returns empty, so the key is not kept in memory
            // after saving.
            File.Delete(GuardianLicenseService.AtlasKeyPath);
            Assert.Equal("", GuardianLicenseService.GetAtlasKey());
        }
    }
}
