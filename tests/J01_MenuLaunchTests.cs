/*
 * Drives the main menu's LevelLoader through its launch with simulated keys and frames, checking
 * the press-text states, camera effects, fade and level load. Menu builds the menu scene and
 * registers a "Level" scene whose LevelActivator starts inactive; J02 and J03 reuse Menu. Fade
 * makes tweens that drive a Blackout's amount, so a test reads how dark the screen is from one
 * float. Tap changes one key and then runs exactly one frame, so a press and its release land in
 * separate frames.
 */
using UnityEngine;
using Colorful;
using Xunit;

public class J01_MenuLaunchTests : WorldTest
{
	// The screen's darkness, the float the fade VariableTweens drive.
	public class Blackout : MonoBehaviour { public float amount { get; set; } }

	/// <summary>
	/// The component already on the new object is returned when there is one, so
	/// Add&lt;Transform&gt; gives the object's own Transform instead of adding a second; a null
	/// parent leaves the object at the root.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	/// <summary>
	/// Each call adds a separate VariableTween to the Blackout's object, and both drive the same
	/// amount field over half a second: end 1 fades to black, end 0 fades back.
	/// </summary>
	static VariableTween Fade(Blackout b, float end)
	{
		VariableTween v = b.gameObject.AddComponent<VariableTween>();
		v.referenceComponent = b;
		v.variableName = "amount";
		v.endValue = end;
		v.duration = 0.5f;
		return v;
	}

	// The main menu with its loader, and the level scene: LevelAccumulator > LevelActivator (off) > Aircraft.
	internal static LevelLoader Menu()
	{
		// The activator is switched off only after its Aircraft child is added, so the whole level
		// under it starts inactive.
		Host.RegisterScene("Level", () => {
			Transform act = Add<Transform>("LevelActivator", Add<Transform>("LevelAccumulator"));
			Add<Transform>("Aircraft", act);
			act.gameObject.SetActive(false);
			Add<Canvas>("Canvas");
		});
		LevelLoader l = null;
		Host.Build(() => {
			Add<GlobalHighScoreManager>("GlobalHighScoreManager").highScore_textMesh = Add<TextMesh>("HighScore");
			Add<Transform>("MasterAudio");
			Shaker s = Add<Shaker>("CamerasShaker");
			CameraEffectsTriggerer c = Add<CameraEffectsTriggerer>("Main Camera", s.transform);
			// The tag makes this the camera that Camera.main returns, and its parent, the shaker,
			// is the transform the launch test expects to have moved away from zero.
			c.tag = "MainCamera";
			c.gameObject.AddComponent<Camera>();
			(c.glitchComponent = c.gameObject.AddComponent<Glitch>()).enabled = false;
			(c.negativeComponent = c.gameObject.AddComponent<Negative>()).enabled = false;
			(c.grayscaleComponent = c.gameObject.AddComponent<Grayscale>()).enabled = false;
			l = Add<LevelLoader>("LevelLoader");
			l.launchKey = KeyCode.Space;
			l.camerasShaker = s;
			l.cameraEffectsTriggerer = c;
			l.audioListener_toDisable = c.gameObject.AddComponent<AudioListener>();
			l.levelName = "Level";
			l.launchDelayFromLaunchStart = 1;
			l.pressText_SP = Add<SpriteRenderer>("Press");
			// Scale 0.5 and alpha 0.25 are the press text's resting values; the launch test
			// expects the press-text tween to raise both to 1 and then return them to these.
			l.pressText_SP.transform.localScale = Vector3.one * 0.5f;
			l.pressText_SP.color = new Color(1, 1, 1, 0.25f);
			l.pressText_SP_hovered = Add<SpriteRenderer>("Hovered");
			l.pressText_SP_hovered.gameObject.SetActive(false);
			l.pressText_GO_pressed = new GameObject("Pressed");
			l.pressText_GO_pressed.SetActive(false);
			l.loading_SP = Add<SpriteRenderer>("Loading");
			l.loading_SP.color = new Color(1, 1, 1, 0);
			l.loading_GO = l.loading_SP.gameObject;
			l.loading_GO.SetActive(false);
			Blackout b = Add<Blackout>("Blackout");
			l.fadeToBlack_variableTween = Fade(b, 1);
			l.fadeFromBlack_variableTween = Fade(b, 0);
			LevelLoader ll = l;
			l.onLaunch_event.AddListener(() => ll.fadeToBlack_variableTween.Launch());
			// Starts disabled with a one-second delay and calls LoadLevel when it fires; the
			// loader holds it as the delay between the fade from the main menu and the load.
			DelayedEvent d = l.gameObject.AddComponent<DelayedEvent>();
			d.delay = 1;
			d.enabled = false;
			d.delayedEvent.AddListener(ll.LoadLevel);
			l.fadeToBlack_fromMainMenu_delayedEvent = d;
		});
		return l;
	}

	static void Tap(KeyCode key, bool down)
	{
		if (down) Host.Press(key); else Host.Release(key);
		Host.Frame();
	}

