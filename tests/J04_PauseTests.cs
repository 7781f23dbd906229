/*
 * Exercises PauseGame and QuitButton inside a hand-built level: Escape pauses and resumes with
 * tweened bars, text, camera and music, and holding Q while paused quits to the wrapper scene.
 * Level parents every object under LevelAccumulator and returns the PauseGame. LevelOnly builds it
 * alone, while WrapperAndLevel loads the Wrapper scene first and then the level through its
 * LevelLoader. Key presses in one frame and releases without running another, so the release is
 * seen in whatever frame runs next.
 */
using UnityEngine;
using UnityEngine.UI;
using Colorful;
using DarkTonic.MasterAudio;
using Specs;
using Xunit;

// J04 pause and resume, J05 quit to the main menu: they share the level scene.
public class J04_PauseTests : WorldTest
{
	static SpriteRenderer SR(string name, float y = 0)
	{
		SpriteRenderer s = new GameObject(name).AddComponent<SpriteRenderer>();
		s.transform.position = new Vector3(0, y, 0);
		return s;
	}

	static VariableTween Tween(Component target, string variable, float end)
	{
		VariableTween t = target.gameObject.AddComponent<VariableTween>();
		t.referenceComponent = target;
		t.variableName = variable;
		t.endValue = end;
		t.duration = 0.5f;
		return t;
	}

	// The level as its scene holds it: the aircraft, pause, quit button, score and music, under LevelAccumulator.
	static PauseGame Level()
	{
		Transform root = new GameObject("LevelAccumulator").transform;
		new GameObject("LevelActivator").transform.parent = root;
		// LevelActivator starts inactive, as in J01's level scene.
		root.GetChild(0).gameObject.SetActive(false);
		GameObject aircraft = new GameObject("Aircraft");
		aircraft.AddComponent<Rigidbody2D>();
		aircraft.AddComponent<MovementModule>();
		// Gunners is the aircraft's first child; the tests reach it with GetChild(0) and expect
		// pausing to deactivate it.
		new GameObject("Gunners").transform.parent = aircraft.transform;
		Camera cam = new GameObject("UI Camera").AddComponent<Camera>();
		GameObject ma = new GameObject("MasterAudio");
		ma.AddComponent<MasterAudio>();
		// The music profile's soundGroupName points at this BGM group, and J04 reads its
		// AudioSource volume: 0.8 while playing, 0 when paused.
		new GameObject("BGM").AddComponent<SoundGroupVariation>().transform.parent = ma.transform;

		// WrapperAndLevel scores one point through this accumulator, and J05 expects that point
		// saved as HighScore 1.
		ScorePointsAccumulator s = new GameObject("ScoreSucker").AddComponent<ScorePointsAccumulator>();
		s.highScoreManager = s.gameObject.AddComponent<HighScoreManager>();
		s.temporaryObjectsCreator = s.gameObject.AddComponent<TemporaryObjectsCreator>();
		s.scoreEarned_effectPrefabs.Add(Host.Prefab("ScoreEffect"));
		s.player = aircraft;
		s.scorePointsEffectsAccumulator = s.gameObject;
		s.scorePoints_text = new GameObject("Score").AddComponent<Text>();
		s.scorePoints_text.gameObject.AddComponent<Outline>();
		s.scorePoints_textMover = s.scorePoints_text.gameObject;
		s.textShaker = s.scorePoints_text.gameObject.AddComponent<Shaker>();
		s.scoreTextOutlineColorGradientTween.Add(s.scorePoints_text.gameObject.AddComponent<TextOutlineColorGradientTween>());

		// The quit button rests at y -5; J04 puts it under a canvas at y 2 and expects the show
		// tween to bring its local y to 0 and the hide tween to return it to -5.
		QuitButton q = SR("QuitButton", -5).gameObject.AddComponent<QuitButton>();
		q.quitKey = KeyCode.Q;
		q.showTween_duration = q.hideTween_duration = q.progressBarStopTween_duration = 0.25f;
		q.progressBarStartTween_duration = 1;
		q.progressBar = SR("ProgressBar").gameObject;
		// The bar starts with a y scale of 0, and holding Q fills it toward 1 over
		// progressBarStartTween_duration, one second.
		q.progressBar.transform.localScale = new Vector3(1, 0, 1);
		q.progressBar.AddComponent<ColorGradientTween>();
		q.quitBG_shaker = SR("QuitBG").gameObject.AddComponent<Shaker>();
		q.quitBG_shaker.gameObject.AddComponent<ColorGradientTween>();

		PauseGame p = new GameObject("PauseGame").AddComponent<PauseGame>();
		q.pauseGame = p;
		p.quitButton = q;
		// Every pause timing is 0.5 s, so a pause or resume has finished well within the one
		// second the tests run after it.
		p.pauseResume_duration = p.pauseBarsPauseResumeTween_duration = p.pauseTextTween_pauseDuration = p.pauseTextTween_resumeDuration = p.BGM_fadeOut_duration = 0.5f;
		p.pauseBarRight_SP = SR("BarRight");
		p.pauseBarLeft_SP = SR("BarLeft");
		// Paused bars sit 1 unit to either side of the aircraft; on resume they move to x 5 and
		// -5.
		p.pauseBarsPauseTween_offsetFromAircraft = 1;
		p.pauseBarsResumeTween_targetPosition = 5;
		// The palette tweens drive the UI camera's fieldOfView, so the tests read 30 while paused
		// and 60 after resume.
		p.lofiPalette_pauseVariableTween = Tween(cam, "fieldOfView", 30);
		p.lofiPalette_resumeVariableTween = Tween(cam, "fieldOfView", 60);
		// The pause texts rest at y 3 and -3, and J04 expects the first at y 0 while paused.
		p.pauseText_1 = SR("PauseText1", 3);
		p.pauseText_2 = SR("PauseText2", -3);
		p.pauseOverlay_GO = new GameObject("PauseOverlay");
		p.cameraEffectsTriggerer = p.gameObject.AddComponent<CameraEffectsTriggerer>();
		p.cameraEffectsTriggerer.glitchComponent = p.gameObject.AddComponent<Glitch>();
		p.musicManager = p.gameObject.AddComponent<MusicManager>();
		p.musicManager.musicProfiles.Add(new MusicManager.MusicProfile { tag = "Level", soundGroupName = "BGM", volume = 0.8f });
		foreach (GameObject go in new[] { aircraft, cam.gameObject, ma, s.gameObject, s.scorePoints_text.gameObject, q.gameObject, q.progressBar, q.quitBG_shaker.gameObject, p.gameObject, p.pauseBarRight_SP.gameObject, p.pauseBarLeft_SP.gameObject, p.pauseText_1.gameObject, p.pauseText_2.gameObject, p.pauseOverlay_GO })
			go.transform.parent = root;
		return p;
	}

