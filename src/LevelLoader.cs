/*
 * Runs a main-menu launch sequence, loads the game level additively, sets the level up once
 * loading finishes, and restarts it or returns to a wrapper scene on request. SetMainMenu enables
 * the menu. InvokeStartPressTextTweening starts a looping pulse on the press text. Pressing and
 * releasing launchKey swaps in the hovered sprite, then schedules LaunchAircraft, which shows the
 * loading visual. LoadLevel starts an additive async load that Update polls every frame; when it
 * completes, Update finds the level objects by name, fades from black and hides the loading
 * visual. A null player then schedules FadeToBlack, which reloads the level through
 * LoadRestartLevel, re-arming the same polling.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class LevelLoader : MonoBehaviour
{
	//Variables
	GameObject levelAccumulator;
	/// <summary>
	/// Child of levelAccumulator whose name is exactly "LevelActivator"; activated once per
	/// completed load.
	/// </summary>
	GameObject levelActivator;
	/// <summary>
	/// Found by the name "Aircraft"; Update reads it becoming null, which Unity equality also
	/// reports for a destroyed object, as the player's destruction.
	/// </summary>
	GameObject player;

	[Header("Main Menu")]
	public KeyCode launchKey = KeyCode.None;
	/// <summary>
	/// Set only through SetMainMenu; gates key input, press-text tweening and LoadLevel.
	/// </summary>
	private bool isMainMenu = false;
	/// <summary>
	/// Becomes true on the first forth idle tween, so keys pressed before the pulse starts are
	/// ignored.
	/// </summary>
	private bool acceptInput = false;
	[Space(10)]
	public SpriteRenderer pressText_SP = null;
	public SpriteRenderer pressText_SP_hovered = null;
	public GameObject pressText_GO_pressed = null;
	/// <summary>
	/// Captured in Start before any tween runs; every forth cycle restarts from these values, and
	/// every back tween returns to them.
	/// </summary>
	private Vector3 pressText_SP_initialScale = Vector3.zero;
	private Color pressText_SP_initialColor = Color.white;
	[Space(10)]
	public Shaker camerasShaker = null;
	public CameraEffectsTriggerer cameraEffectsTriggerer = null;

	public float pressText_hover_shakeIntensity = 0.25f;
	public float pressText_hover_effectsTime = 0.25f;
	public float pressText_press_shakeIntensity = 0.25f;
	public float pressText_press_effectsTime = 0.25f;

	[Space(10)]
	public float pressText_idleTween_duration = 0.25f;
	public float pressText_idleTween_transparentTime = 0.25f;
	public float pressText_idleTween_opaqueTime = 0.25f;
	public Ease pressText_idleScaleTween_forth_easeType = Ease.Linear;
	public Ease pressText_idleFadeTween_forth_easeType = Ease.Linear;
	public Ease pressText_idleScaleTween_back_easeType = Ease.Linear;
	public Ease pressText_idleFadeTween_back_easeType = Ease.Linear;
	public ExtendedEvent onTweenPressTextIdleStart = new ExtendedEvent();
	/// <summary>
	/// Kept so that Update can pause the idle pulse when the key goes down.
	/// </summary>
	private Tweener pressTweener_idleTween_scale = null;
	private Tweener pressTweener_idleTween_color = null;

	[Space(10)]
	public float pressTweenForth_duration = 0.25f;
	public Ease pressTweenForth_easeType = Ease.Linear;
	public float pressTweenBack_duration = 0.25f;
	public Ease pressTweenBack_easeType = Ease.Linear;
	public Color pressTween_colorDestination = new Color(0.75f, 0.75f, 0.75f, 1);

	[Space(10)]
	public float launchDelayFromLaunchStart = 5;
	public ExtendedEvent onLaunchStart_event = new ExtendedEvent();
	/// <summary>
	/// Set on key release and cleared nowhere in this class, so the launch sequence runs at most
	/// once per instance.
	/// </summary>
	private bool isLaunching = false;
	public float aircraftLaunch_shakeIntensity = 0.25f;
	public float aircraftLaunch_effectsTime = 0.25f;
	public ExtendedEvent onLaunch_event = new ExtendedEvent();

	[Space(10)]
	public DelayedEvent fadeToBlack_fromMainMenu_delayedEvent = null;

	[Space(10)]
	public float loading_appear_destination = 1;
	public float loading_appear_delay = 0.25f;
	public float loading_appear_delayFromMainMenu = 0.25f;
	public float loading_appear_duration = 0.25f;
	public Ease loading_appear_easeType = Ease.Linear;

	[Space(10)]
	public float loading_disappear_destination = 1.25f;
	public float loading_disappear_delay = 0.25f;
	public float loading_disappear_duration = 0.25f;
	public Ease loading_disappear_easeType = Ease.Linear;

	[Header("Loading Visual Objects Settings")]
	public GameObject loading_GO = null;
	public SpriteRenderer loading_SP = null;
	/// <summary>
	/// These two loading tweeners are shared by the appear and disappear paths. Each path kills the
	/// old tween with completion first, so it jumps to its end value instead of fighting the new
	/// tween.
	/// </summary>
	private Tweener loading_scale_tweener = null;
	private Tweener loading_fade_tweener = null;

	[Header("Scenes")]
	public string levelName = null;
	public List<GameObject> toDeactivateOnLevelLoad = new List<GameObject>();
	public List<GameObject> toDeactivateOnLevelFinishedLoading = new List<GameObject>();
	public List<GameObject> toDestroyOnLevelLoad = new List<GameObject>();
	public List<GameObject> toActivateOnRestartLevel = new List<GameObject>();
	public AudioListener audioListener_toDisable = null;

	[Header("Player Destruction")]
	public bool playerDestruction_replayLevel = true;
	public float playerDestruction_resetDelay = 2.0f;

	[Header("Fading Settings")]
	public VariableTween fadeToBlack_variableTween = null;
	public VariableTween fadeFromBlack_variableTween = null;

	[Header("Audio Settings")]
	public string pressText_idle_sound = null;

	[Space(10)]
	public string pressText_hover_sound = null;

	[Space(10)]
	public string pressText_press_sound = null;
	public string aircraftLaunchStart_sound = null;

	[Space(10)]
	public string aircraftLaunch_sound_1 = null;
	public string aircraftLaunch_sound_2 = null;
	public string whoosh_sound = null;
	[Space(10)]
	public float whoosh_sound_delayFromLaunchStart = 3;

	[Header("Quit Settings")]
	public string wrapperScene_name = null;
	[Space(10)]
	public bool isFromMainMenuReset = false;
	public GameObject mainMenu_GO = null;
	public GameObject pleaseWait_GO = null;
	public GameObject intro_GO = null;
	public float loading_appear_delay_resetToMainMenu = 3;
	public float mainMenuActivationDelay = 1;

	public GameObject oneTimeLoading_prefabInstancesAccumulator = null;
	[Space(10)]
	public List<GameObject> oneTimeLoading_prefabs = new List<GameObject>();
	private List<GameObject> oneTimeLoading_prefabInstances = new List<GameObject>();
	[Header("One-time Loading")]
	public float oneTimeLoading_cleanDelay = 2;
	public CameraEffectsTriggerer oneTimeLoading_cameraEffectsTriggerer = null;
	public GameObject oneTimeLoading_popcornEnemyPrefab = null;
	private GameObject oneTimeLoading_popcornEnemyPrefabInstance = null;
	private GameObject playerInitialParent = null;

	/// <summary>
	/// Null until LoadLevel or LoadRestartLevel starts a load; while non-null, Update polls it.
	/// </summary>
	private AsyncOperation levelLoadingOperation = null;
	private bool levelLoaded = false;
	/// <summary>
	/// Makes the post-load setup in Update run once per load; LoadRestartLevel clears it to run the
	/// setup again.
	/// </summary>
	private bool levelVariablesInitialized = false;
	[HideInInspector]
	public bool restartMode = false;
	/// <summary>
	/// Makes a null player schedule FadeToBlack only once per load.
	/// </summary>
	private bool playerDestroyed = false;

	private GlobalHighScoreManager globalHighScoreManager = null;
	private Canvas canvas;

	void Start ()
	{
		pressText_SP_initialScale = pressText_SP.transform.localScale;
		pressText_SP_initialColor = pressText_SP.color;

		// When this scene is entered through a reset, the main menu object appears after
		// mainMenuActivationDelay.
		if (isFromMainMenuReset) {
			Invoke("ActivateMainMenu", mainMenuActivationDelay);
		}

		// Optional lookup by name; if absent, the high-score refresh after loading is skipped.
		GameObject GlobalHighScoreManagerGameObject = GameObject.Find("GlobalHighScoreManager");
		if (GlobalHighScoreManagerGameObject) {
			globalHighScoreManager = GlobalHighScoreManagerGameObject.GetComponent<GlobalHighScoreManager>();
		}
	}

	public void InvokeStartPressTextTweening (float tweenPressText_delay)
	{
		// Both calls use the same delay, so onTweenPressTextIdleStart fires together with the
		// first forth tween.
		if (isMainMenu) {
			Invoke("TweenPressText_forth_idle", tweenPressText_delay);
			Invoke("Invoke_onTweenPressTextForth", tweenPressText_delay);
		}
	}

	/// <summary>
	/// Forth half of the pulse loop: scale and alpha go to 1, OnComplete calls
	/// InvokeTweenPressText_back_idle, which waits opaqueTime and tweens back, then forth is
	/// invoked again. With all defaults at 0.25 s, one cycle is 0.25 tween + 0.25 hold + 0.25 tween
	/// + 0.25 hold = 1 s. The loop stops once the sprite is inactive, because each step checks
	/// activeInHierarchy.
	/// </summary>
	private void TweenPressText_forth_idle ()
	{
		if (pressText_SP.gameObject.activeInHierarchy) {
			acceptInput = true;
			pressText_SP.transform.localScale = pressText_SP_initialScale;
			pressText_SP.color = pressText_SP_initialColor;

			// DOScale with a float sets all three axes, so the peak is a uniform scale of 1.
			pressTweener_idleTween_scale =
								pressText_SP.transform.DOScale(1, pressText_idleTween_duration).
								SetEase(pressText_idleScaleTween_forth_easeType).
								OnComplete(new TweenCallback(InvokeTweenPressText_back_idle));
									
			pressTweener_idleTween_color =
								pressText_SP.DOFade(1, pressText_idleTween_duration).
								SetEase(pressText_idleFadeTween_forth_easeType);

			// The sound plays only when a name is set; the same guard is used for the other
			// optional sounds.
			if (pressText_idle_sound != string.Empty) {
				MasterAudio.PlaySoundAndForget(pressText_idle_sound);
			}
		}
	}

	private void Invoke_onTweenPressTextForth ()
	{
		onTweenPressTextIdleStart.Invoke();
	}

	private void InvokeTweenPressText_back_idle ()
	{
		if (pressText_SP.gameObject.activeInHierarchy) {
			// Snaps to the forth end state, so the opaque hold starts exactly at scale 1 and full
			// alpha.
			pressText_SP.transform.localScale = Vector3.one;
			pressText_SP.color = new Color(
									pressText_SP.color.r,
									pressText_SP.color.g,
									pressText_SP.color.b,
									1);
			Invoke("TweenPressText_back_idle", pressText_idleTween_opaqueTime);
		}
	}
	private void TweenPressText_back_idle ()
	{
		if (pressText_SP.gameObject.activeInHierarchy) {
			pressTweener_idleTween_scale = pressText_SP.transform
											.DOScale(pressText_SP_initialScale, pressText_idleTween_duration)
											.SetEase(pressText_idleScaleTween_back_easeType);
									
			pressTweener_idleTween_color = pressText_SP.DOFade(pressText_SP_initialColor.a, pressText_idleTween_duration).
											SetEase(pressText_idleFadeTween_back_easeType);
			// The next forth starts after the back tween's duration plus the transparent hold.
			Invoke("TweenPressText_forth_idle", pressText_idleTween_duration + pressText_idleTween_transparentTime);
		}
	}

	void Update ()
	{
		if (isMainMenu) {
			if (acceptInput) {
				// The hovered sprite must be inactive here, and only the key-release branch
				// deactivates it, after setting isLaunching. So this branch runs at most once.
				if (Input.GetKeyDown(launchKey) && !isLaunching && !pressText_SP_hovered.gameObject.activeInHierarchy) {
					pressText_SP.gameObject.SetActive(false);
					// TogglePause flips the state, so each call pauses a running idle tween.
					pressTweener_idleTween_scale.TogglePause();
					pressTweener_idleTween_color.TogglePause();

					pressText_SP.color = new Color(
											pressText_SP.color.r,
											pressText_SP.color.g,
											pressText_SP.color.b,
											1);
					// The hovered sprite takes the idle sprite's current scale at full alpha, so
					// the hover tween starts where the pulse was.
					pressText_SP_hovered.transform.localScale = pressText_SP.transform.localScale;
					pressText_SP_hovered.color = pressText_SP.color;

					pressText_SP_hovered.transform.DOScale(1, pressTweenForth_duration).SetEase(pressTweenForth_easeType);
					pressText_SP_hovered.DOColor(pressTween_colorDestination, pressTweenForth_duration).SetEase(pressTweenForth_easeType);

					pressText_SP_hovered.gameObject.SetActive(true);

					camerasShaker.ShakeOrder(pressText_hover_shakeIntensity, pressText_hover_effectsTime);
					if (pressText_hover_sound != string.Empty) {
						MasterAudio.PlaySoundAndForget(pressText_hover_sound);
					}
				}
				// A release counts only after the key-down branch has activated the hovered
				// sprite.
				if (Input.GetKeyUp(launchKey) && !isLaunching && pressText_SP_hovered.gameObject.activeInHierarchy) {
					pressText_GO_pressed.SetActive(true);
					DeactivatePressText();

					camerasShaker.ShakeOrder(pressText_press_shakeIntensity, pressText_press_effectsTime);
					cameraEffectsTriggerer.UseEffect("Glitch", pressText_press_effectsTime);

					isLaunching = true;
					onLaunchStart_event.Invoke();

					// With the defaults, the whoosh plays 3 s after release and LaunchAircraft
					// runs at 5 s; both delays count scaled time.
					Invoke("LaunchAircraft", launchDelayFromLaunchStart);

					if (pressText_press_sound != string.Empty) {
						MasterAudio.PlaySoundAndForget(pressText_press_sound);
					}

					if (aircraftLaunchStart_sound != string.Empty) {
						MasterAudio.PlaySoundAndForget(aircraftLaunchStart_sound);
					}

					Invoke("PlayWhooshSound", whoosh_sound_delayFromLaunchStart);
				}
			}
		}

		// Load polling runs whether or not this is the main menu, so restarts are handled here
		// too.
		if (levelLoadingOperation != null) {
			if (levelLoadingOperation.isDone && !levelVariablesInitialized) {
				levelLoaded = true;
				for (int i = 0; i < toActivateOnRestartLevel.Count; i++) {
					toActivateOnRestartLevel[i].SetActive(true);
				}
				for (int i = 0; i < toDeactivateOnLevelFinishedLoading.Count; i++) {
					toDeactivateOnLevelFinishedLoading[i].SetActive(false);
				}
				levelAccumulator = GameObject.Find("LevelAccumulator");
				// Passing true includes inactive children, which GameObject.Find would skip. If no
				// child has that exact name, Array.Find returns null and reading .gameObject
				// throws.
				Transform[] levelTransforms = levelAccumulator.GetComponentsInChildren<Transform>(true);
				levelActivator = System.Array.Find(levelTransforms, search => search.name.Equals("LevelActivator", System.StringComparison.Ordinal)).gameObject;
				levelActivator.SetActive(true);
				player = GameObject.Find("Aircraft");

				FadeFromBlack();

				levelVariablesInitialized = true;

				// SetUpdate(true) runs these tweens on unscaled time, so they advance even when
				// Time.timeScale is 0. DisableLoadingGO runs once the scale tween finishes.
				if (loading_scale_tweener != null) {
					loading_scale_tweener.Kill(true);
				}
				loading_scale_tweener =
						loading_GO.transform.DOScale(loading_disappear_destination, loading_disappear_duration)
						.SetDelay(loading_disappear_delay)
						.SetEase(loading_disappear_easeType)
						.SetUpdate(true)
						.OnComplete(new TweenCallback(DisableLoadingGO));

				if (loading_fade_tweener != null) {
					loading_fade_tweener.Kill(true);
				}
				loading_fade_tweener =
						loading_SP.DOFade(0, loading_disappear_duration)
						.SetDelay(loading_disappear_delay)
						.SetEase(loading_disappear_easeType)
						.SetUpdate(true);


				GameObject CanvasGameObject = GameObject.Find("Canvas");
				if (CanvasGameObject) {
					canvas = CanvasGameObject.GetComponent<Canvas>();
				}

				if (globalHighScoreManager) {
					globalHighScoreManager.GetHighScoreFromPlayerPrefs();
				}
			}

			// This is also true when no object named "Aircraft" existed at load time.
			if (levelLoaded && (player == null) && !playerDestroyed) {
				playerDestroyed = true;
				if (playerDestruction_replayLevel) {
					Invoke("FadeToBlack", playerDestruction_resetDelay);
				}
			}
		}

	}

	/// <summary>
	/// Enables the delayed event component and grows and fades in the loading visual, using the
	/// main-menu appear delay and destination.
	/// </summary>
	public void FadeToBlack_fromMainMenu ()
	{
		fadeToBlack_fromMainMenu_delayedEvent.enabled = true;

		loading_GO.SetActive(true);

		if (loading_scale_tweener != null) {
			loading_scale_tweener.Kill(true);
		}
		loading_scale_tweener =
						loading_GO.transform.DOScale(loading_appear_destination, loading_appear_duration)
						.SetDelay(loading_appear_delayFromMainMenu)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true);

		if (loading_fade_tweener != null) {
			loading_fade_tweener.Kill(true);
		}
		loading_fade_tweener =
						loading_SP.DOFade(1, loading_appear_duration)
						.SetDelay(loading_appear_delayFromMainMenu)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true);
	}

	/// <summary>
	/// Fades the picture and audio out, then reloads the level. The fade-in tween is killed without
	/// completing, so it stops where it is. Volume restarts at 1 and is tweened to 0 over the fade
	/// duration, without the fade's delay.
	/// </summary>
	private void FadeToBlack ()
	{
		if (fadeFromBlack_variableTween.variableTweener != null) {
			fadeFromBlack_variableTween.variableTweener.Kill(false);
		}

		AudioListener.volume = 1;
		DOTween
			.To(() => AudioListener.volume,
		            x => AudioListener.volume = x, 
		            0,
		            fadeToBlack_variableTween.duration)
			.SetEase(fadeToBlack_variableTween.easeType)
			.SetUpdate(true);

		fadeToBlack_variableTween.Launch();

		// The reload waits for the fade plus 0.5 s. For example, a delay of 0.5 and a duration of
		// 1 invoke LoadRestartLevel 2 s later on scaled time.
		Invoke("LoadRestartLevel", fadeToBlack_variableTween.delay + fadeToBlack_variableTween.duration + 0.5f);

		loading_GO.SetActive(true);

		if (loading_scale_tweener != null) {
			loading_scale_tweener.Kill(true);
		}
		loading_scale_tweener =
						loading_GO.transform.DOScale(1, loading_appear_duration)
						.SetDelay(loading_appear_delay)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true);

		if (loading_fade_tweener != null) {
			loading_fade_tweener.Kill(true);
		}
		loading_fade_tweener =
						loading_SP.DOFade(1, loading_appear_duration)
						.SetDelay(loading_appear_delay)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true);
	}

	/// <summary>
	/// Same sequence as FadeToBlack, but it loads the wrapper scene, uses the reset appear delay,
	/// and restores time scale when the loading visual finishes growing.
	/// </summary>
	private void FadeToBlack_ResetToMainMenu ()
	{
		if (fadeFromBlack_variableTween.variableTweener != null) {
			fadeFromBlack_variableTween.variableTweener.Kill(false);
		}

		AudioListener.volume = 1;
		DOTween
			.To(() => AudioListener.volume,
                x => AudioListener.volume = x, 
                0,
                fadeToBlack_variableTween.duration)
			.SetEase(fadeToBlack_variableTween.easeType)
			.SetUpdate(true);

		fadeToBlack_variableTween.Launch();

		Invoke("LoadWrapperScene", fadeToBlack_variableTween.delay + fadeToBlack_variableTween.duration + 0.5f);

		loading_GO.SetActive(true);

		if (loading_scale_tweener != null) {
			loading_scale_tweener.Kill(true);
		}
		loading_scale_tweener =
						loading_GO.transform.DOScale(1, loading_appear_duration)
						.SetDelay(loading_appear_delay_resetToMainMenu)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true)
						.OnComplete(new TweenCallback(ResetTimeScale));

		if (loading_fade_tweener != null) {
			loading_fade_tweener.Kill(true);
		}
		loading_fade_tweener =
						loading_SP.DOFade(1, loading_appear_duration)
						.SetDelay(loading_appear_delay_resetToMainMenu)
						.SetEase(loading_appear_easeType)
						.SetUpdate(true);
	}

	/// <summary>
	/// The reverse of FadeToBlack: it stops the fade-out tween where it is and raises volume from 0
	/// to 1 alongside the visual fade-in.
	/// </summary>
	private void FadeFromBlack ()
	{
		if (fadeToBlack_variableTween.variableTweener != null) {
			fadeToBlack_variableTween.variableTweener.Kill(false);
		}

		AudioListener.volume = 0;
		DOTween
			.To(() => AudioListener.volume,
                x => AudioListener.volume = x, 
                1,
				fadeFromBlack_variableTween.duration)
			.SetEase(fadeFromBlack_variableTween.easeType)
			.SetUpdate(true);

		fadeFromBlack_variableTween.Launch();

	}

	private void DeactivatePressText ()
	{
		pressText_SP.gameObject.SetActive(false);
		pressText_SP_hovered.gameObject.SetActive(false);
	}

	private void DisableLoadingGO ()
	{
		loading_GO.SetActive(false);
	}

	private void PlayWhooshSound ()
	{
		MasterAudio.PlaySoundAndForget(whoosh_sound);
	}

	private void DeactivateCanvas ()
	{
		// Unity's bool conversion also treats a destroyed canvas as false.
		if (canvas) {
			if (canvas.enabled) {
				canvas.enabled = false;
			}
		}
	}

	/// <summary>
	/// Runs launchDelayFromLaunchStart after key release. It fires onLaunch_event, applies camera
	/// effects (the negative and grayscale effects for half the glitch time) and starts the loading
	/// visual.
	/// </summary>
	private void LaunchAircraft ()
	{
		onLaunch_event.Invoke();

		camerasShaker.ShakeOrder(aircraftLaunch_shakeIntensity, aircraftLaunch_effectsTime);
		cameraEffectsTriggerer.UseEffect("Glitch", aircraftLaunch_effectsTime);
		cameraEffectsTriggerer.UseEffect("Negative", aircraftLaunch_effectsTime / 2);
		cameraEffectsTriggerer.UseEffect("Grayscale", aircraftLaunch_effectsTime / 2);

		FadeToBlack_fromMainMenu();

		if (aircraftLaunch_sound_1 != string.Empty) {
			MasterAudio.PlaySoundAndForget(aircraftLaunch_sound_1);
		}
		if (aircraftLaunch_sound_2 != string.Empty) {
			MasterAudio.PlaySoundAndForget(aircraftLaunch_sound_2);
		}
	}

	/// <summary>
	/// The steps run in order: destroy the listed objects and MasterAudio, disable the listener,
	/// deactivate the listed objects, then start the load. Destroy takes effect at the end of the
	/// frame. Outside the main menu, nothing happens.
	/// </summary>
	public void LoadLevel ()
	{
		if (isMainMenu) {
			for (int i = 0; i < toDestroyOnLevelLoad.Count; i++) {
				Destroy(toDestroyOnLevelLoad[i]);
			}

			//Destroy MasterAudio object so that type variation instances are also destroyed
			Destroy(GameObject.Find("MasterAudio"));

			//Disable AudioListener to avoid warning messages after destroying MasterAudio object
			audioListener_toDisable.enabled = false;

			for (int i = 0; i < toDeactivateOnLevelLoad.Count; i++) {
				toDeactivateOnLevelLoad[i].SetActive(false);
			}

			// An additive load keeps the current scene's objects, and Update polls this operation
			// for completion.
			levelLoadingOperation = Application.LoadLevelAdditiveAsync(levelName);
		}
	}

	/// <summary>
	/// Clearing these flags makes Update run the post-load setup and the player watch again for the
	/// new copy of the level.
	/// </summary>
	private void LoadRestartLevel ()
	{
		levelLoaded = false;
		levelVariablesInitialized = false;
		restartMode = true;
		playerDestroyed = false;

		for (int i = 0; i < toActivateOnRestartLevel.Count; i++) {
			toActivateOnRestartLevel[i].SetActive(true);
		}

		DeactivateCanvas();
		// The old level root is removed so that the name lookup after loading finds only the newly
		// loaded accumulator.
		Destroy(levelAccumulator);

		//Destroy MasterAudio object so that type variation instances are also destroyed
		Destroy(GameObject.Find("MasterAudio"));

		levelLoadingOperation = Application.LoadLevelAdditiveAsync(levelName);
	}

	public void SetMainMenu (bool requestedMainMenu)
	{
		isMainMenu = requestedMainMenu;
	}

	public void ResetGameToMainMenu ()
	{
		FadeToBlack_ResetToMainMenu();
	}

	/// <summary>
	/// OnComplete target of the reset-to-menu scale tween: it hides the level, reactivates the
	/// listed objects and restores normal time scale.
	/// </summary>
	private void ResetTimeScale ()
	{
		levelAccumulator.SetActive(false);
		for (int i = 0; i < toActivateOnRestartLevel.Count; i++) {
			toActivateOnRestartLevel[i].SetActive(true);
		}

		Time.timeScale = 1;
	}

	/// <summary>
	/// A non-additive load replaces the open scenes; volume is then tweened from 0 back to 1 on
	/// unscaled time.
	/// </summary>
	private void LoadWrapperScene ()
	{
		//Destroy MasterAudio object so that type variation instances are also destroyed
		Destroy(GameObject.Find("MasterAudio"));

		Application.LoadLevel(wrapperScene_name);

		AudioListener.volume = 0;
		DOTween
			.To(() => AudioListener.volume,
                x => AudioListener.volume = x, 
                1,
                fadeToBlack_variableTween.duration)
			.SetEase(fadeToBlack_variableTween.easeType)
			.SetUpdate(true);
	}

	private void ActivateMainMenu ()
	{
		mainMenu_GO.SetActive(true);
	}

	/// <summary>
	/// Spawns each listed prefab and an enemy at (0, 3.5, 0) under one parent, with audio muted and
	/// camera effects playing. With the default cleanDelay of 2, the enemy is destroyed after about
	/// 0.67 s and everything is cleaned up at 2 s.
	/// </summary>
	public void StartOneTimeLoading ()
	{
		player = GameObject.Find("Aircraft");

		for (int i = 0; i < oneTimeLoading_prefabs.Count; i++) {
			oneTimeLoading_prefabInstances.Add(Instantiate(oneTimeLoading_prefabs[i]));
			oneTimeLoading_prefabInstances[i].transform.parent = oneTimeLoading_prefabInstancesAccumulator.transform;
		}
		oneTimeLoading_popcornEnemyPrefabInstance = Instantiate(oneTimeLoading_popcornEnemyPrefab);
		oneTimeLoading_popcornEnemyPrefabInstance.transform.parent = oneTimeLoading_prefabInstancesAccumulator.transform;
		oneTimeLoading_popcornEnemyPrefabInstance.transform.position = new Vector3(0, 3.5f, 0);
		Invoke("DestroyOneTimeLoadEnemy", oneTimeLoading_cleanDelay / 3);

		oneTimeLoading_cameraEffectsTriggerer.UseEffect("Glitch", 0.25f);
		oneTimeLoading_cameraEffectsTriggerer.UseEffect("Negative", 0.25f);
		oneTimeLoading_cameraEffectsTriggerer.UseEffect("Grayscale", 0.25f);

		AudioListener.volume = 0;
		Invoke("CleanOneTimeLoading", oneTimeLoading_cleanDelay);
	}

	/// <summary>
	/// Destroys the spawned prefab instances and the object named "Canvas", fades out the
	/// please-wait object, and moves the player found in StartOneTimeLoading under the main menu.
	/// Volume is then restored.
	/// </summary>
	private void CleanOneTimeLoading ()
	{
		for (int i = 0; i < oneTimeLoading_prefabInstances.Count; i++) {
			Destroy(oneTimeLoading_prefabInstances[i]);
		}

		Destroy(GameObject.Find("Canvas"));

		pleaseWait_GO.GetComponent<DOTweenAnimation>().DOPlayById("FadeOut");
		player.transform.parent = mainMenu_GO.transform;

		AudioListener.volume = 1;
	}

	/// <summary>
	/// Removes the spawned enemy through its own EnemyDestroyer, so its destruction effects play.
	/// </summary>
	private void DestroyOneTimeLoadEnemy ()
	{
		oneTimeLoading_popcornEnemyPrefabInstance.GetComponent<EnemyDestroyer>().DestroySelfWithAllEffects();
	}
}
