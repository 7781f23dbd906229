/*
 * Plays and stops music through MasterAudio, using a list of inspector-set profiles that are
 * looked up by tag. PlayMusic stores the play result on the profile and records that profile as
 * the current music. A fading stop tweens volume, and optionally pitch, with DOTween and pauses
 * the playing variation when the volume fade completes; an instant stop pauses it at once. A stop
 * that starts clears the current-music fields, and the actionScriptCompatibility methods find the
 * current profile by currentMusic_tag.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class MusicManager : MonoBehaviour
{
	[System.Serializable]
	public class MusicProfile
	{
		public string tag;

		[Space (8)]
		public string soundGroupName;
		public float volume = 1;
		public float pitch = 1;
		public bool isLooping = true;

		[Space (8)]
		public float fadeOutTime = 1;
		public Ease fadeOut_easeType = Ease.InOutQuad;
		public bool fadeOut_ignoreTimeScale;

		public bool pitchFade = true;
		[Space (5)]
		public float pitchFade_destination;

		[HideInInspector]
		public PlaySoundResult soundState;
	}
	public List<MusicProfile> musicProfiles = new List<MusicProfile> ();
	[HideInInspector]
	public string currentMusic_tag;
	[HideInInspector]
	public int currentMusic_index;
	[HideInInspector]
	public PlaySoundResult currentMusic_soundState;

	public void PlayMusic (string profileTag)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			// Only the first profile with a matching tag plays, because the loop breaks there.
			// With no match, nothing plays and the current-music fields keep their old values.
			if (musicProfiles [i].tag == profileTag) {
				musicProfiles [i].soundState = MasterAudio.PlaySound (musicProfiles [i].soundGroupName, musicProfiles [i].volume, musicProfiles [i].pitch);
				currentMusic_tag = profileTag;
				currentMusic_index = i;
				currentMusic_soundState = musicProfiles [i].soundState;
				break;
			}
		}
	}

	public void StopMusic_withFadeOut (string profileTag)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == profileTag) {
				StopMusic_withCustomValues (i, musicProfiles [i].fadeOutTime, musicProfiles [i].pitchFade_destination);
				break;
			}
		}
	}

	public void StopMusic_withCustomFadeOut (string profileTag, float customFadeOut_duration, float customPitchFade_destination)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == profileTag) {
				StopMusic_withCustomValues (i, customFadeOut_duration, customPitchFade_destination);
				break;
			}
		}
	}

	/// <summary>
	/// Starts the tweens and returns at once. The pause happens later, in OnComplete after
	/// customFadeOut_duration, while the current-music fields are cleared right away. Passing true
	/// to SetUpdate lets the fade run even while Time.timeScale is 0.
	/// </summary>
	public void StopMusic_withCustomValues (int profileIndex, float customFadeOut_duration, float customPitchFade_destination)
	{
		// Volume Fade Out
		musicProfiles [profileIndex].soundState.ActingVariation.VarAudio.DOFade (0, customFadeOut_duration)
			.SetEase (musicProfiles [profileIndex].fadeOut_easeType)
			.OnComplete (() => StopMusic (profileIndex))
			.SetUpdate (musicProfiles [profileIndex].fadeOut_ignoreTimeScale);

		// Pitch Fade Out
		if (musicProfiles [profileIndex].pitchFade == true) {
			// Uses the same duration and ease as the volume fade, so both finish together. It has
			// no OnComplete, so the final pause depends only on the volume tween.
			musicProfiles [profileIndex].soundState.ActingVariation.VarAudio.DOPitch (customPitchFade_destination, customFadeOut_duration)
				.SetEase (musicProfiles [profileIndex].fadeOut_easeType)
				.SetUpdate (musicProfiles [profileIndex].fadeOut_ignoreTimeScale);
		}

		currentMusic_tag = string.Empty;
		currentMusic_index = -1;
		currentMusic_soundState = null;
	}

	public void StopMusicInstantly (string profileTag)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == profileTag) {
				StopMusicInstantly (i);
				break;
			}
		}
	}

	public void StopMusicInstantly (int profileIndex)
	{
		// An index at or past the end of the list does nothing.
		if (profileIndex < musicProfiles.Count) {
			StopMusic (profileIndex);
			currentMusic_tag = string.Empty;
			currentMusic_index = -1;
			currentMusic_soundState = null;
		}
	}

	public void PauseCurrentMusicInstantly ()
	{
		// There is no break, so every profile whose tag equals currentMusic_tag is paused.
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == currentMusic_tag) {
				// Pauses the AudioSource itself, while StopMusic pauses the variation. UnPause in
				// the resume method is the counterpart to this call.
				musicProfiles [i].soundState.ActingVariation.VarAudio.Pause ();
			}
		}
	}

	public void ResumeCurrentMusicInstantly ()
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == currentMusic_tag) {
				musicProfiles [i].soundState.ActingVariation.VarAudio.UnPause ();
			}
		}
	}

	/// <summary>
	/// Every stop path ends here: instant stops call it directly, and fades call it from
	/// OnComplete.
	/// </summary>
	void StopMusic (int profileIndex)
	{
		musicProfiles [profileIndex].soundState.ActingVariation.Pause ();
	}

	#region actionScriptCompatibility
	/// <summary>
	/// These variants act on whatever PlayMusic last recorded, using the profile's own value for
	/// each fade setting that is not passed in.
	/// </summary>
	public void StopCurrentMusic_withFadeOut ()
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == currentMusic_tag) {
				StopMusic_withCustomValues (i, musicProfiles [i].fadeOutTime, musicProfiles [i].pitchFade_destination);
				break;
			}
		}
	}

	public void StopCurrentMusic_withCustomFadeOut (float customFadeOut_duration)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == currentMusic_tag) {
				StopMusic_withCustomValues (i, customFadeOut_duration, musicProfiles [i].pitchFade_destination);
				break;
			}
		}
	}

	public void StopCurrentMusic_withCustomPitchFade (float customPitchFade_destination)
	{
		for (int i = 0; i < musicProfiles.Count; i++) {
			if (musicProfiles [i].tag == currentMusic_tag) {
				StopMusic_withCustomValues (i, musicProfiles [i].fadeOutTime, customPitchFade_destination);
				break;
			}
		}
	}
	#endregion
}
