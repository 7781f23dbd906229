/*
 * Tests MusicManager profiles that map a tag to a MasterAudio sound group with volume, pitch and
 * fade settings. Group adds a group with one variation under MasterAudio and returns its
 * AudioSource, so playing, pausing, volume and pitch can be read directly.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class J18_MusicTests : WorldTest
{
	AudioSource theme, boss;

	static AudioSource Group(Transform ma, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = ma;
		g.AddComponent<SoundGroupVariation>();
		return g.AddComponent<AudioSource>();
	}

	MusicManager Scene()
	{
		MusicManager m = null;
		Host.Build(() => {
			Transform ma = new GameObject("MasterAudio").AddComponent<MasterAudio>().transform;
			theme = Group(ma, "Theme");
			boss = Group(ma, "Boss");
			m = new GameObject("Music").AddComponent<MusicManager>();
			// Level sets no fade time, yet the first test expects its fade-out to finish between
			// 0.5 s and 1.05 s, ending at pitch 0.3 and paused.
			m.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Level", soundGroupName = "Theme", volume = 0.5f, pitch = 1.2f, pitchFade_destination = 0.3f });
			m.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Fight", soundGroupName = "Boss", fadeOutTime = 2, fadeOut_ignoreTimeScale = true, pitchFade = false });
		});
		Host.Frame();
		return m;
	}

	[Fact]
	public void J18_ProfilePlaysAtItsVolumeAndPitch_PausesResumes_FadesOutAndPauses()
	{
		MusicManager m = Scene();
		m.PlayMusic("Level");
		Assert.True(theme.isPlaying);
		Assert.Equal(0.5f, theme.volume);
		Assert.Equal(1.2f, theme.pitch);
		Assert.Equal(0, m.currentMusic_index);
		m.PauseCurrentMusicInstantly();
		Assert.False(theme.isPlaying);
		m.ResumeCurrentMusicInstantly();
		Assert.True(theme.isPlaying);
		m.StopMusic_withFadeOut("Level");
		// The tag clears at once while the sound fades on.
		Assert.Equal("", m.currentMusic_tag);
		Host.Run(0.5f);
		Assert.InRange(theme.volume, 0.01f, 0.49f);
		Assert.True(theme.isPlaying);
		Host.Run(0.55f);
		Assert.Equal(0, theme.volume);
		Assert.Equal(0.3f, theme.pitch, 4);
		Assert.False(theme.isPlaying);
		Assert.True(theme.paused);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J18_UnknownTagChangesNothing_FadeOnUnscaledTimeWithoutPitchFadeStillEndsTheCurrentTrack_InstantStop()
	{
		MusicManager m = Scene();
		m.PlayMusic("Fight");
		// An unknown tag leaves Fight current and Theme silent.
		m.PlayMusic("Nope");
		Assert.False(theme.isPlaying);
		Assert.Equal("Fight", m.currentMusic_tag);
		// With the time scale at 0, only the unscaled 2 s fade can end the track, and the pitch
		// stays at 1 because Fight has no pitch fade.
		Time.timeScale = 0;
		m.StopCurrentMusic_withFadeOut();
		Assert.Null(m.currentMusic_soundState);
		Host.Run(2.05f);
		Assert.Equal(0, boss.volume);
		Assert.Equal(1, boss.pitch);
		Assert.True(boss.paused);
		m.PlayMusic("Level");
		m.StopMusicInstantly("Level");
		Assert.True(theme.paused);
		// After an instant stop, -1 marks that no profile is current.
		Assert.Equal(-1, m.currentMusic_index);
	}
}
