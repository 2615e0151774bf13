/*
 * Device file access relative to the Personal folder, with each location given as a directory name
 * plus a file name; CreatePathToFile's file name defaults to empty.
 */
using System.Collections.Generic;

namespace BelreMex.Services
{
    /// <summary>
    /// 端末のファイル操作 (Personalフォルダ基準)
    /// </summary>
    public interface IFile
    {
        bool ExistsFile(string dirName, string fileName);
        List<string> GetDirectoryInFiles(string dirName);
        string CreatePathToFile(string dirName, string fileName = "");
        string LoadData(string dirName, string fileName);
    }
}
