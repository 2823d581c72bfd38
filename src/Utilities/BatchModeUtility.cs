/*
 * Detects a batch run by looking for -executeMethod in the process command line, and lets Quit
 * close the application only in that case. The check runs once, when the static fields are
 * initialized, and logs the command line it saw.
 */
using  System;
using UnityEngine;

namespace TalreLin.Geometry.Utilities
{
    public static class BatchModeUtility
    {
        private static bool exitEditor = true;

        private static bool shouldExit = IsRunningInBatchMode();

        public static bool IsRunningInBatchMode()
        {
            Debug.Log("CommandLine: " + Environment.CommandLine);
            return Environment.CommandLine.Contains("-executeMethod");
        }

        public static void Quit()
        {
            if (shouldExit)
            {
                Debug.Log("Application.Quit");
                Application.Quit();
            }
        }
    }
}
