using System.Collections.Generic;

namespace TELLAVIA
{
    /// <summary>
    /// A parsed folder listing returned by FTPClient.GetFilesAndFolders.
    /// </summary>
    public class FTPFileFolderList
    {
        public int StatusCode;
        public List<string> Folders = new List<string>();
        public List<string> Files = new List<string>();
    }
}
