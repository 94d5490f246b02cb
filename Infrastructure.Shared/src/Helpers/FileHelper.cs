/*
 * Wraps common file and folder operations: reads and writes that open with FileShare.ReadWrite so
 * files held open by other processes can still be used, attribute clearing, recursive copies and
 * version lookup. The attribute methods return exception text on error and an empty string on
 * success. CopyFilesRecursively swallows per-file copy errors, while CopyDirectory lets any
 * exception propagate.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Infrastructure.Shared.Helpers
{
    public class FileHelper
    {
        /// <summary>
        /// 파일 내용을 읽고 마칩니다(다른 프로세스에서 사용중이어도 읽힙니다.).
        /// </summary>
        /// <param name="path"></param>
        /// <param name="encoding"></param>
        /// <returns></returns>
        public static string ReadAllText(string path, Encoding? encoding = null)
        {
            encoding ??= Encoding.UTF8;

            // The final true lets a byte order mark override the given encoding, so a UTF-16 file
            // with a BOM is still read correctly under the UTF-8 default.
            var fileStreamWithReadWriteAccess = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), encoding, true);
            string txt = fileStreamWithReadWriteAccess.ReadToEnd();
            fileStreamWithReadWriteAccess.Close();
            fileStreamWithReadWriteAccess.Dispose();
            return txt;
        }

        public static void WriteAllText(string path, string? contents)
        {
            // Null contents produce an empty file, and GetBytes adds no byte order mark.
            byte[] txtBytes = Encoding.UTF8.GetBytes(contents ?? "");

            using FileStream fs = new(path, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            fs.Write(txtBytes, 0, txtBytes.Length);
            // Flush(true) also asks the OS to push its buffers to disk before the stream closes.
            fs.Flush(true);
        }

        public static byte[] GetBytes(string path)
        {
            using var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // The buffer is sized from the length at open time; ReadExactly throws if fewer bytes
            // can be read.
            var data = new byte[file.Length];
            file.ReadExactly(data, 0, data.Length);

            return data;
        }

        public static void Create(string path)
        {
            // File.Create makes a new empty file or truncates an existing one to zero length.
            FileStream myFs = File.Create(path);
            myFs.Close();
            myFs.Dispose();
        }

        public static string RemoveFileReadonly(string path)
        {
            try
            {
                // The check matches the text form of the attribute flags; setting Normal then
                // clears every other attribute too, such as Hidden.
                if (File.GetAttributes(path).ToString().Contains("ReadOnly", StringComparison.OrdinalIgnoreCase))
                    File.SetAttributes(path, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }

            return string.Empty;
        }

        public static string RemoveFolderReadonly(string dirPath)
        {
            try
            {
                // Only descendants are listed, so the attributes of dirPath itself stay unchanged.
                string[] dataDirs = Directory.GetDirectories(dirPath, "*.*", SearchOption.AllDirectories);
                string[] dataFiles = Directory.GetFiles(dirPath, "*.*", SearchOption.AllDirectories);

                foreach (string subDir in dataDirs)
                {
                    var dir = new DirectoryInfo(subDir);
                    dir.Attributes = FileAttributes.None;
                }

                foreach (string subFile in dataFiles)
                    File.SetAttributes(subFile, FileAttributes.Normal);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return string.Empty;
        }

        public static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase));

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                // Target paths come from replacing every occurrence of sourcePath, ignoring case.
                // For example, source C:\a and target D:\b map C:\a\x\y.txt to D:\b\x\y.txt. A
                // failed copy is skipped silently.
                try { File.Copy(newPath, newPath.Replace(sourcePath, targetPath, StringComparison.OrdinalIgnoreCase), true); }
                catch (Exception) { }
            }
        }

        public static void CopyDirectory(string srcPath, string destPath)
        {
            // A missing source returns without creating anything; existing destination files are
            // overwritten.
            if (!Directory.Exists(srcPath))
                return;

            if (!Directory.Exists(destPath))
                Directory.CreateDirectory(destPath);
            DirectoryInfo dir = new(srcPath);
            foreach (FileSystemInfo fileSystem in dir.GetFileSystemInfos())
            {
                if (fileSystem is DirectoryInfo d)
                {
                    if (!Directory.Exists(destPath + @"\" + fileSystem.Name))
                        Directory.CreateDirectory(destPath + @"\" + fileSystem.Name);
                    // Recursion copies each subfolder by the same rules, building child paths with
                    // a backslash.
                    CopyDirectory(d.FullName, destPath + @"\" + fileSystem.Name);
                }
                else
                    File.Copy(fileSystem.FullName, destPath + @"\" + fileSystem.Name, true);
            }
        }

        /// <summary>
        /// 명시된 파일의 버전을 반환합니다.
        /// </summary>
        public static string? GetVersionInfo(string filePath)
        {
            try
            {
                var versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                return $"{versionInfo.FileMajorPart}.{versionInfo.FileMinorPart}.{versionInfo.FileBuildPart}.{versionInfo.FilePrivatePart}";
            }
            catch
            {
                return null;
            }
        }
    }
}
