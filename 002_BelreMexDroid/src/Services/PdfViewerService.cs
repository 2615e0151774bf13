/*
 * Opens a local file in another app. The file at url is read into memory and copied to public
 * external storage under name plus its extension. It is then shown through an ACTION_VIEW intent
 * whose MIME type comes from the extension. The copy and launch run later on the main thread, and
 * a failure shows a short toast instead. Get returns null in every case.
 */
using System;
using System.IO;
using Android.Content;
using Android.Net;
using Android.Widget;
using AndroidX.Core.Content;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

using File = Java.IO.File;

[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.PdfViewerService))]

namespace BelreMex.Droid.Services;

public class PdfViewerService : IPdfViewer
{
    public View Get(string name, string url)
    {
        byte[] bytes;
        string mimeType = "";
        string path;

        string extension = Path.GetExtension(url);

        switch (extension.ToLower())
        {
            case ".doc":
            case ".docx":
                mimeType = "application/msword";
                break;
            case ".pdf":
                mimeType = "application/pdf";
                break;
            case ".xls":
            case ".xlsx":
                mimeType = "application/vnd.ms-excel";
                break;
            case ".jpg":
            case ".jpeg":
            case ".png":
                mimeType = "image/jpeg";
                break;
            default:
                mimeType = "*/*";
                break;
        }
 
        var context = Forms.Context;
 
        try
        {
            // ReadWrite sharing lets the file be read while another handle still has it open for
            // writing.
            using (var sr = new FileStream(url, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                bytes = new byte[sr.Length];
                sr.Read(bytes, 0, (int)sr.Length);
            }

            // ファイルを外部ストレージにコピー
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Intent intent = null;
                    if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Kitkat)
                    {
                        path = Android.OS.Environment.ExternalStorageDirectory.Path + "/Download/" + name + extension;
                        System.IO.File.WriteAllBytes(path, bytes);
                        File file = new File(path);
                        file.SetReadable(true);
 
                        // The authority must match a FileProvider declared in the manifest as the
                        // package name plus ".fileprovider"; otherwise GetUriForFile throws and
                        // the toast is shown.
                        var fileUri = FileProvider.GetUriForFile(
                        context,
                        context.PackageName + ".fileprovider",
                        file);
 
                        if (mimeType == null) { mimeType = "*/*"; }
                        intent = new Intent(Intent.ActionView);
                        intent.SetDataAndType(fileUri, mimeType);
                        intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                        intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.NoHistory);
 
                        // Besides the flags on the intent, each app that can handle it gets an
                        // explicit grant on the URI.
                        var resInfoList = context.PackageManager.QueryIntentActivities(intent, Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
                        foreach (var resolveInfo in resInfoList)
                        {
                            var packageName = resolveInfo.ActivityInfo.PackageName;
                            context.GrantUriPermission(packageName, fileUri, ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission | ActivityFlags.GrantPrefixUriPermission);
                        }
                    }
                    else
                    {
                        path = Android.OS.Environment.ExternalStorageDirectory.Path + "/" + name + extension;
                        System.IO.File.WriteAllBytes(path, bytes);
                        var file = new File(path);
                        file.SetReadable(true);
                        var uri = Android.Net.Uri.Parse("file://" + path);
                        intent = new Intent(Intent.ActionView);
                        intent.SetDataAndType(uri, mimeType);
                        intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                    }
                    // With no app for the MIME type this throws ActivityNotFoundException, which
                    // is caught below.
                    context.StartActivity(intent);
                }
                // A failed copy (e.g. no storage permission) is reported as no viewer app, as the
                // outer catch does for a failed read.
                catch (Exception)
                {
                    Toast.MakeText(context, "NoApplication", ToastLength.Short).Show();
                }
            });
        }
        catch (Exception)
        {
            Toast.MakeText(context, "NoApplication", ToastLength.Short).Show();
        }
        // Returned before the main-thread work runs, so whether the viewer launched is not known
        // here.
        return null;
    }
}
