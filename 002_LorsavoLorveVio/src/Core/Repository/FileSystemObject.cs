/*
 * Describes one node in a tree of archive, directory and file entries. Each node holds its path,
 * resource id, type, parent link and child list. Its name is derived once from the path, and
 * children are attached afterwards through AddChild.
 */
using System;
using System.Collections.Generic;

namespace Lorsavo.LorveVio.Core.Repository
{
    public class FileSystemObject
    {
        public FileSystemObject(string path, string resourceId, FileSystemType type, FileSystemObject parent)
        {
            Path = path;
            ResourceId = resourceId;
            Type = type;
            Parent = parent;
            Children = new List<FileSystemObject>();
            // Name is whatever follows the last '/', Unicode-normalized to form C. For example,
            // "a/b/c.png" gives "c.png". With no '/' at all, LastIndexOf returns -1, so the whole
            // path becomes the name.
            Name = Path.Substring(Path.LastIndexOf('/') + 1).Normalize();
        }

        public FileSystemObject Parent { get; set; }
        public List<FileSystemObject> Children { get; set;}
        public String Path { get; set;}
        public String ResourceId { get; set;}
        public String Name { get; set;}
        public FileSystemType Type { get; set;}
                
        public enum FileSystemType
        {
            Archive = 0, 
            Directory = 1, 
            File = 2 
        };

        public void AddChild(FileSystemObject child)
        {
            Children.Add(child);
        }
     }
}
