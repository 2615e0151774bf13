/*
 * Checks the Android services against a fresh per-test folder: each test starts the app over that
 * folder, resolves IFile, IDataStore or ISQLite through DependencyService, and expects files,
 * preferences and databases under the folder's Documents directory, across a restart for
 * preferences.
 */
using System.IO;
using BelreMex.Droid.Services;
using BelreMex.Services;
using Xamarin.Forms;
using Xunit;

namespace BelreMex.Tests
{
    public class DroidServicesTests
    {
        [Fact]
        public void FilesAreSavedAndListedInTheDevicesFolder()
        {
            var folder = Device.NewFolder();
            Device.Start(folder);
            var files = DependencyService.Get<IFile>();
            var path = files.CreatePathToFile("images", "top_image1.png");
            Assert.StartsWith(Path.Combine(folder, "Documents"), path);
            // The test makes the images directory itself before writing to the returned path.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "picture");

            Assert.True(files.ExistsFile("images", "top_image1.png"));
            Assert.Equal(new[] { path }, files.GetDirectoryInFiles("images"));
            Assert.Equal("picture", files.LoadData("images", "top_image1.png"));
            // A file that does not exist gives null rather than an exception.
            Assert.Null(files.LoadData("images", "none.png"));
        }

        [Fact]
        public void PreferencesOutliveTheServiceAndARestart()
        {
            var folder = Device.NewFolder();
            Device.Start(folder);
            Assert.IsType<DataStoreService>(DependencyService.Get<IDataStore>());
            // Each call uses a new DataStoreService, so values read back must come from storage,
            // not from one instance.
            new DataStoreService().SetString("Lang", "ko");
            new DataStoreService().SetInt("Points.Puzzle", 5);
            Assert.Equal("ko", new DataStoreService().GetString("Lang", "ja"));

            Device.Start(folder);
            // After the second start over the same folder, the stored "ko" reaches App.User.Lang.
            Assert.Equal("ko", App.User.Lang);
            Assert.Equal(5, new DataStoreService().GetInt("Points.Puzzle", 0));
            // A missing key yields "" even though the default passed is null.
            Assert.Equal("", new DataStoreService().GetString("Missing", null));
        }

        [Fact]
        public void DatabasesOpenInTheDevicesFolder()
        {
            var folder = Device.NewFolder();
            Device.Start(folder);
            using (var db = DependencyService.Get<ISQLite>().GetConnection("notice.db3"))
            {
                db.Execute("create table t (x int)");
            }
            Assert.True(File.Exists(Path.Combine(folder, "Documents", "notice.db3")));
        }
    }
}
