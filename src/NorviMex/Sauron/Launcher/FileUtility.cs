using System.IO;

namespace NorviMex.Sauron.Launcher
{
    public static class FileUtility
    {
        /// <summary>
        /// Delete a folder and everything in it, if it exists
        /// </summary>
        public static void DeleteFolderAndChilds(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
    }
}
