/*
 * Walks a Toolhelp32 snapshot of running processes and compares each entry's executable name,
 * without its extension and ignoring case, against a given name. TerminateProcessByName ends every
 * match through OpenProcess and TerminateProcess, and it handles the calling process after the
 * walk and ends it only when asked. GetProcessIdsByName collects the matching ids, including the
 * caller's own. Both methods follow the same steps: set dwSize, call Process32First, call
 * Process32Next until it returns false, then close the snapshot handle. If the snapshot fails, the
 * first method does nothing and the second returns an empty list.
 */
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Infrastructure.Shared.Helpers;

#pragma warning disable CA1416 // 這個呼叫站台可從所有平台存取
public class Win32Process
{
    /// <summary>
    /// Sequential layout with Unicode strings makes this struct match the wide-character entry that
    /// the Unicode Process32 functions fill in. The field order and the 260-character inline name
    /// buffer must stay as they are.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct PROCESSENTRY32
    {
        public uint dwSize;
        public uint cntUsage;
        public uint th32ProcessID;
        public IntPtr th32DefaultHeapID;
        public uint th32ModuleID;
        public uint cntThreads;
        public uint th32ParentProcessID;
        public int pcPriClassBase;
        public uint dwFlags;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szExeFile;
    }

    private const uint PROCESS_TERMINATE = 0x0001;
    private const uint TH32CS_SNAPPROCESS = 0x00000002;

    [DllImport("kernel32.dll")]
    private static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool TerminateProcess(IntPtr hProcess, uint uExitCode);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr CreateToolhelp32Snapshot(uint dwFlags, uint th32ProcessID);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern bool Process32First(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern bool Process32Next(IntPtr hSnapshot, ref PROCESSENTRY32 lppe);

    [DllImport("kernel32.dll")]
    private static extern bool CloseHandle(IntPtr hObject);

    /// <summary>
    /// Terminates all processes with the specified name
    /// </summary>
    /// <param name="processName">Name of the process to terminate (without .exe extension)</param>
    public static void TerminateProcessByName(string processName, Process current, bool includeCurrent = true)
    {
        // Process32First needs dwSize set to the structure size before the first call; otherwise
        // it fails and no process is visited.
        var processEntry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };

        IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
        if (snapshot == IntPtr.Zero)
            return;

        bool foundSelf = false;
        if (Process32First(snapshot, ref processEntry))
        {
            do
            {
                // Removing the extension and comparing case-insensitively turns "Notepad.EXE" into
                // a match for a processName of "notepad".
                if (string.Equals(Path.GetFileNameWithoutExtension(processEntry.szExeFile), processName, StringComparison.OrdinalIgnoreCase))
                {
                    uint processId = processEntry.th32ProcessID;

                    // Don't terminate the current process
                    if (processId == current.Id)
                    {
                        foundSelf = true;
                        // Inside a do-while loop, continue jumps to the Process32Next condition,
                        // so the walk still moves past this entry.
                        continue;
                    }

                    IntPtr processHandle = OpenProcess(PROCESS_TERMINATE, false, processId);
                    if (processHandle != IntPtr.Zero)
                    {
                        // Processes that cannot be opened are skipped without notice, and each
                        // terminated process gets exit code 0.
                        TerminateProcess(processHandle, 0);
                        CloseHandle(processHandle);
                    }
                }
            } while (Process32Next(snapshot, ref processEntry));
        }

        // Terminate the current process last if specified and found
        if (foundSelf && includeCurrent)
        {
            // Ending the caller only after the loop lets every other match be terminated first.
            // Because includeCurrent defaults to true, a plain call also ends the calling process
            // when its name matches.
            IntPtr currentProcHandle = OpenProcess(PROCESS_TERMINATE, false, (uint)current.Id);
            if (currentProcHandle != IntPtr.Zero)
            {
                TerminateProcess(currentProcHandle, 0);
                CloseHandle(currentProcHandle);
            }
        }

        CloseHandle(snapshot);
    }

    /// <summary>
    /// Gets the process IDs of all processes with the specified name
    /// </summary>
    /// <param name="processName">Name of the process (without .exe extension)</param>
    /// <returns>List of process IDs matching the name</returns>
    public static List<int> GetProcessIdsByName(string processName)
    {
        var pids = new List<int>();
        var processEntry = new PROCESSENTRY32 { dwSize = (uint)Marshal.SizeOf(typeof(PROCESSENTRY32)) };

        IntPtr snapshot = CreateToolhelp32Snapshot(TH32CS_SNAPPROCESS, 0);
        if (snapshot == IntPtr.Zero)
            return pids;

        if (!Process32First(snapshot, ref processEntry))
        {
            CloseHandle(snapshot);
            return pids;
        }

        do
        {
            if (string.Equals(Path.GetFileNameWithoutExtension(processEntry.szExeFile), processName, StringComparison.OrdinalIgnoreCase))
            {
                uint processId = processEntry.th32ProcessID;
                // The current process is not excluded here, so its own id is included when its
                // name matches.
                pids.Add((int)processId);
            }
        } while (Process32Next(snapshot, ref processEntry));

        CloseHandle(snapshot);
        return pids;
    }
}
#pragma warning restore CA1416 // 這個呼叫站台可從所有平台存取
