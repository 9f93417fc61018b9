/*
 * Small path helpers: resolving names against the application directory, taking the last segment
 * of a directory path, and deleting files whose names contain characters above code 256.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Albenor.Common.Update.Source
{
    static class PathHelper
    {
        /// <summary>
        /// Rooted names pass through unchanged. Relative ones are combined with
        /// CommandLine.Instance.ApplicationDir, so this needs Initialize to have run with a valid
        /// -application argument.
        /// </summary>
        public static string GetFullPath(string fileName)
        {
            if (Path.IsPathRooted(fileName))
            {
                return fileName;
            }
            string fullPath = Path.Combine(CommandLine.Instance.ApplicationDir, fileName);
            return fullPath;
        }

        /// <summary>
        /// Returns the last path segment with or without a trailing separator: C:\V6\abc and
        /// C:\V6\abc\ both give abc. A bare root such as C:\ gives null.
        /// </summary>
        public static string GetParentDirectoryNameFromDirectory(string directoryName)
        {
            string s = Path.GetFileName(directoryName);
            if (string.IsNullOrEmpty(s))
            {
                s = Path.GetFileName(Path.GetDirectoryName(directoryName));
            }
            return s;
        }

        /// <summary>
        /// True when any character code exceeds 256; null and empty names are never dubious.
        /// </summary>
        public static bool IsDubiousFileName(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                for (int i = 0; i < name.Length; i++)
                {
                    if (name[i] > 256)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only files directly in the directory are checked. Errors for a single file or for the
        /// whole directory are traced and swallowed, so one undeletable file does not stop the
        /// rest.
        /// </summary>
        public static void DeleteDubiousFiles(string directoryName)
        {
            try
            {
                DirectoryInfo info = new DirectoryInfo(directoryName);
                if (info != null)
                {
                    FileInfo[] files = info.GetFiles();
                    if (files != null && files.Length > 0)
                    {
                        foreach (var fileInfo in files)
                        {
                            try
                            {
                                if (IsDubiousFileName(fileInfo.Name))
                                {
                                    File.Delete(fileInfo.FullName);
                                }
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("DeleteDubiousFiles: " + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("DeleteDubiousFiles: " + ex.Message);
            }
        }
    }
}
