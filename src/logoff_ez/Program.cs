/*
 * Finds each running process with a fixed name, looks up the session it runs in and logs that
 * session off through the WTS API. Main drives the loop, GetSessionIdFromProcessId turns a process
 * ID into a session ID, and LogOffUserBySessionId opens a handle to the local server, requests the
 * logoff and closes the handle.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace logoff_ez
{
    /// <summary>
    /// The only access right passed to OpenProcess below.
    /// </summary>
    [Flags]
    public enum ProcessAccessFlags : uint
    {
        QueryInformation = 0x00000400,
    }

    class Program
    {
        [DllImport("kernel32.dll")]
        static extern IntPtr OpenProcess(
            ProcessAccessFlags dwDesiredAccess,
            [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle,
            int dwProcessId);

        [DllImport("kernel32.dll")]
        static extern bool ProcessIdToSessionId(int dwProcessId, out int pSessionId);

        [DllImport("wtsapi32.dll")]
        static extern IntPtr WTSOpenServer([MarshalAs(UnmanagedType.LPStr)] string pServerName);

        [DllImport("wtsapi32.dll")]
        static extern void WTSCloseServer(IntPtr hServer);

        [DllImport("wtsapi32.dll")]
        static extern void WTSLogoffSession(IntPtr hServer, int sessionId, [MarshalAs(UnmanagedType.Bool)] bool bWait);

        static void Main(string[] args)
        {
            string processName = "ezvit"; // Substitua pelo nome do processo
            // The name is given without the ".exe" extension; if no process matches, the array is
            // empty and nothing is logged off.
            Process[] processes = Process.GetProcessesByName(processName);

            foreach (Process process in processes)
            {
                Console.WriteLine("Found process: " + process.ProcessName);

                foreach (ProcessThread thread in process.Threads)
                {
                    int sessionId = GetSessionIdFromProcessId(process.Id);
                    // Zero is the value left when the process can't be opened, so such processes
                    // are passed over; a process in session 2 leads to a logoff of session 2.
                    if (sessionId != 0)
                    {
                        Console.WriteLine($"Session ID for process {process.ProcessName} is {sessionId}");
                        LogOffUserBySessionId(sessionId);
                    }
                }
            }
        }

        /// <summary>
        /// Returns 0 when OpenProcess gives a null handle or a call throws, otherwise the ID
        /// written by ProcessIdToSessionId.
        /// </summary>
        static int GetSessionIdFromProcessId(int processId)
        {
            int sessionId = 0;
            try
            {
                IntPtr hProcess = OpenProcess(ProcessAccessFlags.QueryInformation, false, processId);
                if (hProcess != IntPtr.Zero)
                {
                    ProcessIdToSessionId(processId, out sessionId);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error getting session ID: " + ex.Message);
            }
            return sessionId;
        }

        static void LogOffUserBySessionId(int sessionId)
        {
            IntPtr hServer = IntPtr.Zero;
            try
            {
                hServer = WTSOpenServer(Environment.MachineName);
                // False makes the call return without waiting for the logoff to finish.
                WTSLogoffSession(hServer, sessionId, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error logging off user: " + ex.Message);
            }
            finally
            {
                // The handle is closed only if WTSOpenServer returned one.
                if (hServer != IntPtr.Zero)
                {
                    WTSCloseServer(hServer);
                }
            }
        }
    }
}
