// Stand-in for the Windows Script Host COM object (IWshRuntimeLibrary), which only Windows has.
// A shortcut is saved as a plain text file at its path, one "Name=Value" line per property.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        string Description { get; set; }
        string IconLocation { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShellClass
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            private readonly string fullName;

            public WshShortcut(string fullName)
            {
                this.fullName = fullName;
            }

            public string TargetPath { get; set; }
            public string Description { get; set; }
            public string IconLocation { get; set; }
            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllLines(fullName, new string[]
                {
                    "[Shortcut]",
                    "TargetPath=" + TargetPath,
                    "Description=" + Description,
                    "IconLocation=" + IconLocation,
                    "WorkingDirectory=" + WorkingDirectory,
                });
            }
        }
    }
}
