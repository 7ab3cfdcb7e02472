// Stand-in for the Windows folder dialog (shell32.dll SHBrowseForFolder/SHGetPathFromIDList): it answers with Win32.StandIn.Host.DialogAnswer.
using System;
using System.Collections.Generic;
using System.Text;

namespace Win32
{
    // BROWSEINFO
    public class BrowseInfo
    {
        public string title;
    }

    public static class Shell32
    {
        internal static readonly List<string> s_Folders = new List<string>();

        // The item id of the chosen folder, or zero when cancelled.
        public static IntPtr SHBrowseForFolder(BrowseInfo bi)
        {
            string path = StandIn.Host.TakeAnswer();
            if (path == null) return IntPtr.Zero;
            s_Folders.Add(path);
            return (IntPtr)s_Folders.Count;
        }

        public static bool SHGetPathFromIDList(IntPtr pidl, StringBuilder path)
        {
            int i = (int)pidl - 1;
            if (i < 0 || i >= s_Folders.Count) return false;
            path.Clear().Append(s_Folders[i]);
            return true;
        }
    }
}
