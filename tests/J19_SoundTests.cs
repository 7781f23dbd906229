/*
 * Tests the engine thrust, the velocity sound, the sound player, and the MasterAudio bus and
 * reverb helpers against AudioSources under a shared MasterAudio object. Group reuses an existing
 * MasterAudio, so several groups can join one scene. The tests move objects frame by frame by
 * multiples of Host.frameTime so that speeds come out exact. They then read the resulting volumes,
 * pitches, scales and enabled states.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class J19_SoundTests : WorldTest
{
	static AudioSource Group(string name)
	{
		GameObject ma = GameObject.Find("MasterAudio") ?? new GameObject("MasterAudio").AddComponent<MasterAudio>().gameObject;
		GameObject g = new GameObject(name);
		g.transform.parent = ma.transform;
		g.AddComponent<SoundGroupVariation>();
		return g.AddComponent<AudioSource>();
	}

	[Fact]
	public void J19_EngineThrustScalesFlamesShakesAndDrivesSounds_PitchFollowsSpeed()
	{
		PlayerEngineThrust e = null;
		AudioSource on = null, idle = null, off = null, wind = null;
		Transform ship = null;
		Host.Build(() => {
			on = Group("EngineOn"); idle = Group("EngineIdle"); off = Group("EngineOff"); wind = Group("Wind");
			e = new GameObject("Engine").AddComponent<PlayerEngineThrust>();
			e.accumulator = new GameObject("Flames");
			e.accumulator.SetActive(false);
			e.tweenedObjects_1.Add(new GameObject("F1"));
			e.tweenedObjects_2.Add(new GameObject("F2"));
			e.enable_duration = e.disable_duration = 0.2f;
			e.camerasShaker = new GameObject("CamerasShaker").AddComponent<Shaker>();
			e.shakeIntensity = 0.3f;
			e.engineEnable_soundGroup = on.gameObject;
			e.engineIdle_soundGroup = idle.gameObject;
			e.engineDisable_soundGroup = off.gameObject;
			ship = new GameObject("Ship").transform;
			ship.gameObject.AddComponent<SoundBasedOnVelocity>().velocitySoundGroup = wind.gameObject;
		});
		Host.Frame();
		for (int i = 0; i < 3; i++) {
			// 500 times frameTime per frame is a speed of 500 units per second, which puts the
			// wind at pitch 2 and volume 0.5.
			ship.position += new Vector3(500 * Host.frameTime, 0, 0);
			Host.Frame();
		}
		Assert.Equal(2, wind.pitch, 3);
		Assert.Equal(0.5, wind.volume, 3);
		// Enable shows the flames and starts the enable and idle sounds but not the disable sound.
		// After the 0.2 s tween the first flames reach (1, 1, 0) and the camera shakes.
		e.Enable();
		Assert.True(e.accumulator.activeSelf);
		Assert.True(on.isPlaying && idle.isPlaying && !off.isPlaying);
		Host.Run(0.25f);
		Assert.Equal(new Vector3(1, 1, 0), e.tweenedObjects_1[0].transform.localScale);
		Assert.NotEqual(Vector3.zero, e.camerasShaker.transform.localPosition);
		// Disable plays its sound and, once its 0.2 s tween ends, hides the flames, squashes the
		// second set to (1, 0, 0) and stops the shake. The idle sound plays on, then fades to
		// volume and pitch 0 and pauses.
		e.Disable();
		Assert.True(off.isPlaying);
		Host.Run(0.25f);
		Assert.False(e.accumulator.activeSelf);
		Assert.Equal(new Vector3(1, 0, 0), e.tweenedObjects_2[0].transform.localScale);
		Assert.Equal(Vector3.zero, e.camerasShaker.transform.localPosition);
		Assert.True(idle.isPlaying);
		Host.Run(1.3f);
		Assert.Equal(0, idle.volume);
		Assert.Equal(0, idle.pitch);
		Assert.True(idle.paused);
		Assert.Empty(Host.errors);
		// The paused idle sound resumes; an Enable before the flames are hidden brings flames and shake back.
		e.PlayEngineIdleSound();
		Assert.True(idle.isPlaying);
		e.Enable();
		Host.Run(0.25f);
		e.Disable();
		Host.Run(0.1f);
		e.Enable();
		Host.Run(0.25f);
		Assert.True(e.accumulator.activeSelf);
		Assert.Equal(new Vector3(1, 1, 0), e.tweenedObjects_1[0].transform.localScale);
		Assert.NotEqual(Vector3.zero, e.camerasShaker.transform.localPosition);
		// Without an enable sound group no idle sound starts, and Disable does without it.
		PlayerEngineThrust bare = new GameObject("Bare").AddComponent<PlayerEngineThrust>();
		bare.accumulator = new GameObject("BareFlames");
		bare.camerasShaker = e.camerasShaker;
		bare.engineIdle_soundGroup = idle.gameObject;
		bare.engineDisable_soundGroup = off.gameObject;
		bare.Enable();
		bare.Disable();
	}

	[Fact]
	public void J19_VelocitySoundClampsAndStops_SoundPlayerFadesInOutAndPauses()
	{
		AudioSource wind = null, jingle = null;
		Transform ship = null;
		SoundPlayer p = null;
		Host.Build(() => {
			wind = Group("Wind");
			jingle = Group("Jingle");
			ship = new GameObject("Ship").transform;
			ship.gameObject.AddComponent<SoundBasedOnVelocity>().velocitySoundGroup = wind.gameObject;
			p = new GameObject("Player").AddComponent<SoundPlayer>();
			p.fade_destination = 0.8f;
			p.pitchFading = true;
		});
		for (int i = 0; i < 3; i++) {
			// 2000 units per second is past the top of the range, so pitch 3 and volume 1 are the
			// caps.
			ship.position += new Vector3(0, 2000 * Host.frameTime, 0);
			Host.Frame();
		}
		Assert.Equal(3, wind.pitch, 3);
		Assert.Equal(1, wind.volume, 3);
		// After DisableSound the wind drops to pitch 1 and volume 0 even while the ship moves, and
		// destroying the ship pauses it.
		ship.GetComponent<SoundBasedOnVelocity>().DisableSound();
		ship.position += Vector3.one;
		Host.Frame();
		Assert.Equal(1, wind.pitch, 3);
		Assert.Equal(0, wind.volume);
		Object.Destroy(ship.gameObject);
		Host.Frame();
		Assert.True(wind.paused);
		// The fade starts from volume 0 and reaches fade_destination 0.8 between 0.5 s and 1.05 s,
		// ending at pitch 1.
		p.PlaySound_withFade("Jingle");
		Assert.Equal(0, jingle.volume);
		Host.Run(0.5f);
		Assert.InRange(jingle.volume, 0.1f, 0.79f);
		Host.Run(0.55f);
		Assert.Equal(0.8f, jingle.volume, 4);
		Assert.Equal(1, jingle.pitch, 4);
		p.PauseCurrentSound_withFade();
		Host.Run(0.4f);
		// A fade-in during the fade-out completes the old fade first: its pause does not stop the new sound.
		p.PlaySound_withFade("Jingle");
		Host.Run(1.05f);
		Assert.True(jingle.isPlaying);
		Assert.Equal(0.8f, jingle.volume, 4);
		p.PauseCurrentSound_withFade();
		Host.Run(1.05f);
		Assert.Equal(0, jingle.volume);
		Assert.Equal(0, jingle.pitch);
		Assert.True(jingle.paused);
		// Destroying the player stops its sound outright rather than pausing it.
		p.PlaySound("Jingle");
		Object.Destroy(p.gameObject);
		Host.Frame();
		Assert.False(jingle.isPlaying || jingle.paused);
	}

	[Fact]
	public void J19_BusVolumesFollowTheSlidersInTheEditor_ReverbOnlyWhileTheTargetIsInside()
	{
		MasterAudioExtensions x = null;
		AudioReverbZone zone = null;
		Rigidbody2D target = null, other = null;
		Host.Build(() => {
			MasterAudio ma = new GameObject("MasterAudio").AddComponent<MasterAudio>();
			foreach (string bus in new[] { "BGM", "SFX", "Voice" })
				ma.groupBuses.Add(new GroupBus { busName = bus });
			x = ma.gameObject.AddComponent<MasterAudioExtensions>();
			zone = new GameObject("Zone").AddComponent<AudioReverbZone>();
			zone.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
			zone.gameObject.AddComponent<CustomShapeReverbZone>();
			foreach (string n in new[] { "Listener", "Other" }) {
				Rigidbody2D b = new GameObject(n).AddComponent<Rigidbody2D>();
				b.gameObject.AddComponent<CircleCollider2D>().radius = 0.1f;
				b.position = new Vector2(3, 0);
				if (n == "Other") other = b; else target = b;
			}
			zone.GetComponent<CustomShapeReverbZone>().target = target.gameObject;
		});
		// One edit-mode step brings the buses to BGM 0.6, with both SFX and Voice at 0.3.
		x.SFX_masterVolume = 0.3f;
		x.BGM_masterVolume = 0.6f;
		Host.EditModeStep();
		Assert.Equal(new[] { 0.6f, 0.3f, 0.3f }, MasterAudio.GroupBuses.ConvertAll(b => b.volume));
		// Both bodies start at (3, 0), outside the unit box at the origin.
		Host.Run(0.05f);
		other.position = Vector2.zero;
		// Only the target switches the zone: Other entering leaves it off, and the target entering
		// turns it on.
		Host.Run(0.05f);
		Assert.False(zone.enabled);
		target.position = Vector2.zero;
		Host.Run(0.05f);
		Assert.True(zone.enabled);
		target.position = new Vector2(3, 0);
		Host.Run(0.05f);
		Assert.False(zone.enabled);
	}
}
