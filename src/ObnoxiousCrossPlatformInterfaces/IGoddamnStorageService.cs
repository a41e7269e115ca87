/*
 * Declares the platform source for stored templates, cycles and workout history. It also has a
 * method that writes named text contents to the downloads location.
 */
using System.Collections.Generic;
using WELNOVO.Core.Model.Cycle;
using WELNOVO.Core.Model.Template;
using WELNOVO.Core.Model.WorkoutHistory;

namespace PrivoLia.ObnoxiousCrossPlatformInterfaces
{
    public interface IGoddamnStorageService
    {
        List<TemplateModel> LoadTemplates();
        List<CycleModel> LoadCycles();
        List<WorkoutHistoryModel> LoadWorkoutHistory();
        void SaveToDownloads(string fileName, string contents);
    }
}
