/*
 * Empties a folder in place so later steps can fill it from scratch, and creates the folder when
 * it is missing. Top-level files are deleted first, then each sub-folder with all its contents.
 */
using System.Diagnostics;
using System.IO;

namespace Albenor.Common.Update.Source
{
    static class BackupManager
    {
        /// <summary>
        /// Deletes all files and sub-folders; a missing folder is created.
        /// </summary>
        public static void ClearDirectory(string directoryName)
        {
            Trace.WriteLine(string.Format("{0} wird geleert ...", directoryName));
            DirectoryInfo info = new DirectoryInfo(directoryName);
            if (!info.Exists)
            {
                info.Create();
                return;
            }
            foreach (FileInfo file in info.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo subDirectory in info.GetDirectories())
            {
                // Passing true deletes the sub-folder recursively; without it, a sub-folder that
                // still holds anything would throw an IOException.
                subDirectory.Delete(true);
            }
        }
    }
}
