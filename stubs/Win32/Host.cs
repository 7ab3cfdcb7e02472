// Stand-in driver for the Windows stand-in: the answer of the next file or folder dialog, and the program window's state.
namespace Win32.StandIn
{
    public static class Host
    {
        // The path the next dialog answers with, taken by that dialog; with none set the dialog is cancelled.
        public static string DialogAnswer { get; set; }

        internal static string TakeAnswer()
        {
            string answer = DialogAnswer;
            DialogAnswer = null;
            return answer;
        }

        public static int WindowX => User32.s_X;
        public static int WindowY => User32.s_Y;
        public static int WindowWidth => User32.s_Width;
        public static int WindowHeight => User32.s_Height;
        public static uint WindowStyle => User32.s_Style;
        public static bool IsMinimized => User32.s_Minimized;
        public static bool IsMaximized => User32.s_Maximized;

        public static void Reset()
        {
            DialogAnswer = null;
            User32.Reset();
            Shell32.s_Folders.Clear();
        }
    }
}
