/*
 * Stores the version string of each downloadable resource under "Version." plus its name; a
 * resource that has not been fetched reads as empty.
 */
using BelreMex.Services;
using Xamarin.Forms;

namespace BelreMex.Setting
{
    /// <summary>
    /// 端末にあるリソースのバージョン (未取得なら空)
    /// </summary>
    public class VersionSetting
    {
        static IDataStore Store => DependencyService.Get<IDataStore>();

        public string HazardMap => Get("HazardMap");
        public string OfflineMap => Get("OfflineMap");
        public string Contents => Get("Contents");
        public string EvacuationSite => Get("EvacuationSite");
        public string EvacuationShelters => Get("EvacuationShelters");
        public string Images => Get("Images");

        /// <summary>
        /// Set accepts any key, so a version can be read back through a property only when the key
        /// matches that property's name, e.g. "HazardMap".
        /// </summary>
        public void Set(string key, string version)
        {
            Store.SetString("Version." + key, version);
        }

        static string Get(string key)
        {
            return Store.GetString("Version." + key, "");
        }
    }
}
