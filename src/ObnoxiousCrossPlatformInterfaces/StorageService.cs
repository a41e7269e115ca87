/*
 * Reads the older data files. Each loader finds its named file in app storage, undoes Base64 and
 * GZip through Compression.DecompressString and deserialises the XML into a list of the model
 * type. A missing or empty file gives an empty list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.WorkoutHistory;
using WELNOVO.Core.Utility;
using Xamarin.Forms;

namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    /// <summary>
    /// The older storage keeps one file per kind in app storage, each a list in the older format:
    /// XmlSerializer XML, GZip-compressed and Base64-encoded.
    /// </summary>
    public class StorageService : IGoddamnStorageService
    {
        /// <summary>
        /// The file service is fetched when the instance is built, so IFileManagement must be
        /// registered before a StorageService is created, as App does.
        /// </summary>
        readonly IFileManagement Files = DependencyService.Get<IFileManagement>();

        public List<TemplateModel> LoadTemplates()
        {
            return LoadList<TemplateModel>("templates.welnovo");
        }

        public List<CycleModel> LoadCycles()
        {
            return LoadList<CycleModel>("cycles.welnovo");
        }

        public List<WorkoutHistoryModel> LoadWorkoutHistory()
        {
            return LoadList<WorkoutHistoryModel>("workouthistory.welnovo");
        }

        public void SaveToDownloads(string fileName, string contents)
        {
            // Downloads lies directly under StoragePath, beside the PrivoLia folder rather than
            // inside it.
            Files.SaveToFile(Path.Combine(Files.StoragePath(), "Downloads", fileName), contents);
        }

        private List<T> LoadList<T>(string fileName)
        {
            var text = Files.LoadFromFile(Path.Combine(Files.AppStoragePath(), fileName));
            if (string.IsNullOrEmpty(text))
                return new List<T>();

            // The XML root must be a List<T> as XmlSerializer writes it; a corrupt file throws
            // rather than giving an empty list.
            var serializer = new XmlSerializer(typeof(List<T>));
            using (var reader = new StringReader(Compression.DecompressString(text)))
                return (List<T>)serializer.Deserialize(reader);
        }
    }
}
