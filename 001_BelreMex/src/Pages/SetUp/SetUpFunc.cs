/*
 * Checks whether the app's stored resource versions differ from a server-supplied set, and updates
 * them by downloading and extracting one zip archive per out-of-date resource. IsRefreshResources
 * compares the six version fields of App.VersionInfo against a ResourceVersionItems and reports
 * whether any of them differs. RefreshResources first refuses to run once the end-of-service date
 * is reached. It then walks the resources in a fixed order: hazard map, offline map, contents,
 * evacuation sites, evacuation shelters, images. Each new version is recorded in App.VersionInfo
 * only after its archive succeeds, and the first failure stops the walk.
 */
using System;
using System.Threading.Tasks;
using BelreMex.Items;

namespace BelreMex.Pages.SetUp
{

    public static class SetUpFunc
    {

        /// <summary>
        /// Returns false only when all six versions match; a single difference, such as Images
        /// differing while the other five are equal, yields true. Equals is called on the
        /// App.VersionInfo side, so a null field there would throw.
        /// </summary>
        public static bool IsRefreshResources(ResourceVersionItems versions)
        {
            if (App.VersionInfo.OfflineMap.Equals(versions.OfflineMap) &&
                App.VersionInfo.Contents.Equals(versions.Contents) &&
                App.VersionInfo.EvacuationSite.Equals(versions.EvacuationSite) &&
                App.VersionInfo.EvacuationShelters.Equals(versions.EvacuationShelters) &&
                App.VersionInfo.HazardMap.Equals(versions.HazardMap) &&
                App.VersionInfo.Images.Equals(versions.Images))
            {
                return false;
            }


            return true;
        }

        public static async Task<bool> RefreshResources(AppItems appinfo)
        {
            try
            {
                var cts = new System.Threading.CancellationTokenSource();

                // A service end date of today or earlier, compared by date alone, shows an alert
                // on the main thread and returns false before any download. A null date skips this
                // check. The alert is not awaited, so false is returned before the user dismisses
                // it.
                if (appinfo.EndOfServiceDate != null && appinfo.EndOfServiceDate.Value.Date <= DateTime.Now.Date)
                {
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                            Localization.Translate.Get("AppName"),
                            Localization.Translate.Get("AppServiceEnd"), "OK"));
                    return false;
                }


                cts.Token.ThrowIfCancellationRequested();
                // Every resource block follows the same pattern. It is skipped if the stored
                // version already matches. Otherwise the archive is downloaded and extracted, the
                // new version is stored on success, and false is returned on failure so no later
                // resource is attempted.
                if (App.VersionInfo.HazardMap.Equals(appinfo.ResourceVersion.HazardMap) == false)
                {
                    var url = App.WebRequest.GetCDNUrl("map/hazard.zip");
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "hazard", "hazard.zip", cts.Token);

                    if (isSuccess)
                    {
                        // The version is recorded right after each success. If a later resource
                        // fails, those already updated keep their new versions, so a rerun fetches
                        // only what is still out of date.
                        App.VersionInfo.Set("HazardMap", appinfo.ResourceVersion.HazardMap);
                    }
                    else
                    {
                        return false;
                    }
                }

                cts.Token.ThrowIfCancellationRequested();
                if (App.VersionInfo.OfflineMap.Equals(appinfo.ResourceVersion.OfflineMap) == false)
                {
                    var url = App.WebRequest.GetCDNUrl("offlinemap/tiles.zip");
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "offlinemap", "tiles.zip", cts.Token, false);

                    if (isSuccess)
                    {
                        App.VersionInfo.Set("OfflineMap", appinfo.ResourceVersion.OfflineMap);
                    }
                    else
                    {
                        return false;
                    }
                }

                if (App.VersionInfo.Contents.Equals(appinfo.ResourceVersion.Contents) == false)
                {
                    var url = App.WebRequest.GetCDNUrl("contents/html.zip");
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "Contents", "html.zip", cts.Token);

                    if (isSuccess)
                    {
                        App.VersionInfo.Set("Contents", appinfo.ResourceVersion.Contents);
                    }
                    else
                    {
                        return false;
                    }
                }

                cts.Token.ThrowIfCancellationRequested();
                if (App.VersionInfo.EvacuationSite.Equals(appinfo.ResourceVersion.EvacuationSite) == false)
                {
                    var url = App.WebRequest.GetCDNUrl("map/EvacuationSite.zip");
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "EvacuationSite", "EvacuationSite.zip", cts.Token);

                    if (isSuccess)
                    {
                        App.VersionInfo.Set("EvacuationSite", appinfo.ResourceVersion.EvacuationSite);
                    }
                    else
                    {
                        return false;
                    }
                }

                cts.Token.ThrowIfCancellationRequested();
                if (App.VersionInfo.EvacuationShelters.Equals(appinfo.ResourceVersion.EvacuationShelters) == false)
                {
                    var url = App.WebRequest.GetCDNUrl("map/EvacuationShelters.zip");
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "EvacuationShelters", "EvacuationShelters.zip", cts.Token);

                    if (isSuccess)
                    {
                        App.VersionInfo.Set("EvacuationShelters", appinfo.ResourceVersion.EvacuationShelters);
                    }
                    else
                    {
                        return false;
                    }
                }

                if (App.VersionInfo.Images.Equals(appinfo.ResourceVersion.Images) == false)
                {
                    // The archive is chosen by the device's density string but is always saved as
                    // images.zip in the images folder.
                    var url = App.WebRequest.GetCDNUrl(string.Format("images/{0}.zip", App.MyDevice.DensityString));
                    var isSuccess = await Common.Functions.DownloadExtractZipFile(url
                        , "images", "images.zip", cts.Token);

                    if (isSuccess)
                    {
                        App.VersionInfo.Set("Images", appinfo.ResourceVersion.Images);
                    }
                    else
                    {
                        return false;
                    }
                }


                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation and any other exception both end as false, so callers only see
                // success or failure. Versions already recorded before the exception stay
                // recorded.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
