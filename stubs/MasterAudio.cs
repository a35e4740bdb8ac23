// Stand-in for the MasterAudio plug-in: each sound played or stopped prints one line.
using System;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class SoundGroupAttribute : Attribute
	{
	}

	public class SoundGroupVariation
	{
		public bool IsPlaying;
		internal string Group;

		public void Stop(bool stopEndDetection)
		{
			IsPlaying = false;
			Debug.Log("sound stopped: " + Group);
		}
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	public static class MasterAudio
	{
		public static PlaySoundResult PlaySound3DAtTransform(string group, Transform at)
		{
			Debug.Log("sound playing: " + group + " at " + at.position);
			return new PlaySoundResult { ActingVariation = new SoundGroupVariation { IsPlaying = true, Group = group } };
		}

		public static void PlaySound3DAndForget(string group, Transform at)
		{
			Debug.Log("sound played: " + group + " at " + at.position);
		}
	}
}
