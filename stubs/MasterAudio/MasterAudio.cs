// Stand-in for Master Audio: sound groups are children of the "MasterAudio" object, each playing through its variations' AudioSources.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		public List<GroupBus> groupBuses = new List<GroupBus> ();

		public static List<GroupBus> GroupBuses {
			get {
				GameObject ma = GameObject.Find ("MasterAudio");
				MasterAudio m = ma == null ? null : ma.GetComponent<MasterAudio> ();
				return m == null ? new List<GroupBus> () : m.groupBuses;
			}
		}

		static SoundGroupVariation[] Variations (string sType)
		{
			GameObject ma = GameObject.Find ("MasterAudio");
			Transform group = ma == null ? null : ma.transform.FindChild (sType);
			return group == null ? new SoundGroupVariation[0] : group.GetComponentsInChildren<SoundGroupVariation> ();
		}

		// Plays the group's first idle variation (else its first) at the volume and pitch given.
		public static PlaySoundResult PlaySound (string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null, bool unusedA = false, bool unusedB = false)
		{
			SoundGroupVariation[] vars = Variations (sType);
			if (vars.Length == 0)
				return null;
			SoundGroupVariation v = System.Array.Find (vars, x => !x.IsPlaying) ?? vars [0];
			// In this stub delaySoundTime and variationName are ignored, while Master Audio waits
			// delaySoundTime seconds before playing and plays the named variation when one is
			// given.
			v.Play (volumePercentage, pitch ?? 1);
			return new PlaySoundResult { ActingVariation = v };
		}

		public static bool PlaySoundAndForget (string sType, float volumePercentage = 1, float? pitch = null)
		{
			return PlaySound (sType, volumePercentage, pitch) != null;
		}

		public static void PauseSoundGroup (string sType)
		{
			foreach (SoundGroupVariation v in Variations (sType))
				v.Pause ();
		}
	}

	[System.Serializable]
	public class GroupBus
	{
		public string busName;
		public float volume = 1;
	}

	public class PlaySoundResult
	{
		public SoundGroupVariation ActingVariation;
	}

	public class SoundGroupVariation : MonoBehaviour
	{
		float fadeTime, fadeLeft, fadeFrom;

		public AudioSource VarAudio {
			get {
				AudioSource a = GetComponent<AudioSource> ();
				return a != null ? a : gameObject.AddComponent<AudioSource> ();
			}
		}

		public bool IsPlaying { get { return VarAudio.isPlaying; } }

		public void Play (float volume, float pitch)
		{
			fadeLeft = 0;
			VarAudio.volume = volume;
			VarAudio.pitch = pitch;
			VarAudio.Play ();
		}

		public void Pause ()
		{
			VarAudio.Pause ();
		}

		public void Stop ()
		{
			fadeLeft = 0;
			VarAudio.Stop ();
		}

		// Volume to 0 over fadeTime (scaled time), then Stop.
		public void FadeOutNow (float fadeTime)
		{
			this.fadeTime = fadeLeft = fadeTime;
			fadeFrom = VarAudio.volume;
			if (fadeTime <= 0)
				Stop ();
		}

		void Update ()
		{
			if (fadeLeft <= 0)
				return;
			fadeLeft -= Time.deltaTime;
			VarAudio.volume = fadeFrom * Mathf.Max (0, fadeLeft) / fadeTime;
			if (fadeLeft <= 0)
				Stop ();
		}
	}
}