	// The wrapper scene: the main menu's LevelLoader and the stored best.
	static void Wrapper()
	{
		LevelLoader l = new GameObject("LevelLoader").AddComponent<LevelLoader>();
		l.levelName = "Level";
		l.wrapperScene_name = "Wrapper";
		l.pressText_SP = SR("PressText");
		l.loading_SP = SR("Loading");
		l.loading_GO = l.loading_SP.gameObject;
		l.audioListener_toDisable = l.gameObject.AddComponent<AudioListener>();
		Camera fader = l.gameObject.AddComponent<Camera>();
		// The fades drive this camera's aspect: 0 for the fade to black, 1 for the fade back.
		l.fadeToBlack_variableTween = Tween(fader, "aspect", 0);
		l.fadeFromBlack_variableTween = Tween(fader, "aspect", 1);
		// J05 expects this manager's highScore to read 1 after quitting out of the level.
		new GameObject("GlobalHighScoreManager").AddComponent<GlobalHighScoreManager>().highScore_textMesh = new GameObject("Best").AddComponent<TextMesh>();
	}

	// Loads the wrapper, then the level from it as its main menu does, and scores a point.
	static PauseGame WrapperAndLevel()
	{
		Host.RegisterScene("Wrapper", Wrapper);
		Host.RegisterScene("Level", () => Level());
		// The level is loaded from the wrapper's LevelLoader after one frame, given half a second,
		// and then one point is scored so J05 has a best to save.
		Host.LoadScene("Wrapper");
		Host.Frame();
		LevelLoader l = GameObject.Find("LevelLoader").GetComponent<LevelLoader>();
		l.SetMainMenu(true);
		l.LoadLevel();
		Host.Run(0.5f);
		GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>().IncrementScore(null);
		return GameObject.Find("PauseGame").GetComponent<PauseGame>();
	}