	[Fact]
	public void J01_LaunchKeyRunsTheLaunchAndLoadsTheLevel()
	{
		LevelLoader l = Menu();
		Blackout b = Host.FindAll<Blackout>()[0];
		// An intro event that, 0.5 s after start, turns the menu on and starts the press-text
		// tweening with no delay.
		Host.Build(() => {
			DelayedEvent intro = Add<DelayedEvent>("Intro");
			intro.delay = 0.5f;
			intro.delayedEvent.AddListener(() => { l.SetMainMenu(true); l.InvokeStartPressTextTweening(0); });
		});
		CameraEffectsTriggerer c = l.cameraEffectsTriggerer;
		// At 0.9 s the intro has fired at 0.5 s and the press text is expected fully grown and
		// opaque; by 1.4 s it is back at scale 0.5 and alpha 0.25.
		Host.Run(0.9f);
		Assert.Equal(1, l.pressText_SP.transform.localScale.x, 3);
		Assert.Equal(1, l.pressText_SP.color.a, 3);
		Host.Run(0.5f);
		Assert.Equal(0.5f, l.pressText_SP.transform.localScale.x, 3);
		Assert.Equal(0.25f, l.pressText_SP.color.a, 3);

		// Key down is expected to swap the plain press text for the hovered sprite; release shows
		// the pressed object, turns on the glitch and shakes the camera shaker.
		Tap(KeyCode.Space, true);
		Assert.True(l.pressText_SP_hovered.gameObject.activeSelf);
		Assert.False(l.pressText_SP.gameObject.activeSelf);
		Tap(KeyCode.Space, false);
		Assert.True(l.pressText_GO_pressed.activeSelf);
		Assert.False(l.pressText_SP_hovered.gameObject.activeSelf);
		Assert.True(c.glitchComponent.enabled);
		Assert.NotEqual(Vector3.zero, l.camerasShaker.transform.localPosition);

		// About a second after release, matching launchDelayFromLaunchStart 1, the negative and
		// grayscale effects and the loading sprite are on; 0.55 s more completes the half-second
		// fade to black while the level is still absent.
		Host.Run(1.05f);
		Assert.True(c.negativeComponent.enabled && c.grayscaleComponent.enabled);
		Assert.True(l.loading_GO.activeSelf);
		Host.Run(0.55f);
		Assert.Equal(1, b.amount, 3);
		Assert.Equal(1, l.loading_SP.color.a, 3);
		Assert.Null(GameObject.Find("LevelActivator"));

		// Over the next 60 frames the level is expected to load: the lowest listener volume is
		// tracked to show the audio dipped below 0.1 before returning to 1, while MasterAudio
		// goes, the menu listener is off and the screen fades back in.
		float minVolume = 1;
		for (int i = 0; i < 60; i++) {
			Host.Frame();
			minVolume = Mathf.Min(minVolume, AudioListener.volume);
		}
		Assert.NotNull(GameObject.Find("LevelActivator"));
		Assert.Null(GameObject.Find("MasterAudio"));
		Assert.False(l.audioListener_toDisable.enabled);
		Assert.True(minVolume < 0.1f);
		Assert.Equal(1, AudioListener.volume, 3);
		Assert.Equal(0, b.amount, 3);
		Assert.False(l.loading_GO.activeSelf);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J01_MenuIgnoresInputOutOfTurn()
	{
		LevelLoader l = Menu();
		// With isFromMainMenuReset set, the MainMenu object is expected to stay off for the first
		// half second and be on by one second.
		l.isFromMainMenuReset = true;
		l.mainMenu_GO = new GameObject("MainMenu");
		l.mainMenu_GO.SetActive(false);
		Host.Frame();
		// The tween, LoadLevel and Space all come before SetMainMenu(true), and the assertions
		// below expect each to do nothing.
		l.InvokeStartPressTextTweening(0);
		l.LoadLevel();
		Tap(KeyCode.Space, true);
		Host.Run(0.5f);
		Assert.Equal(0.5f, l.pressText_SP.transform.localScale.x);
		Assert.Null(GameObject.Find("LevelAccumulator"));
		Assert.NotNull(GameObject.Find("MasterAudio"));
		Assert.False(l.pressText_SP_hovered.gameObject.activeSelf);
		Assert.False(l.mainMenu_GO.activeSelf);
		Host.Run(0.5f);
		Assert.True(l.mainMenu_GO.activeSelf);

		// Once the menu is on, releasing the Space held from before does not launch; a fresh press
		// and release does, and a later press leaves the hovered sprite hidden.
		l.SetMainMenu(true);
		l.InvokeStartPressTextTweening(0);
		Host.Run(0.2f);
		Tap(KeyCode.Space, false);
		Assert.False(l.pressText_GO_pressed.activeSelf);
		Tap(KeyCode.Space, true);
		Tap(KeyCode.Space, false);
		Tap(KeyCode.Space, true);
		Assert.True(l.pressText_GO_pressed.activeSelf);
		Assert.False(l.pressText_SP_hovered.gameObject.activeSelf);
	}
}
