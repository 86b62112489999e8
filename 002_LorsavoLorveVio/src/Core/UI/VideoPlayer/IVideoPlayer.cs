/*
 * Declares a video player's controls and state: play, pause, stop, seek and volume, plus events
 * for readiness, status changes and reaching the end. The video texture is offered both as a
 * promise and as an immediate value.
 */
using System;
using Lorsavo.LorveVio.Core.Async;
using Lorsavo.LorveVio.Core.BasicTypes;
using UnityEngine;

namespace Lorsavo.LorveVio.Core.UI.VideoPlayer
{
	public interface IVideoPlayer
	{
		Vector2 VideoOffset { get; }
		Vector2 VideoScale { get; }
		bool IsReadyForPlay { get; }
		bool IsPlaying { get; }
		bool IsLooping { get; set; }
		Dimension2i Dimension { get; }
		float Duration { get; }
		float Position { get; }
		IPromise<Texture> VideoTexture { get; }
		Texture VideoTextureInstant { get; }

		event EventHandler StatusChangedEvent;
		event EventHandler VideoPlayedToEndEvent;
		event EventHandler VideoPlayerReadyEvent;

		/// <summary>
		/// The overload with isLooping sets looping as it starts; IsLooping can also be set
		/// directly.
		/// </summary>
		void Play(bool isLooping);
		void Play();
		void Pause();
		void PlayOrPause();
		void SetVolume(float value);
		void Stop();
		void SeekTo(float position);
	}
}