	static PauseGame LevelOnly()
	{
		PauseGame p = null;
		Host.Build(() => p = Level());
		return p;
	}

	/// <summary>
	/// No frame runs after the release here, so the next frame the test runs sees it; a second
	/// Key(Escape) is then a fresh press.
	/// </summary>
	static void Key(KeyCode key)
	{
		Host.Press(key);
		Host.Frame();
		Host.Release(key);
	}

	[Fact]
	public void J04_EscapePausesAndResumes()
	{
		PauseGame p = LevelOnly();
		// Putting the quit button under a canvas at y 2 separates its local y from its world y;
		// the test expects local y 0 when shown and -5 after hiding.
		Transform quit = p.quitButton.transform, canvas = new GameObject("QuitCanvas").transform;
		quit.parent = canvas;
		canvas.position = new Vector3(0, 2, 0);
		Host.Frame();
		// The music is started so that its fade out on pause and back to 0.8 can be checked.
		p.musicManager.PlayMusic("Level");
		AudioSource music = GameObject.Find("BGM").GetComponent<AudioSource>();
		GameObject aircraft = GameObject.Find("Aircraft"), gunners = aircraft.transform.GetChild(0).gameObject;
		Camera cam = GameObject.Find("UI Camera").GetComponent<Camera>();

		Key(KeyCode.Escape);
		// 0.2 s into the half-second pause the time scale is expected between 0 and 1, with
		// aircraft movement and gunners already off; at 1 s it is 0 and every tween is at its
		// paused value.
		Host.Run(0.2f);
		Assert.InRange(Time.timeScale, 0.01f, 0.99f);
		Assert.False(aircraft.GetComponent<MovementModule>().enabled);
		Assert.False(gunners.activeSelf);
		Host.Run(0.8f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(p.IsPaused());
		// With the aircraft at x 0 and an offset of 1, the bars land at 1 and -1.
		Assert.Equal(1f, p.pauseBarRight_SP.transform.localPosition.x);
		Assert.Equal(-1f, p.pauseBarLeft_SP.transform.localPosition.x);
		Assert.Equal(0f, p.pauseText_1.transform.localPosition.y);
		Assert.Equal(30f, cam.fieldOfView);
		Assert.Equal(0f, music.volume);
		Assert.Equal(0f, quit.localPosition.y);
		Assert.Equal(1f, quit.localScale.y);

		Key(KeyCode.Escape);
		Host.Run(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(p.IsPaused());
		Assert.True(aircraft.GetComponent<MovementModule>().enabled);
		Assert.True(gunners.activeSelf);
		// The resume target of 5 puts the bars at 5 and -5, and the texts return to 3 and -3.
		Assert.Equal(5f, p.pauseBarRight_SP.transform.localPosition.x);
		Assert.Equal(-5f, p.pauseBarLeft_SP.transform.localPosition.x);
		Assert.Equal(3f, p.pauseText_1.transform.localPosition.y);
		Assert.Equal(-3f, p.pauseText_2.transform.localPosition.y);
		Assert.Equal(60f, cam.fieldOfView);
		Assert.Equal(0.8f, music.volume);
		Assert.Equal(-5f, quit.localPosition.y);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J05_HoldQuitWhilePausedGoesToTheMainMenu()
	{
		PauseGame p = WrapperAndLevel();
		Transform bar = p.quitButton.progressBar.transform;
		// Pausing and waiting 1.5 s shows the quit button; holding Q for 0.5 s leaves the bar part
		// filled, and by 1.1 s it is full and the PauseGame has stopped taking input.
		Key(KeyCode.Escape);
		Host.Run(1.5f);
		Host.Press(KeyCode.Q);
		Host.Run(0.5f);
		Assert.InRange(bar.localScale.y, 0.1f, 0.9f);
		Host.Run(0.6f);
		Assert.Equal(1f, bar.localScale.y);
		Assert.False(p.takeInput);
		Host.Release(KeyCode.Q);
		// Once the quit has started, Escape is expected not to resume: the game stays paused and
		// the bar stays full.
		Key(KeyCode.Escape);
		Assert.True(p.IsPaused());
		Assert.Equal(1f, bar.localScale.y);
		Host.Run(1f);
		// A second later the scored point is saved as HighScore 1; after 5 s more the level is
		// gone, time runs at 1, the destroyed PauseGame converts to false and the wrapper's
		// manager shows 1.
		Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
		Host.Run(5f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(GameObject.Find("Aircraft"));
		Assert.False(p);
		Assert.NotNull(GameObject.Find("LevelLoader"));
		Assert.Equal(1, GameObject.Find("GlobalHighScoreManager").GetComponent<GlobalHighScoreManager>().highScore);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void ResumeRestoresOnlyWhatPauseTurnedOffAndADeadAircraftCannotPause()
	{
		PauseGame p = LevelOnly();
		Host.Frame();
		GameObject aircraft = GameObject.Find("Aircraft"), gunners = aircraft.transform.GetChild(0).gameObject;
		// Movement and gunners are off before the pause, so the resume is expected to leave them
		// off.
		aircraft.GetComponent<MovementModule>().enabled = false;
		gunners.SetActive(false);
		Key(KeyCode.Escape);
		Host.Run(1f);
		Key(KeyCode.Escape);
		Host.Run(1f);
		Assert.False(aircraft.GetComponent<MovementModule>().enabled);
		Assert.False(gunners.activeSelf);

		// With the aircraft destroyed, Escape is expected to do nothing: not paused, time scale 1.
		Object.Destroy(aircraft);
		Host.Frame();
		Key(KeyCode.Escape);
		Host.Run(1f);
		Assert.False(p.IsPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void PauseOverlayCoversTheSideAwayFromTheAircraftAndBarsFlankIt()
	{
		PauseGame p = LevelOnly();
		Host.Frame();
		Transform aircraft = GameObject.Find("Aircraft").transform;
		// Aircraft x 7 and -7 should put the overlay at -2 and 2, the side away from it, and x 1
		// puts it at 0; each time the bars sit at x plus and minus 1.
		foreach (float x in new[] { 7f, -7f, 1f }) {
			aircraft.position = new Vector3(x, 0, 0);
			p.TogglePause(true);
			Host.Run(1f);
			Assert.Equal(x == 7 ? -2f : x == -7 ? 2f : 0f, p.pauseOverlay_GO.transform.position.x, 4);
			Assert.Equal(x + 1, p.pauseBarRight_SP.transform.localPosition.x, 4);
			Assert.Equal(x - 1, p.pauseBarLeft_SP.transform.localPosition.x, 4);
			p.TogglePause(false);
			Host.Run(1f);
		}
	}

	[Fact]
	public void StartupPauseAndTheOneTimeStartupResume()
	{
		PauseGame p = LevelOnly();
		// Set before the first frame, pauseAtStartup is expected to pause the game within a second
		// with no key pressed.
		p.pauseAtStartup = true;
		Host.Run(1f);
		Assert.True(p.IsPaused());
		Assert.Equal(0f, Time.timeScale);

		Host.Reset();
		p = LevelOnly();
		// With unPauseAtUpdate set, the one Escape after the first frame is expected to end with
		// the game paused at time scale 0.
		p.unPauseAtUpdate = true;
		Host.Frame();
		Key(KeyCode.Escape);
		Host.Run(1f);
		Assert.True(p.IsPaused());
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void QuitHoldIsIgnoredUnlessShownAndCancelledByEarlyReleaseOrResume()
	{
		PauseGame p = LevelOnly();
		Transform bar = p.quitButton.progressBar.transform;
		Host.Frame();
		// Q before pausing is expected to be ignored, since the quit button is not shown: the bar
		// stays at 0.
		Key(KeyCode.Q);
		Host.Run(0.5f);
		Assert.Equal(0f, bar.localScale.y);

		Key(KeyCode.Escape);
		Host.Run(1.5f);
		// Releasing Q after 0.5 s, before the one-second fill, cancels the hold and returns the
		// bar to 0.
		Host.Press(KeyCode.Q);
		Host.Run(0.5f);
		Host.Release(KeyCode.Q);
		Host.Run(1.5f);
		Assert.Equal(0f, bar.localScale.y);

		// Holding Q and then resuming with Escape is expected to cancel the hold too, give input
		// back and restore time scale 1.
		Host.Press(KeyCode.Q);
		Host.Run(0.5f);
		Key(KeyCode.Escape);
		Host.Run(1.5f);
		Assert.Equal(0f, bar.localScale.y);
		Assert.True(p.takeInput);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.errors);
	}
}
