/*
 * Finds running processes and brings their windows to the front through user32 calls.
 * GetProcessByName picks one process, and ActiveProcess restores and focuses its main window.
 * ActiveWindow instead enumerates every top-level window and maximizes and focuses each visible
 * one owned by the process. The process is passed to the enumeration callback through the static
 * MainProcess field, because the lParam argument is not used.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace TeachBoardEditor.Model
{
    internal static class ProcessManager
    {
        private const int SW_RESTORE = 9;
        private const int SW_MAXIMIZE = 3;
        private delegate bool WNDENUMPROC(IntPtr handle, IntPtr lParam);

        [DllImport("user32", EntryPoint = "EnumWindows")]
        private static extern bool EnumWindows(WNDENUMPROC lpEnumFunc, IntPtr lParam);

        [DllImport("user32", EntryPoint = "IsWindowVisible")]
        private static extern bool IsWindowVisible(IntPtr handle);

        [DllImport("user32", EntryPoint = "GetWindowThreadProcessId")]
        private static extern int GetWindowThreadProcessId
        (IntPtr handle,// ウィンドウへのハンドル
        out int lpdwProcessId); // プロセス識別子へのポインタ

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.None, ExactSpelling = false)]
        private extern static int ShowWindow(IntPtr hwnd, Int32 nCmdShow);

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.None, ExactSpelling = false)]
        private extern static int SetForegroundWindow(IntPtr hwnd);


        private static Process MainProcess { get; set; }


        public static Process GetProcessByName(string name)
        {
            Process[] process = Process.GetProcessesByName(name);

            for (int i = 0; i < process.Length; i++)
            {
                // The loop returns on its first pass, so the result is the first matching process,
                // or null when none match.
                return process[i];
            }

            return null;
        }
            
        public static bool ActiveProcess(Process proc)
        {
            IntPtr hWnd = proc.MainWindowHandle;
            // A process with no main window, such as one that is hidden or still starting, cannot
            // be activated.
            if( hWnd == IntPtr.Zero )
            {
                return false;
            }

            // Restore comes first so that a minimized window is shown before it takes focus.
            ShowWindow(hWnd, SW_RESTORE);
            // A zero return from SetForegroundWindow means focus was refused, so the method
            // reports false.
            if (SetForegroundWindow(hWnd) == 0)
            {
                return false;
            }

            return true;
        }

        public static void ActiveWindow(Process proc)
        {
            // The field is set only while EnumWindows runs, which is synchronous, and is cleared
            // afterwards.
            MainProcess = proc;
            EnumWindows(new WNDENUMPROC(EnumerateWindow), IntPtr.Zero);
            MainProcess = null;
        }

        private static bool EnumerateWindow(IntPtr handle, IntPtr lParam)
        {
            if (IsWindowVisible(handle))
            {
                MaximizeProcessWindow(handle);
            }

            // Returning true makes EnumWindows continue, so every visible window of the process is
            // handled, not just the first.
            return true;
        }

        private static void MaximizeProcessWindow(IntPtr handle)
        {
            int pid;
            GetWindowThreadProcessId(handle, out pid);

            // Windows that belong to any other process id are skipped.
            if (MainProcess.Id != pid)
            {
                return;
            }

            ShowWindow(handle, SW_MAXIMIZE);
            SetForegroundWindow(handle);
        }
    }
}
