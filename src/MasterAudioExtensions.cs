/*
 * Every frame, in edit mode as well as play mode, sets the volume of each MasterAudio group bus.
 * The bus named "BGM" gets BGM_masterVolume, and every other bus gets SFX_masterVolume.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

[ExecuteInEditMode]
public class MasterAudioExtensions : MonoBehaviour
{
	[Header ("Master Volume Handles")]
	[Range (0, 1)]
	public float SFX_masterVolume = 1;
	[Range (0, 1)]
	public float BGM_masterVolume = 1;
	
	void Start ()
	{
		
	}

	void Update ()
	{
		for (int i = 0; i < MasterAudio.GroupBuses.Count; i++) {
			if (MasterAudio.GroupBuses [i].busName == "BGM") {
				MasterAudio.GroupBuses [i].volume = BGM_masterVolume;
			} else {
				MasterAudio.GroupBuses [i].volume = SFX_masterVolume;
			}
		}
	}
}
