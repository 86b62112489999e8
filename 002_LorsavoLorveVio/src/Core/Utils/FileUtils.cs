/*
 * Local directories are scanned into trees of FileStatEntry records. Two such trees are then
 * compared by name to list added, changed and deleted relative paths and to total the bytes of
 * added and changed files. GetFileStatListLocal builds the trees. CreateDiff walks them, using
 * GetFileOfCollection for name lookup, ToFilePathList to flatten new directories and
 * CalculateSizeSum for their sizes. MoveFiles and CopyDirectory work on real folders, while
 * BytesToHumanReadable and GetFileType format sizes and classify paths by extension.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Lorsavo.LorveVio.Core.Utils
{
    /// <summary>
    /// Utility functions for collecting filesystem meta data.
    /// </summary>
    public static class FileUtils
    {
        //classes
        public class FileStatEntry
        {
            /// <summary>
            /// Holds only the last path component, not a full path; lookups and diffs match on it.
            /// </summary>
            public string name = string.Empty;
            /// <summary>
            /// GetFileStatListLocal sets this to 0 for directories, and CalculateSizeSum ignores it
            /// for them, summing their children instead.
            /// </summary>
            public long size;
            public bool isDir;
            public DateTime creationTime;
            public DateTime lastChangeTime;
            public string href = string.Empty;
            /// <summary>
            /// Directories are listed only in recursive scans, so this is filled only there; files
            /// keep the empty list.
            /// </summary>
            public List<FileStatEntry> children = new List<FileStatEntry>();
        }

        public class FilePathChangeEntry
        {
            public ChangeState changeState;
            /// <summary>
            /// Relative to the diff root and joined with the platform separator by Path.Combine.
            /// </summary>
            public string path = string.Empty;

            public FilePathChangeEntry(string path, ChangeState changeState)
            {
                this.path = path;
                this.changeState = changeState;
            }
        }

        public enum FileType
        {
            Unknown,
            Text,
            Image,
            Audio,
            Video,
            Pdf,
            Powerpoint,
            Excel,
            Word
        }

        public enum ChangeState
        {
            Added,
            Changed,
            Deleted
        }

        /// <summary>
        /// Gets the file stat list local.
        /// </summary>
        /// <returns>The file stat list local.</returns>
        /// <param name="filePath">File path.</param>
        public static List<FileStatEntry> GetFileStatListLocal(string filePath, bool recursive)
        {
            var result = new List<FileStatEntry>();
            // Directory.GetFiles throws when filePath does not exist. Files come first in the
            // result, followed by subdirectories.
            foreach (var file in Directory.GetFiles(filePath))
            {
                var addFileEntry = new FileStatEntry();
                addFileEntry.name = Path.GetFileName(file);

                var fi = new FileInfo(file);
                addFileEntry.size = fi.Length;
                addFileEntry.lastChangeTime = fi.LastWriteTime;
                addFileEntry.creationTime = fi.CreationTime;
                addFileEntry.isDir = false;
                result.Add(addFileEntry);
            }
            // Without recursive, subdirectories are left out entirely rather than listed without
            // children, so the result holds only files.
            if (recursive)
            {
                foreach (var dir in Directory.GetDirectories(filePath))
                {
                    var addFileEntry = new FileStatEntry();
                    addFileEntry.name = Path.GetFileName(dir);
                    var fi = new DirectoryInfo(dir);
                    addFileEntry.size = 0L;
                    addFileEntry.lastChangeTime = fi.LastWriteTime;
                    addFileEntry.creationTime = fi.CreationTime;
                    addFileEntry.isDir = true;

                    // The recursive call passes the same flag on, so every level below is scanned;
                    // each folder costs one more directory scan.
                    addFileEntry.children = GetFileStatListLocal(Path.Combine(filePath, addFileEntry.name), recursive);
                    result.Add(addFileEntry);
                }
            }

            return result;
        }

        public static FileStatEntry GetFileOfCollection(List<FileStatEntry> collection, string name)
        {
            foreach (var entry in collection)
            {
                // String == is an exact, case-sensitive ordinal match. The first entry with the
                // name wins, and null means not found.
                if (name == entry.name)
                {
                    return entry;
                }
            }

            return null;
        }

        //helper method to convert a list of file states to a single list of relative file paths.
        //series of directories will be flatten (prefix) to one file entry.
        private static List<string> ToFilePathList(List<FileStatEntry> listFiles, string prefix)
        {
            List<string> result = new List<string>();
            foreach (var entry in listFiles)
            {
                if (entry.isDir)
                {
                    // A directory adds no path of its own, so an empty directory contributes
                    // nothing to the list.
                    result.AddRange(ToFilePathList(entry.children, Path.Combine(prefix, entry.name)));
                }
                else
                {
                    result.Add(Path.Combine(prefix, entry.name));
                }
            }

            return result;
        }

        public static long CalculateSizeSum(List<FileStatEntry> files)
        {
            long sizesum = 0;
            foreach (var file in files)
            {
                if (file.isDir)
                {
                    // Example: a folder with files of 10 and 20 bytes and a subfolder holding a
                    // 5-byte file sums to 35.
                    sizesum += CalculateSizeSum(file.children);
                }
                else
                {
                    sizesum += file.size;
                }
            }

            return sizesum;
        }

        //compares a list of files and directories with another list of files and directories recursively and tells what has been added, changed or removed
        public static long CreateDiff(List<FileStatEntry> source, List<FileStatEntry> dest, ref List<FilePathChangeEntry> filesChanged, string relativePath = "")
        {
            // Only added and changed files in source count; deleted entries add nothing to the
            // total.
            long diffSize = 0;

            foreach (var file in source)
            {
                // Each lookup scans dest linearly, so the cost grows with the square of the
                // entries per directory.
                var matchedFile = GetFileOfCollection(dest, file.name);

                if (matchedFile != null)
                {
                    // A name that is a file on one side and a directory on the other throws.
                    // Entries already appended to filesChanged stay there.
                    if (matchedFile.isDir != file.isDir) throw new Exception("Directory and file mixed while sync is not supported yet.");

                    if (matchedFile.isDir)
                    {
                        diffSize += CreateDiff(file.children, matchedFile.children, ref filesChanged, Path.Combine(relativePath, file.name));
                    }
                    else if (matchedFile.size != file.size)
                    {
                        filesChanged.Add(new FilePathChangeEntry(Path.Combine(relativePath, file.name), ChangeState.Changed));
                        diffSize += file.size;
                    }
                }
                else
                {
                    if (file.isDir)
                    {
                        // A new directory expands into one Added entry per file beneath it. For
                        // example, a new folder a holding b/c.txt yields a/b/c.txt.
                        var subFiles = ToFilePathList(file.children, Path.Combine(relativePath, file.name));
                        foreach (var subFile in subFiles)
                        {
                            filesChanged.Add(new FilePathChangeEntry(subFile, ChangeState.Added));
                        }
                        diffSize += CalculateSizeSum(file.children);
                    }
                    else
                    {
                        filesChanged.Add(new FilePathChangeEntry(Path.Combine(relativePath, file.name), ChangeState.Added));
                        diffSize += file.size;
                    }
                }
            }

            // Names found only in dest become a single Deleted entry each, so a removed directory
            // is one entry, not one per file inside it.
            foreach (var file in dest)
            {
                var matchedFile = GetFileOfCollection(source, file.name);
                if (matchedFile == null)
                {
                    filesChanged.Add(new FilePathChangeEntry(Path.Combine(relativePath, file.name), ChangeState.Deleted));
                }
            }

            return diffSize;
        }

        //move files with full overwrite from one directory to another and deletes the files in the source directory
        public static string[] MoveFiles(string sourceBasePath, string destBasePath)
        {
            // All files under the source tree are listed before any is moved. The source
            // directories themselves are left in place.
            string[] files = Directory.GetFiles(sourceBasePath, "*", SearchOption.AllDirectories);

            for (int i = 0; i < files.Length; i++)
            {
                string file = files[i];
                // Strips the base path and any leading separators: for base /a/b and file
                // /a/b/x/y.txt this gives x/y.txt. Relies on each listed path starting with
                // sourceBasePath exactly as passed.
                string relativeFilePath = file.Substring(sourceBasePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string newPath = Path.Combine(destBasePath, relativeFilePath);

                string directory = Path.GetDirectoryName(newPath);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                // File.Move throws when the target exists, so an existing file is deleted first to
                // overwrite it.
                if (File.Exists(newPath))
                {
                    File.Delete(newPath);
                }
                File.Move(file, newPath);
            }

            // These are the original source paths, which no longer exist after the moves.
            return files;
        }

        public static string BytesToHumanReadable(long bytes, string format = "0.0")
        {
            string[] units = { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

            float rest = 0.0f;

            for (int i = 0; i < units.Length; ++i)
            {
                // A unit is chosen once the value drops below 512. So 600 bytes becomes 0.6 KB
                // (rest 600/1024 ≈ 0.59, bytes 0), and 1536 becomes 1.5 KB. Negative input returns
                // at once in B.
                if (bytes < 512 || i == units.Length - 1)
                {
                    // The format is spliced into the composite format, giving {0:0.0} by default.
                    // bytes + rest is a float, so very large values lose precision.
                    return string.Format("{0:" + format + "} {1}", bytes + rest, units[i]);
                }

                //1024
                rest = (bytes % 1024) / 1024.0f;
                //1024
                bytes /= 1024;
            }

            // Unreachable, since the last unit always returns inside the loop.
            return "should never happen";
        }

        public static void CopyDirectory(string srcDir, string destDir)
        {
            string currentSrcDir = Path.GetFullPath(srcDir);
            // The copy lands in destDir/<last folder name of srcDir>. If srcDir ends with a
            // separator, this name is empty and the contents go straight into destDir.
            string currentDestName = Path.GetFileName(srcDir);

            if (!string.IsNullOrEmpty(currentDestName))
            {
                Directory.CreateDirectory(destDir + "/" + currentDestName);
            }

            // Every subfolder is created first so the file copies below find their target folders.
            foreach (string newDir in Directory.GetDirectories(currentSrcDir, "*", SearchOption.AllDirectories))
            {
                // The remainder after the full source path keeps its leading separator, so /src/x
                // with subfolder /src/x/y gives /y.
                var newFolder = newDir.Substring(currentSrcDir.Length);
                var newPath = destDir + "/" + newFolder;
                if (!string.IsNullOrEmpty(currentDestName))
                {
                    newPath = destDir + "/" + currentDestName + "/" + newFolder;
                }
                Directory.CreateDirectory(newPath);
            }

            // Copy files.
            foreach (string file in Directory.GetFiles(currentSrcDir, "*", SearchOption.AllDirectories))
            {
                var newFile = file.Substring(currentSrcDir.Length);
                var newFilePath = destDir + "/" + newFile;
                if (!string.IsNullOrEmpty(currentDestName))
                {
                    newFilePath = destDir + "/" + currentDestName + "/" + newFile;
                }
                // File.Copy without overwrite throws if a file already exists at the target, so
                // copying into a populated destination fails.
                File.Copy(file, newFilePath);
            }
        }

        public static FileType GetFileType(string path)
        {
            // Matching uses the extension only and ignores case, so PHOTO.JPG is Image; the file's
            // content is never read.
            var pathLower = path.ToLower();
            if (pathLower.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".ogv", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Video;
            }
            if (pathLower.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".pvr", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Image;
            }
            if (pathLower.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".flac", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".aac", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Audio;
            }
            if (pathLower.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Pdf;
            }
            if (pathLower.EndsWith(".ppt", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".pptx", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Powerpoint;
            }
            if (pathLower.EndsWith(".doc", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".docx", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Word;
            }
            if (pathLower.EndsWith(".xls", StringComparison.OrdinalIgnoreCase)
                || pathLower.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase))
            {
                return FileType.Excel;
            }
            return FileType.Unknown;
        }

        public static bool GetFileIsUnityVideoPlayable(string path)
        {
            var pathLower = path.ToLower();
            // Only .mp4 counts as playable here, although GetFileType also classes .ogv as Video.
            if (pathLower.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }
    }
}
