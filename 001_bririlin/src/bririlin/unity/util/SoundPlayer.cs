using System;
using System.Collections.Generic;

using UnityEngine;

namespace bririlin.unity.util
{
	/// <summary>
	/// One sound (an engine AudioSource playing the clip of its name). GetInstance() is the player
	/// that starts sounds and stops all it started on Suspend().
	/// </summary>
	public class SoundPlayer
	{
		public const int STATE_STOP = 0, STATE_PLAY = 2;

		private static SoundPlayer instance_;

		private AudioSource source_;
		private List<SoundPlayer> started_;

		private SoundPlayer()
		{
			started_ = new List<SoundPlayer>();
		}

		public SoundPlayer(string name, bool loop)
		{
			source_ = new AudioSource();
			source_.clip = new AudioClip(name);
			source_.loop = loop;
		}

		public static SoundPlayer GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new SoundPlayer();
			}
			return instance_;
		}

		public void Play(SoundPlayer sound)
		{
			sound.source_.Play();
			if (!started_.Contains(sound))
			{
				started_.Add(sound);
			}
		}

		/// <summary>2 (STATE_PLAY) while the sound plays, else 0.</summary>
		public int GetState()
		{
			return source_.isPlaying ? STATE_PLAY : STATE_STOP;
		}

		public void Stop()
		{
			source_.Stop();
		}

		public void Suspend()
		{
			for (int i = 0; i < started_.Count; i++)
			{
				started_[i].Stop();
			}
			started_.Clear();
		}
	}
}
