// Stand-in for the Windows common file dialogs (comdlg32.dll GetOpenFileName/GetSaveFileName): they answer with Win32.StandIn.Host.DialogAnswer.
namespace Win32
{
    // OPENFILENAME: the dialog writes the chosen path into file, which holds at most maxFile - 1 characters.
    public class OpenFileName
    {
        public string filter;
        public string file;
        public int maxFile;
        public string title;
    }

    public static class Comdlg32
    {
        public static bool GetOpenFileName(OpenFileName ofn) => Answer(ofn);
        public static bool GetSaveFileName(OpenFileName ofn) => Answer(ofn);

        // Cancelled, or a path longer than the buffer (FNERR_BUFFERTOOSMALL): false, file untouched.
        static bool Answer(OpenFileName ofn)
        {
            string path = StandIn.Host.TakeAnswer();
            if (path == null || path.Length >= ofn.maxFile) return false;
            ofn.file = path;
            return true;
        }
    }
}
