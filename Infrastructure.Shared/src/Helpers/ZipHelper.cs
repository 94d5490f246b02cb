/*
 * Packs a directory into an in-memory zip, and gzips or un-gzips single files beside the original.
 * The zip takes the directory's own files plus the files one level down in each subdirectory;
 * deeper files and empty folders get no entries.
 */
using System.IO.Compression;

namespace Infrastructure.Shared.Helpers;
public static class ZipHelper
{
    #region SafelyCreateZipFromDirectory
    public static async Task<byte[]> SafelyCreateZipFromDirectory(string sourceDirectoryName)
    {
        using var ms = new MemoryStream();
        // leaveOpen is true so the memory stream outlives the archive, whose disposal writes the
        // zip's central directory; the bytes are taken only after this block ends.
        using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
        {
            var files = Directory.GetFiles(sourceDirectoryName);
            foreach (var file in files)
            {
                var fileName = Path.GetFileName(file);
                var entry = archive.CreateEntry(fileName);
                entry.LastWriteTime = File.GetLastWriteTime(file);
                // FileShare.ReadWrite lets a file that another process holds open for writing
                // still be read.
                await using (var fileStream = new FileStream(file,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite))
                await using (var entryStream = entry.Open())
                    await fileStream.CopyToAsync(entryStream);
            }
            var directories = Directory.GetDirectories(sourceDirectoryName);
            foreach (var directory in directories)
            {
                var dirName = Path.GetFileName(directory);
                var innerFiles = Directory.GetFiles(directory);
                foreach (var file in innerFiles)
                {
                    var fileName = Path.GetFileName(file);
                    // Subdirectory entries use a backslash separator, as in "logs\a.txt".
                    var entry = archive.CreateEntry(dirName + @"\" + fileName);
                    entry.LastWriteTime = File.GetLastWriteTime(file);
                    await using (var fileStream = new FileStream(file,
                        FileMode.Open,
                        FileAccess.Read,
                        FileShare.ReadWrite))
                    await using (var entryStream = entry.Open())
                        await fileStream.CopyToAsync(entryStream);
                }
            }
        }
        ms.Seek(0, SeekOrigin.Begin);
        await ms.FlushAsync();
        return ms.ToArray();
    }
    #endregion

    #region Gz
    /// <summary>
    /// Gzip to gz
    /// </summary>
    public static async Task CompressGz(FileInfo fileToCompress)
    {
        await using var originalFileStream = fileToCompress.OpenRead();
        // Only files that are not hidden and whose extension is not exactly ".gz" (case-sensitive)
        // are compressed, into "<name>.gz" next to the source; File.Create overwrites an existing
        // one.
        if ((File.GetAttributes(fileToCompress.FullName) & FileAttributes.Hidden) != FileAttributes.Hidden & fileToCompress.Extension != ".gz")
        {
            await using var compressedFileStream = File.Create(fileToCompress.FullName + ".gz");
            await using var compressionStream = new GZipStream(compressedFileStream, CompressionMode.Compress);
            await originalFileStream.CopyToAsync(compressionStream);
        }
    }

    /// <summary>
    /// gz to Gzip
    /// </summary>
    public static async Task DecompressGz(FileInfo gzFileInfo)
    {
        await using var originalFileStream = gzFileInfo.OpenRead();
        var currentFileName = gzFileInfo.FullName;
        // Strips the last extension, whatever it is: "log.txt.gz" gives "log.txt", and an existing
        // file of that name is overwritten.
        var newFileName = currentFileName.Remove(currentFileName.Length - gzFileInfo.Extension.Length);
        await using var decompressedFileStream = File.Create(newFileName);
        await using var decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress);
        await decompressionStream.CopyToAsync(decompressedFileStream);
    }
    #endregion
}
