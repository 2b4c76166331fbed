using System;
using System.Diagnostics;
using System.IO;

namespace Agilent.N5467A.Basics
{
    public static class BasicUtils
    {
        /// <summary>
        /// Kills every running process of the given name (the file name without extension).
        /// </summary>
        public static void KillProcessesWithSameName(string processName)
        {
            foreach (var process in Process.GetProcessesByName(processName))
            {
                // Each Process handle is disposed whether or not the kill works.
                using (process)
                {
                    try
                    {
                        // Kill does not wait for the exit. Only an already-exited process is
                        // tolerated; other failures, such as lacking rights, propagate.
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // It has exited meanwhile, which is what we want.
                    }
                }
            }
        }

        /// <summary>
        /// Whether this host is an Agilent scope: the Infiniium scope software is installed.
        /// </summary>
        public static bool IsAgilentScope()
        {
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            // An empty folder would make the check relative to the working directory, so no folder
            // means no scope.
            if (string.IsNullOrEmpty(programFiles))
            {
                return false;
            }
            return Directory.Exists(Path.Combine(programFiles, "Agilent", "Infiniium"));
        }
    }
}
