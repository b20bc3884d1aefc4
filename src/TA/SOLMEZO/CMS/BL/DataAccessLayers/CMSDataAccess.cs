/*
 * Serializes whole lists of items to and from XML files and appends lines to text files. All three
 * operations run under one process-wide lock, so no two of these calls touch files at the same
 * time.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TA.SOLMEZO.CMS.BL.DataAccessLayers
{
    /// <summary>
    /// Reads and writes the XML and log files of the settings folder.
    /// </summary>
    public static class CMSDataAccess
    {
        /// <summary>
        /// Shared by all three methods and every file path, so a read of one file waits for a write
        /// to another.
        /// </summary>
        private static readonly object fileLock = new object();

        /// <summary>
        /// A missing file reads as an empty list.
        /// </summary>
        public static List<T> Read<T>(string filePath)
        {
            lock (fileLock)
            {
                // Callers can add to the empty list, and Write then creates the file.
                if (!File.Exists(filePath))
                    return new List<T>();
                using (FileStream stream = File.OpenRead(filePath))
                    return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
            }
        }

        public static void Write<T>(string filePath, List<T> items)
        {
            lock (fileLock)
            {
                // File.Create truncates an existing file, so afterwards the file holds exactly the
                // list given.
                using (FileStream stream = File.Create(filePath))
                    new XmlSerializer(typeof(List<T>)).Serialize(stream, items);
            }
        }

        public static void AppendLine(string filePath, string line)
        {
            lock (fileLock)
            {
                File.AppendAllText(filePath, line + System.Environment.NewLine);
            }
        }
    }
}
