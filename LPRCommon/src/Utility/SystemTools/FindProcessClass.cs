/*
 * Detects whether another copy of the current executable is running and, if so, brings its main
 * window to the front. Process details come from WMI queries on Win32_Process.
 * CheckForRunningProgram gathers candidate IDs by matching a substring of the executable path,
 * then compares each candidate's full path with the current process's path. The helpers each
 * enumerate every process and filter in code rather than in the query.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Management;

namespace LPRCommon.Utility.SystemTools
{
    public class FindProcessClass
    {
        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
        [DllImport("user32.dll")]
        internal static extern bool SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// Win32 message and command value that together ask a window to restore itself from the
        /// minimized or maximized state.
        /// </summary>
        static int WM_SYSCOMMAND = 0x0112;
        static int SC_RESTORE = 0xF120;

        private static string GetCommandLine(Process process)
        {
            StringBuilder arguments = new StringBuilder("");
            // The query filters by process ID, so at most one row is expected; each row is
            // appended with a trailing space.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
            {
                foreach (ManagementObject obj in searcher.Get())
                {
                    arguments.Append(obj["CommandLine"] + " ");
                }
            }
            return arguments.ToString();
        }

        public static string GetProcessCommandLineFromID(int ID)
        {
            string commandString = "";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Process");
            // Every process is scanned. A process whose command line WMI cannot report is skipped,
            // and an unknown ID yields an empty string.
            foreach (ManagementObject queryObj in searcher.Get())
            {
                if (queryObj["CommandLine"] != null)
                {
                    string commandLine = queryObj["CommandLine"].ToString();
                    int pID = int.Parse(queryObj["ProcessId"].ToString());
                    if (pID == ID)
                    {
                        commandString = commandLine;
                    }
                }
            }
            return commandString;
        }

        public static string GetProcessExecutePathFromID(int ID)
        {
            string executeString = "";
            // WMI is missing under Mono: there the path comes from the process itself (for this
            // process, the entry assembly, since the native executable is the mono runtime).
            if (Type.GetType("Mono.Runtime") != null)
                return ID == Process.GetCurrentProcess().Id ? System.Reflection.Assembly.GetEntryAssembly().Location : Process.GetProcessById(ID).MainModule.FileName;
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Process");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                if (queryObj["ExecutablePath"] != null)
                {
                    string execute = queryObj["ExecutablePath"].ToString();
                    int pID = int.Parse(queryObj["ProcessId"].ToString());
                    if (pID == ID)
                    {
                        executeString = execute;
                    }
                }
            }
            return executeString;
        }

        public static List<int> FindProcessesByName(string Name)
        {
            List<int> retValues = new List<int>();                
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Process");
            foreach (ManagementObject queryObj in searcher.Get())
            {
                if (queryObj["ExecutablePath"] != null)
                {
                    string execute = queryObj["ExecutablePath"].ToString();
                    int pID = int.Parse(queryObj["ProcessId"].ToString());
                    // This is a case-insensitive substring match on the whole path, so the name
                    // "app" also matches C:\apps\tool.exe.
                    if (execute.ToLower().Contains(Name.ToLower()))
                    {
                        retValues.Add(pID);
                    }
                }
            }
            return retValues;
        }

        public static bool CheckForRunningProgram()
        {
            Process currentProcess = Process.GetCurrentProcess();
            var currentProcessID = currentProcess.Id;
            // The full path of this process tells another copy of the same executable apart from
            // an unrelated program whose path merely contains the name.
            var currentProcessExecutePath = GetProcessExecutePathFromID(currentProcess.Id);
            List<int> results = FindProcessesByName(currentProcess.ProcessName);
            string foundProcessExecutePath = "";
            foreach(int ID in results) 
            {              
                if(currentProcessID != ID)
                {
                    foundProcessExecutePath = GetProcessExecutePathFromID(ID);
                    // The comparison is exact and case-sensitive, so a copy started from a
                    // different folder is not treated as already running.
                    if(currentProcessExecutePath == foundProcessExecutePath) 
                    {
                        var proc = Process.GetProcessById(ID);
                        IntPtr foundPointer = proc.MainWindowHandle;
                        // A zero handle means the other copy has no main window, but it still
                        // counts as running.
                        if (foundPointer != IntPtr.Zero)
                        {
                            SetForegroundWindow(foundPointer);
                            // After focusing, the restore command un-minimizes the window.
                            SendMessage(foundPointer, WM_SYSCOMMAND, SC_RESTORE, 0);
                        }

                        return true;
                    }
                }
                
            }
   
            return false;
        }
    }

}
