/*
 * Starts the app by registering the file and storage services, then through Globals.DataManager
 * installing embedded templates, migrating legacy data and loading downloaded templates.
 */
using PrivoLia.Helpers;
using PrivoLia.ObnoxiousCrossPlatformInterfaces;
using PrivoLia.Pages.Menu;
using Xamarin.Forms;

namespace PrivoLia
{
    public class App : Application
    {
        public App()
        {
            // Globals builds DataManagement on first use, which asks for these services at once.
            DependencyService.Register<IFileManagement, FileManagement>();
            DependencyService.Register<IGoddamnStorageService, StorageService>();

            Globals.DataManager.InstallEmbeddedTemplates();
            Globals.DataManager.MigrateLegacyData();
            Globals.DataManager.LoadDownloadedTemplates();
            // Saved custom plates are read once here; WeightMath reads Globals.CustomPlates when
            // custom plates are on.
            Globals.CustomPlates = AppSettings.CustomPlates;

            MainPage = new MasterPage();
        }
    }
}
