/*
 * Starts a WPF application showing MainWindow.
 */
using System;
using System.Windows;

namespace AtlasGuardian
{
    static class Program
    {
        /// <summary>
        /// WPF windows require a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            new Application().Run(new MainWindow());
        }
    }
}
