/*
 * Exposes shell32's ShellExecute through P/Invoke, so callers can open or run a file with a chosen
 * window show command.
 */
using System;
using System.Runtime.InteropServices;

namespace Infrastructure.Shared.Win32
{
    public class Natives
    {
        [DllImport("shell32.dll", EntryPoint = "ShellExecute")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, ShowWindowCommands FsShowCmd);
    }
}
