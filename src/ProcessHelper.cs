/*
 * Starts external processes in two ways: an elevated relaunch through the shell's runas verb, and
 * a hidden run whose output is traced and whose exit code is returned.
 */
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace Albenor.Common.Update.Source
{
    static class ProcessHelper
    {
        public static void RunAsAdmin()
        {
            // Relaunches the current executable elevated, without arguments, and does not wait for
            // it.
            RunAsAdmin(Assembly.GetEntryAssembly().Location, null, true);
        }

        public static void RunAsAdmin(string fileName, string workingDir, bool useShell = true)
        {
            var startinfo = new ProcessStartInfo();
            startinfo.FileName = fileName;
            if (!string.IsNullOrEmpty(workingDir))
            {
                startinfo.WorkingDirectory = workingDir;
            }
            startinfo.UseShellExecute = useShell;
            // The runas verb takes effect only through shell execution, so with useShell false the
            // new process is not elevated.
            startinfo.Verb = "runas";

            // The returned Process is disposed at once while the started program keeps running.
            using (Process.Start(startinfo))
            {
                // Process not needed any more
            }
        }

        public static int StartAndWait(string fileName, string arguments)
        {
            // Both redirected streams are decoded with the same fixed code page instead of the
            // default encoding.
            Encoding encoding = Encoding.GetEncoding(850);
            using (Process proc = Process.Start(new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = arguments,
                UseShellExecute = false,
                ErrorDialog = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = encoding,
                StandardErrorEncoding = encoding,
                CreateNoWindow = true,
            }))
            using (StreamReader srOut = proc.StandardOutput)
            using (StreamReader srErr = proc.StandardError)
            {
                // Stderr is read alongside stdout, so a process filling the stderr pipe first
                // does not block both sides.
                Task<string> errorsTask = srErr.ReadToEndAsync();
                Trace.WriteLine(srOut.ReadToEnd());
                string errors = errorsTask.Result;
                if (!string.IsNullOrEmpty(errors))
                {
                    Trace.WriteLine("Error:");
                    Trace.WriteLine(errors);
                }
                // Waiting comes after both streams have been read to the end, so the exit code can
                // be read once the child has closed its output.
                proc.WaitForExit();
                return proc.ExitCode;
            }
        }
    }
}
