// Part of the stand-in for the Vuforia AR camera SDK. Load reads the data set's XML and makes a
// TrackableBehaviour object for each target in it (a VuMarkBehaviour for a VuMark, a ModelTarget for a model target).
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Vuforia
{
    public class DataSet
    {
        readonly List<TrackableBehaviour> behaviours = new List<TrackableBehaviour>();

        public bool IsActive { get; internal set; }

        public static bool Exists(string path, VuforiaUnity.StorageType storageType)
        {
            return File.Exists(Resolve(path, storageType));
        }

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            var document = new XmlDocument();
            try
            {
                document.Load(Resolve(path, storageType));
            }
            catch (IOException)
            {
                return false;
            }
            catch (XmlException)
            {
                return false;
            }
            foreach (XmlElement element in document.SelectNodes("QCARConfig/Tracking/*[@name]"))
            {
                string name = element.GetAttribute("name");
                bool isVuMark = element.Name == "VuMark";
                var gameObject = new GameObject(name);
                TrackableBehaviour behaviour = isVuMark ? gameObject.AddComponent<VuMarkBehaviour>() : gameObject.AddComponent<TrackableBehaviour>();
                behaviour.Trackable = element.Name == "ModelTarget" ? new ModelTargetImpl(name) : new ObjectTargetImpl(name);
                behaviours.Add(behaviour);
            }
            return true;
        }

        internal void Destroy(bool destroyTrackables)
        {
            if (destroyTrackables)
            {
                foreach (TrackableBehaviour behaviour in behaviours)
                {
                    if (behaviour != null) Object.Destroy(behaviour.gameObject);
                }
            }
            behaviours.Clear();
        }

        static string Resolve(string path, VuforiaUnity.StorageType storageType)
        {
            switch (storageType)
            {
                case VuforiaUnity.StorageType.STORAGE_APPRESOURCE:
                    return Path.Combine(Application.streamingAssetsPath, path);
                case VuforiaUnity.StorageType.STORAGE_APP:
                    return Path.Combine(Application.persistentDataPath, path);
                default:
                    return path;
            }
        }
    }
}
