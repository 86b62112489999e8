/*
 * Video implementation that only stores the file path passed to its constructor and exposes it
 * read-only.
 */
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer {
    public class Unity56Video : Video {
        private string filePath;

        public Unity56Video(string filePath) {
            this.filePath = filePath;
        }

        public string FilePath {
            get {
                return this.filePath;
            }
        }
    }
}
