/*
 * Packs a folder tree into a zip archive, and extracts or lists archives, using SharpZipLib.
 * CompressFolder walks the tree recursively and names each entry by its path relative to the root
 * folder. UnzipFile checks where each entry would land against the output folder before it creates
 * anything for that entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lorsavo.LorveVio.Core.Logger;
using ICSharpCode.SharpZipLib.Zip;
using Lorsavo.LorveVio.Core.Utils.Extensions;

namespace Lorsavo.LorveVio.Core.Utils
{
    public class ZipUtils
    {

        public ZipUtils()
        {

        }

        /// <summary>
        /// Creates or truncates the archive file, and closes it once the zip is finished.
        /// </summary>
        public static void ZipFile(string zipFileName, string zipContentPath)
        {
            using (var fileStream = File.Create(zipFileName))
            {
                ZipFile(fileStream, zipContentPath);
            }
        }

        public static void ZipFile(Stream stream, string zipContentPath)
        {
            using (var zipOutputStream = new ZipOutputStream(stream))
            {
                // Entry names are file paths with this many leading characters removed: for root
                // /data, the file /data/a/b.txt gives /a/b.txt, which CleanName turns into
                // a/b.txt. A root given with a trailing separator loses that separator too.
                int folderOffset = zipContentPath.Length;
                CompressFolder(zipContentPath, zipOutputStream, folderOffset);
                // Set before the using block disposes the ZipOutputStream, so disposal still
                // finishes the archive but leaves the caller's stream open.
                zipOutputStream.IsStreamOwner = false;
            }
        }

        public static void UnzipFile(Stream zipStream, string outputPath)
        {
            // Entries are visited in archive order. A folder entry only creates its folder; a file
            // entry overwrites any existing file at that path.
            var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipStream);

            foreach (ZipEntry entry in zipFile)
            {
                var extractPath = PathUtils.CombinePathForward(outputPath, entry.Name);
                // Names such as ../x that resolve outside outputPath are rejected, but entries
                // handled before the rejected one stay extracted.
                if (!IsInsideFolder(extractPath, outputPath))
                {
                    throw new InvalidDataException("Zip entry is outside the output folder: " + entry.Name);
                }
                Directory.CreateDirectory(Path.GetDirectoryName(extractPath));
                if (entry.IsFile)
                {
                    using (Stream zipStreamEntry = zipFile.GetInputStream(entry))
                    using (var fileStream = new FileStream(extractPath, FileMode.Create))
                    {
                        zipStreamEntry.CopyTo(fileStream);
                    }
                }
            }
        }

        public static List<string> ListContent(Stream zipStream)
        {
            var filesInsideZip = new List<string>();

            var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(zipStream);
            foreach (ZipEntry entry in zipFile)
            {
                filesInsideZip.Add(entry.Name);
            }
            return filesInsideZip;
        }

        //
        // Implementation
        //
        private static bool IsInsideFolder(string path, string folder)
        {
            // Both paths are made absolute and have trailing separators removed; an empty folder
            // stands for the current directory. Matching on the folder plus a separator keeps
            // /out2/x from counting as inside /out. The ordinal comparison is case-sensitive.
            var fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var fullPath = Path.GetFullPath(path)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (string.Equals(fullPath, fullFolder, StringComparison.Ordinal))
                return true;
            return fullPath.StartsWith(fullFolder + Path.DirectorySeparatorChar, StringComparison.Ordinal)
                || fullPath.StartsWith(fullFolder + Path.AltDirectorySeparatorChar, StringComparison.Ordinal);
        }

        private static void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
        {
            // This folder's files are written first, then each subfolder recursively with the same
            // offset; folders that hold no files produce no entries.
            string[] files = Directory.GetFiles(path);

            foreach (string filename in files)
            {
                FileInfo fileInfo = new FileInfo(filename);

                // Make the name in zip based on the folder
                string entryName = filename.Substring(folderOffset);

                // Remove drive from name and fix slash direction
                entryName = ZipEntry.CleanName(entryName);

                // Setup the entry data as required.

                // Crc and size are handled by the library for seakable streams
                // so no need to do them here.

                ZipEntry newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fileInfo.LastWriteTime;
                newEntry.Size = fileInfo.Length;

                zipStream.PutNextEntry(newEntry);

                using (FileStream streamReader = File.OpenRead(filename))
                {
                    streamReader.CopyTo(zipStream);
                }
                zipStream.CloseEntry();

            }

            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }
        }
    }
}
