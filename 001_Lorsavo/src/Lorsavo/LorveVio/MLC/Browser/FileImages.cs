using System;
using UnityEngine;

namespace Lorsavo.LorveVio.MLC.Browser
{
    /// <summary>
    /// This struct contains the images which represent the different file formats in the browser.
    /// </summary>
    [Serializable]
    public struct FileImages
    {
        /// <summary>
        /// The images which represents a folder.
        /// </summary>
        public Sprite Directory;

        /// <summary>
        /// The images which represents a powerpoint.
        /// </summary>
        public Sprite Ppt;

        /// <summary>
        /// The image which represents a pdf.
        /// </summary>
        public Sprite Pdf;

        /// <summary>
        /// The images which represents a picture.
        /// </summary>
        public Sprite Picture;

        /// <summary>
        /// The image which represents a video.
        /// </summary>
        public Sprite Video;
    }
}
