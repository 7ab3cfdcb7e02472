// Stand-in for the Windows window calls (user32.dll): one program window whose place, size, style and show state are kept.
using System;
using System.Runtime.InteropServices;

namespace Win32
{
    public static class User32
    {
        const int GWL_STYLE = -16;
        const int SW_SHOWNORMAL = 1, SW_SHOWMINIMIZED = 2, SW_SHOWMAXIMIZED = 3, SW_RESTORE = 9;
        static readonly IntPtr s_Handle = (IntPtr)0x10010;

        internal static int s_X, s_Y, s_Width, s_Height;
        internal static uint s_Style;
        internal static bool s_Minimized, s_Maximized;

        static User32() => Reset();

        // As the player opens it: an overlapped window (WS_OVERLAPPEDWINDOW | WS_VISIBLE) the size of the engine's screen.
        internal static void Reset()
        {
            s_X = s_Y = 0;
            s_Width = UnityEngine.Screen.width;
            s_Height = UnityEngine.Screen.height;
            s_Style = 0x10CF0000;
            s_Minimized = s_Maximized = false;
        }

        public static IntPtr GetForegroundWindow() => s_Handle;

        // Only the style is kept; returns the one before, 0 for a wrong handle or index.
        public static int SetWindowLong(IntPtr hWnd, int nIndex, uint dwNewLong)
        {
            if (hWnd != s_Handle || nIndex != GWL_STYLE) return 0;
            uint old = s_Style;
            s_Style = dwNewLong;
            return (int)old;
        }

        public static bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
        {
            if (hWnd != s_Handle) return false;
            s_X = X; s_Y = Y; s_Width = cx; s_Height = cy;
            return true;
        }

        // The caller's RECT (left, top, right, bottom as ints) is filled as the native call fills it.
        public static bool GetWindowRect<T>(IntPtr hWnd, ref T lpRect) where T : struct
        {
            if (hWnd != s_Handle) return false;
            Span<int> r = MemoryMarshal.Cast<T, int>(MemoryMarshal.CreateSpan(ref lpRect, 1));
            r[0] = s_X; r[1] = s_Y; r[2] = s_X + s_Width; r[3] = s_Y + s_Height;
            return true;
        }

        // Maximized fills the engine's screen; a restore clears minimized first, else maximized, and keeps the place.
        public static bool ShowWindow(IntPtr hWnd, int nCmdShow)
        {
            if (hWnd != s_Handle) return false;
            switch (nCmdShow)
            {
                case SW_SHOWMINIMIZED: s_Minimized = true; break;
                case SW_SHOWMAXIMIZED:
                    s_Minimized = false;
                    s_Maximized = true;
                    s_X = s_Y = 0;
                    s_Width = UnityEngine.Screen.currentResolution.width;
                    s_Height = UnityEngine.Screen.currentResolution.height;
                    break;
                case SW_SHOWNORMAL: s_Minimized = s_Maximized = false; break;
                case SW_RESTORE: if (s_Minimized) s_Minimized = false; else s_Maximized = false; break;
            }
            return true;
        }
    }
}
