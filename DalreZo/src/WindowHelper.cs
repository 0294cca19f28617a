using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace DalreZo
{
    /// <summary>
    /// Changes a window's Win32 styles through its handle, and asks the main window for help or
    /// shows an error over it.
    /// </summary>
    public static class WindowHelper
    {
        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;
        private const int WS_SYSMENU = 0x00080000;
        private const int WS_EX_DLGMODALFRAME = 0x00000001;
        private const int WS_EX_CONTEXTHELP = 0x00000400;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOZORDER = 0x0004;
        private const uint SWP_FRAMECHANGED = 0x0020;
        private const int WM_SETICON = 0x0080;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int width, int height, uint flags);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public delegate void DelegateShowException(Exception ex);

        /// <summary>
        /// Sets the bits in add and clears the bits in remove of the style at index, then redraws
        /// the frame so the title bar shows the change.
        /// </summary>
        private static IntPtr ChangeStyle(Window window, int index, int add, int remove)
        {
            IntPtr hWnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hWnd, index, (GetWindowLong(hWnd, index) | add) & ~remove);
            SetWindowPos(hWnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOZORDER | SWP_FRAMECHANGED);
            return hWnd;
        }

        public static void RemoveIcon(Window window)
        {
            // A modal dialog frame has no icon; the icons the window already holds are cleared
            // too (small, then big).
            IntPtr hWnd = ChangeStyle(window, GWL_EXSTYLE, WS_EX_DLGMODALFRAME, 0);
            SendMessage(hWnd, WM_SETICON, new IntPtr(0), IntPtr.Zero);
            SendMessage(hWnd, WM_SETICON, new IntPtr(1), IntPtr.Zero);
        }

        public static void AddContextHelp(Window window)
        {
            // The title bar shows the help button only on a window without minimize and
            // maximize buttons.
            ChangeStyle(window, GWL_STYLE, 0, WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
            ChangeStyle(window, GWL_EXSTYLE, WS_EX_CONTEXTHELP, 0);
        }

        public static void RemoveSystemMenu(Window window)
        {
            ChangeStyle(window, GWL_STYLE, 0, WS_SYSMENU);
        }

        public static void HideMinimizeAndMaximizeButtons(Window window)
        {
            ChangeStyle(window, GWL_STYLE, 0, WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
        }

        /// <summary>
        /// The main window's command binding for Help opens the help window.
        /// </summary>
        public static void ShowHelp()
        {
            ApplicationCommands.Help.Execute(null, Application.Current.MainWindow);
        }

        public static void ShowException(Exception ex)
        {
            MessageBox.Show(Application.Current.MainWindow, ex.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
