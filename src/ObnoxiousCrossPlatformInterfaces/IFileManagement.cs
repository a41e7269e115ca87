/*
 * Declares the platform file service that DataManagement uses for storage paths, text file reads
 * and writes, filtered listings and existence checks.
 */
using System.Collections.Generic;

namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    public interface IFileManagement
    {
        string StoragePath();
        string AppStoragePath();

        void SaveToFile(string path, string text);
        string LoadFromFile(string path);

        List<string> LoadFiles(string dirPath, string filter = "");
        List<string> LoadFromSubDirectories(string topPath, string filter = "");
        bool FileExists(string path);
    }
}
