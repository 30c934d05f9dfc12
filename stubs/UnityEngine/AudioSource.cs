// A plain stand-in for Unity's engine.
using UnityEngine.Audio;

namespace UnityEngine
{
	// Plays nothing; the play head follows Time.time from Play until Stop, or until the clip's end unless it loops.
	public class AudioSource : Behaviour
	{
		private bool myPlaying;
		private bool myPaused;
		private float myStartTime;
		private float myPosition;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public bool mute { get; set; }

		public bool loop { get; set; }

		public int priority { get; set; } = 128;

		/// <summary>
		/// Nothing reads this, so the source never starts on awake, as Unity's does when it is set.
		/// </summary>
		public bool playOnAwake { get; set; } = true;

		public bool ignoreListenerPause { get; set; }

		public AudioMixerGroup outputAudioMixerGroup { get; set; }

		public bool isPlaying
		{
			get
			{
				return myPlaying && !myPaused && !Finished();
			}
		}

		public float time
		{
			get
			{
				if (myPlaying && Finished())
				{
					return 0f;
				}
				float position = Position();
				return loop && clip != null && clip.length > 0f ? position % clip.length : position;
			}
			set
			{
				if (myPlaying && !myPaused)
				{
					myStartTime = Time.time - value;
				}
				else
				{
					myPosition = value;
				}
			}
		}

		public void Play()
		{
			float from = myPlaying ? 0f : myPosition;
			myPlaying = true;
			myPaused = false;
			myPosition = 0f;
			myStartTime = Time.time - from;
		}

		public void Stop()
		{
			myPlaying = false;
			myPaused = false;
			myPosition = 0f;
		}

		public void Pause()
		{
			if (myPlaying && !myPaused)
			{
				myPosition = Position();
				myPaused = true;
			}
		}

		public void UnPause()
		{
			if (myPaused)
			{
				myStartTime = Time.time - myPosition;
				myPosition = 0f;
				myPaused = false;
			}
		}

		private float Position()
		{
			return myPlaying && !myPaused ? Time.time - myStartTime : myPosition;
		}

		private bool Finished()
		{
			return clip == null || (!loop && Position() >= clip.length);
		}
	}
}
