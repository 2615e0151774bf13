/*
 * Reads and writes app files below the Personal special folder, each addressed by a directory name
 * and a file name that CreatePathToFile joins onto it; CreatePathToTempFile does the same below
 * the Templates folder. Downloads use HttpClient or the nested WebClient with a timeout. They act
 * as a cache that skips the network when the target file already exists. Image downloads can be
 * resized to PNG before saving. Most failures in network or write steps come back as false or an
 * empty string, while directory creation, plain reads and deletes let exceptions through.
 */
using Android.Graphics;
using Android.Webkit;
using BelreMex.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BelreMex.FrontLog;


[assembly: Xamarin.Forms.Dependency(typeof(BelreMex.Droid.Services.FileService))]

namespace BelreMex.Droid.Services;

public class FileService : IFile
{
    public bool ExistsFile(string dirName, string fileName)
    {
        string path = CreatePathToFile(dirName, fileName);
        return System.IO.File.Exists(path);
    }

    public List<string> GetDirectoryInFiles(string dirName)
    {
        var ret = new List<string>();
        var path = CreatePathToFile(dirName);
        if (Directory.Exists(path))
        {
            ret.AddRange(Directory.GetFiles(path));
        }

        return ret;
    }

    /// <summary>
    /// An empty fileName leaves just the directory path, since Path.Combine ignores an empty part:
    /// ("logs", "") gives &lt;Personal&gt;/logs.
    /// </summary>
    public string CreatePathToFile(string dirName, string fileName = "")
    {
        return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), dirName), fileName);
    }

    public string CreatePathToTempFile(string dirName, string fileName = "")
    {
        return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Templates), dirName), fileName);
    }

    //Path指定
    public void CreateDirectory(string dirName)
    {
        //Path指定
        var directory = CreatePathToFile(dirName);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
    }

    public void DeleteFile(string dirName, string fileName)
    {
        if (ExistsFile(dirName, fileName))
        {
            var path = CreatePathToFile(dirName, fileName);
            System.IO.File.Delete(path);
        }
    }

    public string LoadData(string dirName, string fileName)
    {
        string path = CreatePathToFile(dirName, fileName);
        if (System.IO.File.Exists(path))
        {
            return System.IO.File.ReadAllText(path);
        }

        // Fallback location: every "files" in the Personal path becomes "app_appdata", and only
        // fileName is appended, without dirName. For example, /data/user/0/pkg/files with "a.json"
        // gives /data/user/0/pkg/app_appdata/a.json.
        string oldpath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        oldpath = oldpath.Replace("files", "app_appdata");
        oldpath = Path.Combine(oldpath, fileName);
        if (System.IO.File.Exists(oldpath))
        {
            return System.IO.File.ReadAllText(oldpath);
        }

        // Null, not an empty string, means that neither file exists.
        return null;
    }

    public async Task<bool> DownloadFile(string url, string dirName, string fileName, bool isClear = false)
    {
        // With isClear the cached copy is deleted first, which forces a fresh download.
        if (isClear)
        {
            DeleteFile(dirName, fileName);
        }

        // An existing file is taken as a complete earlier download and reported as success without
        // any request.
        if (ExistsFile(dirName, fileName))
        {
            return true;
        }

        try
        {
            using (var httpClient = new HttpClient())
            {
                httpClient.Timeout = TimeSpan.FromSeconds(10);
                var response = await httpClient.GetAsync(url);

                if (response != null)
                {
                    // A non-success status throws here, and the catch turns it into false.
                    response.EnsureSuccessStatusCode();

                    if (response.IsSuccessStatusCode)
                    {
                        var tempData = await response.Content.ReadAsStreamAsync();

                        var directory = CreatePathToFile(dirName);
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        // The whole body is buffered in memory and written in one call, so a
                        // failed read leaves no partial file.
                        using (var ms = new MemoryStream())
                        {
                            tempData.CopyTo(ms);
                            if (!SaveToDisk(ms.ToArray(), dirName, fileName, false))
                            {
                                return false;
                            }
                        }

                        return true;
                    }
                }
            }
        }
        catch
        {
            return false;
        }

        return false;
    }

    public string GetLocalPath(string fileName)
    {
        return Path.Combine("file:///android_asset/", fileName);
    }

    public string GetDownloadPath(string dir, string fileName)
    {
        return Path.Combine("file:///android_asset/", fileName);
    }

    public Stream GetSteam(string path)
    {
        // FileMode.Create truncates an existing file. The stream is opened for asynchronous writes
        // with no sharing, and the caller must dispose it.
        return new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
    }
    
    public byte[] GetBytes(string path)
    {
        if (System.IO.File.Exists(path))
        {
            return System.IO.File.ReadAllBytes(path);
        }

        return null;
    }

    public bool SaveToDisk(byte[] bytes, string dirName, string fileName, bool isClear)
    {
        var directory = CreatePathToFile(dirName);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        if (isClear)
        {
            // Clearing removes only the files directly in the directory; subdirectories are kept.
            ClearDirectoryInFiles(dirName);
        }

        var path = CreatePathToFile(dirName, fileName);

        try
        {
            // Only the write is guarded; a failing directory creation above throws instead of
            // returning false.
            System.IO.File.WriteAllBytes(path, bytes);
            return true;
        }
        catch
        {
            return false;
        }
    }

    public void SaveData(string dirName, string fileName, string text)
    {
        var directory = CreatePathToFile(dirName);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var path = CreatePathToFile(dirName, fileName);
        // Overwrites any existing file, and errors are not caught.
        System.IO.File.WriteAllText(path, text);
    }

    public void ClearDirectoryInFiles(string dirName)
    {
        var files = GetDirectoryInFiles(dirName);
        foreach (var path in files)
        {
            System.IO.File.Delete(path);
        }
    }

    public string SaveImageToTempFile(string url, string dirName, string fileName)
    {
        var directory = CreatePathToTempFile(dirName);
        
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        var file = Path.Combine(directory, fileName);

        try
        {
            if (!System.IO.File.Exists(file)) // まだキャッシュが出来ていなければDlしてキャッシュを保存
            {
                using (var client = new WebClient())
                {
                    // The value is in milliseconds; the nested WebClient applies it to both the
                    // request and the read/write phases.
                    client.Timeout = 5000;
                    var data = client.DownloadData(url);
                    System.IO.File.WriteAllBytes(file, data);
                }
            }

            // The path is returned whether the file was just downloaded or already cached; an
            // empty string means the download or write failed.
            return file;
        }
        catch
        {
            return "";
        }
    }

    public string SaveImageToDisk(string url, string dirName, string fileName, float width = 100,
        float height = 100, bool isClear = false)
    {
        var directory = CreatePathToFile(dirName);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        // Clearing happens before the cache check, so isClear always forces this file to be
        // downloaded again.
        if (isClear)
        {
            ClearDirectoryInFiles(dirName);
        }

        var file = Path.Combine(directory, fileName);
        
        try
        {
            if (!System.IO.File.Exists(file)) // まだキャッシュが出来ていなければDlしてキャッシュを保存
            {
                using (var client = new WebClient())
                {
                    client.Timeout = 5000;
                    byte[] data = client.DownloadData(url);
                    // Resizing stretches to exactly width by height without keeping the aspect
                    // ratio, and the saved bytes are PNG whatever extension fileName has.
                    var resize = ResizeImageAndroid(data, width, height);
                    System.IO.File.WriteAllBytes(file, resize);
                }
            }

            return file;
        }
        catch
        {
            return "";
        }
    }

    public static byte[] ResizeImageAndroid(byte[] imageData, float width, float height)
    {
        // Load the bitmap
        using var originalImage = BitmapFactory.DecodeByteArray(imageData, 0, imageData.Length);
        // Float sizes are truncated, so 99.9 becomes 99. With filtering off, pixels are sampled
        // nearest-neighbour. Data that cannot be decoded makes the scaling fail, and
        // SaveImageToDisk's catch then returns "".
        using var resizedImage = Bitmap.CreateScaledBitmap(originalImage, (int) width, (int) height, false);

        using (var ms = new MemoryStream())
        {
            // PNG is lossless, so the quality value 100 has no effect.
            resizedImage.Compress(Bitmap.CompressFormat.Png, 100, ms);
            return ms.ToArray();
        }
    }

    public void DeleteFolder(string dirName)
    {
        var targetDirectory = CreatePathToFile(dirName);
        Delete(targetDirectory);
    }

    public bool Rename(string sorce, string dest)
    {
        if(!System.IO.File.Exists(sorce))
        {
            return false;
        }
        
        // File.Move throws when dest already exists or its directory is missing; only a missing
        // source returns false.
        System.IO.File.Move(sorce, dest);
        return true;
    }

    private void Delete(string targetDirectoryPath)
    {
        if(!Directory.Exists(targetDirectoryPath))
        {
            return;
        }
        
        var files = Directory.GetFiles(targetDirectoryPath);
        
        for(int i = 0; i < files.Length; ++i)
        {
            var file = files[i];
            // Attributes are reset to Normal so that a read-only file can still be deleted.
            System.IO.File.SetAttributes(file, FileAttributes.Normal);
            System.IO.File.Delete(file);
        }

        var subDirectories = Directory.GetDirectories(targetDirectoryPath);
        foreach (var folder in subDirectories)
        {
            Delete(folder);
        }
        
        // A non-recursive delete is enough here, because files and subdirectories were removed
        // first.
        Directory.Delete(targetDirectoryPath, false);
    }

    public void ExShow(string text, byte[] file)
    {
    }
    
    /// <summary>
    /// Shadows System.Net.WebClient inside FileService, so new WebClient() here gets the timeout.
    /// The cast to HttpWebRequest limits it to http and https URLs; other schemes throw, and the
    /// callers then return "".
    /// </summary>
    class WebClient : System.Net.WebClient
    {
        public int Timeout { get; set; }

        protected override WebRequest GetWebRequest(System.Uri uri)
        {
            var lWebRequest = base.GetWebRequest(uri);
            lWebRequest.Timeout = Timeout;
            ((HttpWebRequest) lWebRequest).ReadWriteTimeout = Timeout;
            return lWebRequest;
        }
    }
}
