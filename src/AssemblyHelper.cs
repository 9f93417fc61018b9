using System;
using System.IO;
using System.Reflection;

namespace Albenor.Common.Update.Source
{
    static class AssemblyHelper
    {
        /// <summary>
        /// The build time is the last write time of the assembly file.
        /// </summary>
        public static DateTime GetBuildDateTime(Assembly assembly)
        {
            return File.GetLastWriteTime(assembly.Location);
        }
    }
}
