using System;
using System.IO;

namespace TA.SOLMEZO.Common
{
    public static class Routines
    {
        /// <summary>
        /// The folder of settings and data: Settings beside the executable, ending with a separator.
        /// </summary>
        public static string GetSettingFilePath()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
