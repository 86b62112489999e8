/*
 * Describes a loaded video by its size, duration and an initialized flag; the static Destroy
 * forwards to the overridable instance Destroy.
 */
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

using Lorsavo.LorveVio.Core.UnityUtils;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	public class Video
	{
		public bool IsInitialized { get; internal set; }
		public Dimension2i Dimension { get; internal set; }
		public float Duration { get; internal set; }

		public Video()
		{
		}

		public static void Destroy(Video video)
		{
			video.Destroy();
		}

		public virtual void Destroy()
		{
		}
	}
}
