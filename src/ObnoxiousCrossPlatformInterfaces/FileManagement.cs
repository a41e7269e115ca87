/*
 * Implements IFileManagement on the local file system. App data sits in a PrivoLia folder inside
 * the local application data folder. Reading a missing file gives null, and writing creates the
 * parent folders first. The list loaders return the contents of the matching files sorted by path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    /// <summary>
    /// Plain file access. Everything lies under the user's local application data folder.
    /// </summary>
    public class FileManagement : IFileManagement
    {
        public string StoragePath()
        {
            // DoNotVerify returns the path even if the folder does not exist yet; SaveToFile
            // creates any folders it needs.
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);
        }

        public string AppStoragePath()
        {
            return Path.Combine(StoragePath(), "PrivoLia");
        }

        public void SaveToFile(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        public string LoadFromFile(string path)
        {
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        /// <summary>
        /// The filter is matched as a part of the file name; a missing folder gives no files.
        /// </summary>
        public List<string> LoadFiles(string dirPath, string filter = "")
        {
            if (!Directory.Exists(dirPath))
                return new List<string>();

            // Contains is ordinal and case-sensitive, and the default empty filter matches every
            // file.
            return Directory.GetFiles(dirPath)
                .Where(f => Path.GetFileName(f).Contains(filter))
                .OrderBy(f => f)
                .Select(File.ReadAllText)
                .ToList();
        }

        public List<string> LoadFromSubDirectories(string topPath, string filter = "")
        {
            if (!Directory.Exists(topPath))
                return new List<string>();

            // Only one level of subfolders is read, and files lying directly in topPath are left
            // out.
            return Directory.GetDirectories(topPath).OrderBy(d => d).SelectMany(d => LoadFiles(d, filter)).ToList();
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }
    }
}
