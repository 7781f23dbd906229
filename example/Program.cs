/*
 * Builds the main menu and the level in code through Host, then plays them with scripted keys and
 * prints what the game does at each stage. Prefabs makes the effect, bullet, enemy, score point
 * and radar arrow templates that Level and Spawner read from the static fields, so it must run
 * before any scene is built. Menu is built at start, and Level is registered under the same name
 * the LevelLoader is given as levelName. Main waits on each stage with Until, which ends the
 * process with code 1 when a stage stalls, and prints the count of Host.errors at the end when
 * there are any.
 */
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DarkTonic.MasterAudio;
using Colorful;
using Specs;

// The screen's black veil (an image effect on the camera in the game's scenes), driven by the fade VariableTweens.
public class Veil : MonoBehaviour { public float black; }

// The host's part: builds the main menu and the level in code, plays them with scripted keys and tells what the game does.
static class Program
{
	/// <summary>
	/// Templates made in Prefabs and read by Level and Spawner; they stay null until Prefabs has
	/// run.
	/// </summary>
	static GameObject bullet, enemy, arrow, puff;

	/// <summary>
	/// Parents with worldPositionStays false, so x and y are local to the parent; z is always 0,
	/// which callers such as the camera overwrite afterwards.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent.transform, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}
	/// <summary>
	/// Gives the object a SpriteRenderer holding a blank square sprite, size by size (32 unless
	/// asked), and returns it so callers can tint, scale or place it.
	/// </summary>
	static SpriteRenderer Art(GameObject g, float size = 32)
	{
		SpriteRenderer s = g.AddComponent<SpriteRenderer>();
		s.sprite = Sprite.Blank(size, size);
		return s;
	}
	/// <summary>
	/// Adds a Rigidbody2D and a circle of the given radius; as a trigger, the circle reports
	/// overlaps without pushing bodies apart.
	/// </summary>
	static CircleCollider2D Body(GameObject g, float radius)
	{
		g.AddComponent<Rigidbody2D>();
		CircleCollider2D c = g.AddComponent<CircleCollider2D>();
		c.radius = radius;
		c.isTrigger = true;
		return c;
	}
	/// <summary>
	/// Registers a short-lived effect prefab under its own name: a 32-unit sprite with a
	/// DestroyAfterTime lifetime of 0.5 s.
	/// </summary>
	static GameObject Effect(string name)
	{
		GameObject e = Host.Prefab(name);
		Art(e);
		e.AddComponent<DestroyAfterTime>().lifetime = 0.5f;
		Host.RegisterPrefab(name, e);
		return e;
	}
	/// <summary>
	/// Each child becomes one sound group, found later by its exact name, both through Group and
	/// through string fields such as soundGroupName.
	/// </summary>
	static GameObject Audio(params string[] groups)
	{
		GameObject ma = Go("MasterAudio");
		ma.AddComponent<MasterAudio>();
		foreach (string n in groups) {
			GameObject g = Go(n, ma);
			g.AddComponent<SoundGroupVariation>();
			g.AddComponent<AudioSource>();
		}
		return ma;
	}
	/// <summary>
	/// The name must be one passed to Audio for that scene's root.
	/// </summary>
	static GameObject Group(GameObject ma, string name) { return ma.transform.FindChild(name).gameObject; }

	static void Prefabs()
	{
		foreach (string n in new[] { "EnemyExplosion_1[Prefab]", "BulletSpark_1[Prefab]", "BulletSpark_2[Prefab]", "Slash[Prefab]" }) Effect(n);
		// Puff is kept in a field because Level reuses it as bullet impact, shockwave, heat effect
		// and score effect.
		puff = Effect("Puff");

		bullet = Host.Prefab("Bullet");
		Art(bullet, 8);
		Body(bullet, 0.2f);
		ProjectileIdentifier id = bullet.AddComponent<ProjectileIdentifier>();
		// soundGroupName must match the Shot group that Level's Audio creates.
		id.rate = 8; id.speed = 20; id.power = 10; id.heat = 4; id.soundGroupName = "Shot";
		bullet.AddComponent<BulletController>();
		bullet.AddComponent<TwoFramesRay>();
		bullet.AddComponent<ProjectileCollisionSystem>();
		bullet.AddComponent<SpriteFlash>();

		enemy = Host.Prefab("Enemy");
		// The tag is set on the prefab, so every spawned copy carries it.
		enemy.tag = "Enemy";
		Art(enemy, 48);
		Body(enemy, 0.6f);
		EnemyIdentity identity = enemy.AddComponent<EnemyIdentity>();
		// With 40 health and bullets of power 10, an enemy falls after four hits if each hit takes
		// the full power.
		identity.maxHealth = 40; identity.contactDamage = 50;
		enemy.AddComponent<EnemyHealthSystem>();
		enemy.AddComponent<EnemyCollisionSystem>().collisionSoundGroupName = "Ram";
		enemy.AddComponent<SpriteFlash>();
		// On a child: at destruction the emitter moves to DestroyedScoreEmittersAccumulator and its total outlives the enemy.
		GameObject emitterGo = Go("ScorePointsEmitter", enemy);
		ScorePointsEmitter emitter = emitterGo.AddComponent<ScorePointsEmitter>();
		emitter.scorePoints = 5;
		enemy.AddComponent<EnemyDestroyer>().scorePointsEmitter = emitter;
		enemy.AddComponent<Kick>().strength = 2;
		GoToTarget homing = enemy.AddComponent<GoToTarget>();
		// Steers toward the object named Aircraft found at its Start; enemies turn at 120 degrees
		// per second, far slower than the 720 of the score points.
		homing.targetName = "Aircraft"; homing.velocityDriftAngularSpeed = 120;
		SpriteRenderer[] circles = new SpriteRenderer[3];
		Transform[] scalers = new Transform[3];
		TextMesh[] totals = new TextMesh[3];
		// Index i builds circle x(3 - i): i = 0 gives MultiplierCircle_x3 and i = 2 gives
		// MultiplierCircle_x1. Each circle holds a SizeScaler holding an inactive Total text, the
		// chain the emitter's three field sets are filled from below.
		for (int i = 0; i < 3; i++) {
			circles[i] = Art(Go("MultiplierCircle_x" + (3 - i), emitterGo));
			scalers[i] = Go("SizeScaler", circles[i].gameObject).transform;
			totals[i] = Go("Total", scalers[i].gameObject).AddComponent<TextMesh>();
			totals[i].gameObject.SetActive(false);
		}
		emitter.multiplierCircle_x3 = circles[0]; emitter.multiplierCircle_x2 = circles[1]; emitter.multiplierCircle_x1 = circles[2];
		emitter.multiplierCircle_x3_textMesh_sizeScaler = scalers[0]; emitter.multiplierCircle_x2_textMesh_sizeScaler = scalers[1]; emitter.multiplierCircle_x1_textMesh_sizeScaler = scalers[2];
		emitter.multiplierCircle_x3_textMesh = totals[0]; emitter.multiplierCircle_x2_textMesh = totals[1]; emitter.multiplierCircle_x1_textMesh = totals[2];

		// The same 3 - i naming gives ScorePoint_x3, ScorePoint_x2 and ScorePoint_x1, registered
		// under those names; each is kicked off with strength 4, then curves toward Aircraft.
		for (int i = 0; i < 3; i++) {
			GameObject p = Host.Prefab("ScorePoint_x" + (3 - i));
			p.AddComponent<Rigidbody2D>();
			p.AddComponent<Kick>().strength = 4;
			GoToTarget g = p.AddComponent<GoToTarget>();
			g.targetName = "Aircraft"; g.velocityDriftAngularSpeed = 720;
			p.AddComponent<ScorePointController>().nearPlayerDistance = 0.75f;
			Art(Go("ScorePoint_VisualRepresentation", p), 8);
			Host.RegisterPrefab(p.name, p);
		}

		arrow = Host.Prefab("RadarArrow");
		Art(arrow, 8);
		// RadarSystem takes this as its arrow prefab in Level.
		arrow.AddComponent<RotateTowards>().heading = RotateTowards.Heading.Target;
	}

	/// <summary>
	/// Makes a one-second tween of the veil's black field toward end: 1 darkens the screen, 0
	/// clears it. The field is named by string, so it must match Veil's member.
	/// </summary>
	static VariableTween Fade(string name, Veil veil, float end)
	{
		VariableTween t = Go(name).AddComponent<VariableTween>();
		t.referenceComponent = veil; t.variableName = "black"; t.endValue = end; t.duration = 1;
		return t;
	}

	/// <summary>
	/// The camera sits inside CamerasShaker, so shaking the parent moves it. Every launch reference
	/// on LevelLoader is wired before the start events run at the end.
	/// </summary>
	static void Menu()
	{
		Audio("PromptPulse", "PromptHover", "PromptPress", "Launch", "Whoosh");
		GameObject shakerGo = Go("CamerasShaker"), cam = Go("Main Camera", shakerGo);
		// Pulled back from the z = 0 plane the sprites lie on, so they fall inside the camera's
		// view.
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		AudioListener listener = cam.AddComponent<AudioListener>();
		CameraEffectsTriggerer fx = cam.AddComponent<CameraEffectsTriggerer>();
		// The three effects start disabled, so they only show once CameraEffectsTriggerer enables
		// them.
		fx.glitchComponent = cam.AddComponent<Glitch>(); fx.glitchComponent.enabled = false;
		fx.negativeComponent = cam.AddComponent<Negative>(); fx.negativeComponent.enabled = false;
		fx.grayscaleComponent = cam.AddComponent<Grayscale>(); fx.grayscaleComponent.enabled = false;
		// The veil rides on the camera and is the one value both fade tweens change.
		Veil veil = cam.AddComponent<Veil>();

		GameObject best = Go("GlobalHighScoreManager");
		GlobalHighScoreManager global = best.AddComponent<GlobalHighScoreManager>();
		global.highScore_textGO = Go("HighScoreText", best);
		global.highScore_textMesh = global.highScore_textGO.AddComponent<TextMesh>();

		GameObject loaderGo = Go("LevelLoader");
		LevelLoader l = loaderGo.AddComponent<LevelLoader>();
		l.launchKey = KeyCode.Return;
		// The idle, hovered and pressed prompts share one spot two units below centre; only the
		// idle one starts visible, at 0.8 scale and 0.3 alpha, the values Main prints before the
		// pulse.
		l.pressText_SP = Art(Go("PressText", loaderGo, 0, -2));
		l.pressText_SP.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		l.pressText_SP.color = new Color(1, 1, 1, 0.3f);
		l.pressText_SP_hovered = Art(Go("PressText_Hovered", loaderGo, 0, -2));
		l.pressText_SP_hovered.gameObject.SetActive(false);
		l.pressText_GO_pressed = Go("PressText_Pressed", loaderGo, 0, -2);
		l.pressText_GO_pressed.SetActive(false);
		l.camerasShaker = shakerGo.AddComponent<Shaker>();
		l.cameraEffectsTriggerer = fx;
		l.launchDelayFromLaunchStart = 2;
		l.whoosh_sound_delayFromLaunchStart = 1;
		// Disabled until something enables it; its one listener is LoadLevel, after a 1 s delay.
		DelayedEvent load = Go("FadeToBlack_DelayedEvent").AddComponent<DelayedEvent>();
		load.delay = 1;
		load.enabled = false;
		load.delayedEvent.AddListener(l.LoadLevel);
		l.fadeToBlack_fromMainMenu_delayedEvent = load;
		l.loading_GO = Go("Loading");
		l.loading_SP = Art(l.loading_GO);
		// Transparent and inactive until the launch; Main treats its activation as the sign that
		// the aircraft launched.
		l.loading_SP.color = new Color(1, 1, 1, 0);
		l.loading_GO.SetActive(false);
		l.levelName = "Level";
		l.audioListener_toDisable = listener;
		l.fadeToBlack_variableTween = Fade("FadeToBlack", veil, 1);
		l.fadeFromBlack_variableTween = Fade("FadeFromBlack", veil, 0);
		// Launching starts the fade to black through the event, not through a direct call.
		l.onLaunch_event.AddListener(l.fadeToBlack_variableTween.Launch);
		l.pressText_idle_sound = "PromptPulse"; l.pressText_hover_sound = "PromptHover"; l.pressText_press_sound = "PromptPress";
		l.aircraftLaunch_sound_1 = "Launch"; l.whoosh_sound = "Whoosh";
		// The menu scene's start events.
		l.SetMainMenu(true);
		l.InvokeStartPressTextTweening(0.5f);
	}

	/// <summary>
	/// Everything hangs under LevelActivator, which starts inactive, so no Awake or Start runs
	/// while its fields are being wired. Main waits for GameObject.Find to see it, and Find only
	/// returns active objects.
	/// </summary>
	static void Level()
	{
		// These group names must match those the scripts and prefabs ask for by string, such as
		// the bullet's Shot and the enemy's Ram.
		GameObject ma = Audio("Heat", "Overheated", "OverheatExplosion", "CooledDown", "Shot", "Impact_1", "Explosion_1", "Trigger_2_mod1", "RadarArrow", "Ram", "VulnerableShot");
		GameObject act = Go("LevelActivator", Go("LevelAccumulator"));
		act.SetActive(false);
		GameObject systems = Go("Systems", act);
		TemporaryObjectsCreator creator = systems.AddComponent<TemporaryObjectsCreator>();
		systems.AddComponent<TimeFreeze>();
		systems.AddComponent<Referencer>().bulletImpact_1 = puff;
		GameObject ripple = Go("RippleCamera_3", act), uiCamera = Go("UI Camera", act);
		ripple.AddComponent<Camera>();
		ripple.AddComponent<RippleEffect>();
		uiCamera.AddComponent<Camera>();
		Shaker uiShaker = uiCamera.AddComponent<Shaker>();
		GameObject projectiles = Go("ProjectilesAccumulator", act), effects = Go("EffectsAccumulator", act);
		// Only named here: nothing in this method keeps a reference to these two.
		Go("ScorePointsAccumulator", act);
		Go("DestroyedScoreEmittersAccumulator", act);

		// Starts three units below centre. The name is what GoToTarget's targetName and Main's
		// GameObject.Find look up, so it must stay Aircraft.
		GameObject aircraft = Go("Aircraft", act, 0, -3);
		aircraft.tag = "Player";
		Art(aircraft);
		Body(aircraft, 0.5f);
		aircraft.AddComponent<MovementModule>();
		PlayerCollisionSystem hits = aircraft.AddComponent<PlayerCollisionSystem>();
		hits.flashDuration = 0.2f; hits.timeFreezeDuration = 0.1f; hits.shakeIntensity = 0.5f; hits.shakeTime = 0.25f;
		hits.shockwavePrefab = puff;
		aircraft.AddComponent<PlayerHealthSystem>();
		Invincibility shield = aircraft.AddComponent<Invincibility>();
		shield.invincibilty_duration = 1.5f; shield.fadeOut_duration = 0.25f; shield.flashingEaseType = Ease.Flash;
		aircraft.AddComponent<SpriteFlash>();
		// With onStart false it waits for DestroySelf, which the fatal-hit listener below calls
		// with 1.
		DestroyAfterTime wreck = aircraft.AddComponent<DestroyAfterTime>();
		wreck.onStart = false;

		// The gunner sits under Gunners inside the aircraft, so it moves with it.
		GameObject gun = Go("Gunner", Go("Gunners", aircraft));
		gun.tag = "PlayerGunner";
		Art(gun);
		HeatSystem heat = gun.AddComponent<HeatSystem>();
		heat.heatOverlay_SP = Art(Go("HeatOverlay", gun));
		// Both the cool-down effect and the overheat explosion are the puff.
		heat.cooledDownEffect = heat.overheatExplosion = puff;
		heat.heatSound = Group(ma, "Heat"); heat.overheated_Sound = Group(ma, "Overheated");
		heat.overheatExplosion_Sound = Group(ma, "OverheatExplosion"); heat.cooledDown_Sound = Group(ma, "CooledDown");
		PlayerGunner gunner = gun.AddComponent<PlayerGunner>();
		gunner.accumulator = projectiles; gunner.effects_Accumulator = effects; gunner.systems = systems;
		gunner.heatSystem = heat; gunner.targetRigidbody = aircraft.GetComponent<Rigidbody2D>();
		gunner.keyboardFireKey = KeyCode.Space; gunner.cameraShaker = uiShaker;
		gunner.vulnerableBullets_Colors.Add(Color.red); gunner.vulnerableBullets_Sound = Group(ma, "VulnerableShot");
		// One ejector: bullets appear half a unit out at 90 degrees and fly at 90 degrees, and
		// GetVector(90) is (0, 1), straight up toward the spawners.
		gunner.ejectorSlots.Add(new PlayerGunner.EjectorSlot { projectile = bullet, spawnRadius = 0.5f, spawnAngle = 90, propulsionAngle = 90 });

		GameObject pauseGo = Go("PauseGame", act);
		PauseGame pause = pauseGo.AddComponent<PauseGame>();
		pause.pauseText_1 = Art(Go("PauseText_1", pauseGo, 0, 6));
		pause.pauseText_2 = Art(Go("PauseText_2", pauseGo, 0, -6));
		pause.quitButton = Go("QuitButton", pauseGo, 0, -8).AddComponent<QuitButton>();
		pause.quitButton.pauseGame = pause;

		// The score text sits in the chain Canvas, ScoreTextShaker, ScoreTextMover, ScoreText, so
		// shaking and moving act on separate transforms.
		GameObject canvas = Go("Canvas", act), sucker = Go("ScoreSucker", act);
		canvas.AddComponent<Canvas>();
		Shaker textShaker = Go("ScoreTextShaker", canvas).AddComponent<Shaker>();
		GameObject mover = Go("ScoreTextMover", textShaker.gameObject), textGo = Go("ScoreText", mover);
		ScorePointsAccumulator score = sucker.AddComponent<ScorePointsAccumulator>();
		score.scorePoints_text = textGo.AddComponent<Text>();
		score.scoreTextOutline = textGo.AddComponent<Outline>();
		// Three effect prefabs and three outline tweens, one per index; every effect is the same
		// puff.
		for (int i = 0; i < 3; i++) {
			score.scoreEarned_effectPrefabs.Add(puff);
			score.scoreTextOutlineColorGradientTween.Add(textGo.AddComponent<TextOutlineColorGradientTween>());
		}
		score.textOutlineColorTween_finalScore = textGo.AddComponent<TextOutlineColorGradientTween>();
		score.textOutlineColorTween_finalScore_highScore = textGo.AddComponent<TextOutlineColorGradientTween>();
		score.scoreText_textColorGradientTween = textGo.AddComponent<TextColorGradientTween>();
		score.scorePoints_textMover = mover; score.textShaker = textShaker;
		score.player = aircraft; score.scorePointsEffectsAccumulator = effects; score.temporaryObjectsCreator = creator;
		score.textAppearScaleTween_Ydestination = 1; score.textAppearColorTween_destination = Color.white;
		score.textAppearTween_duration = score.textDisappearTween_duration = 0.25f;
		score.textChangedScrambleTween_duration = 0.2f; score.textChangedScrambleTween_scrambleText = "#*";
		score.textChangedHorizontalScaleTween_Xdestination = 1.2f; score.textChangedHorizontalScaleTween_duration = 0.1f;
		score.showFinalScoreTween_duration = 0.5f; score.showFinalScoreScaleTween_initialScale = Vector2.one;
		HighScoreManager record = sucker.AddComponent<HighScoreManager>();
		record.scorePointsAccumulator = score;
		record.highScoreObject_SP = Art(Go("NewHighScore", canvas));
		record.creationTween_duration = 0.5f;
		record.newHighScoreObject_scale = Vector3.one;
		score.highScoreManager = record;
		// A fatal hit shows the final score and starts the aircraft's destruction; Main's death
		// check waits for that object to disappear.
		hits.onFatalHit.AddListener(score.ShowFinalScore);
		hits.onFatalHit.AddListener(() => wreck.DestroySelf(1));

		GameObject radarGo = Go("RadarSystem", act);
		RadarSystem radar = radarGo.AddComponent<RadarSystem>();
		// Arrows are kept under the radar object itself, at radius 4.
		radar.arrow_prefab = arrow; radar.arrows_accumulator = radarGo; radar.arrows_radius = 4;
		radar.arrowAdd_sound = Group(ma, "RadarArrow");

		// The first enemy comes 1 s in; once it is gone, the second comes 3 s later.
		EnemySpawner_TimeBased first = Spawner(act, 1), second = Spawner(act, 3);
		second.GO_offsets.Add(first);
	}

	static EnemySpawner_TimeBased Spawner(GameObject parent, float delay)
	{
		GameObject s = Go("EnemySpawner_TimeBased", parent);
		// Enemies appear at this child, 6 units above the spawner; Main prints that position.
		Go("Positioner", s, 0, 6);
		EnemySpawner_TimeBased spawner = s.AddComponent<EnemySpawner_TimeBased>();
		spawner.enemy_prefab = enemy;
		spawner.delay = delay;
		return spawner;
	}

	/// <summary>
	/// The compiler fills path with this source file's path, so PlayerPrefs.txt is read from beside
	/// it wherever the program runs from.
	/// </summary>
	static string Here([CallerFilePath] string path = "") { return Path.GetDirectoryName(path); }

	// Steps frames until the condition holds; stops the run when it does not within the given seconds.
	static void Until(System.Func<bool> done, float seconds, string what, System.Action each = null)
	{
		// Time counts in Host.frameTime steps, not real time, and done is tested before each
		// frame, so a condition that already holds steps no frame. For example, a 5 s limit at a
		// 0.02 s frame allows 250 frames.
		for (float t = 0; !done(); t += Host.frameTime) {
			if (t >= seconds) {
				System.Console.WriteLine("Stopped: {0} did not happen within {1} s", what, seconds);
				System.Environment.Exit(1);
			}
			Host.Frame();
			// each runs after every frame, so it sees the state that frame produced.
			if (each != null) each();
		}
	}

	/// <summary>
	/// The first object of the type, or null when there is none.
	/// </summary>
	static T Find<T>() { return Host.FindAll<T>().FirstOrDefault(); }

	static void Main()
	{
		// The project's layer table: overheated shots go on NoCollision, which meets no layer.
		LayerMask.names["NoCollision"] = 8;
		for (int i = 0; i < 32; i++) Physics2D.IgnoreLayerCollision(8, i);
		// Prefs are loaded before Menu is built, so the best score shown at the menu is the stored
		// one.
		Host.LoadPrefs(Path.Combine(Here(), "PlayerPrefs.txt"));
		Prefabs();
		Host.RegisterScene("Level", Level);
		Host.Build(Menu);
		// One frame lets the new objects start up before Find and the prompt readings.
		Host.Frame();
		GlobalHighScoreManager global = Find<GlobalHighScoreManager>();
		LevelLoader loader = Find<LevelLoader>();
		Veil veil = Find<Veil>();
		System.Console.WriteLine("Main menu: best score {0} (read from PlayerPrefs)", global.highScore);

		SpriteRenderer prompt = loader.pressText_SP;
		string before = string.Format("scale {0:0.00}, alpha {1:0.00}", prompt.transform.localScale.x, prompt.color.a);
		Host.Run(1);
		System.Console.WriteLine("Prompt pulses: {0} -> scale {1:0.00}, alpha {2:0.00}", before, prompt.transform.localScale.x, prompt.color.a);
		// Press and release each get their own frame, so the loader sees key down and key up in
		// separate frames.
		Host.Press(KeyCode.Return);
		Host.Frame();
		System.Console.WriteLine("Launch key down: hovered prompt shown = {0}", loader.pressText_SP_hovered.gameObject.activeSelf);
		Host.Release(KeyCode.Return);
		Host.Frame();
		System.Console.WriteLine("Launch key up: pressed prompt shown = {0}, glitch on = {1}", loader.pressText_GO_pressed.activeSelf, loader.cameraEffectsTriggerer.glitchComponent.enabled);

		Until(() => loader.loading_GO.activeSelf, 5, "the launch");
		System.Console.WriteLine("Aircraft launched: loading sprite shown, fading to black");
		// Find sees LevelActivator only once it is active, so this waits for the level to be
		// activated, not just built.
		Until(() => GameObject.Find("LevelActivator") != null, 10, "the level load");
		System.Console.WriteLine("Level loaded: LevelActivator active, aircraft found = {0}, volume {1:0.00}, screen black {2:0.00}",
			GameObject.Find("Aircraft") != null, AudioListener.volume, veil.black);
		Host.Run(1.5f);
		System.Console.WriteLine("Faded in: volume {0:0.00}, screen black {1:0.00}, loading sprite shown = {2}", AudioListener.volume, veil.black, loader.loading_GO.activeSelf);

		// Both Find calls look up afresh, so a destroyed or not yet spawned enemy fails the check.
		Until(() => Find<EnemyHealthSystem>() != null && Find<EnemyHealthSystem>().health > 0, 10, "the enemy spawn");
		EnemyHealthSystem target = Find<EnemyHealthSystem>();
		System.Console.WriteLine("Enemy spawned at ({0:0.0}, {1:0.0}), health {2}, radar arrows {3}", target.transform.position.x, target.transform.position.y,
			target.health, Host.FindAll<RotateTowards>().Length);

		GameObject aircraft = GameObject.Find("Aircraft");
		HeatSystem heat = Find<HeatSystem>();
		// Space stays down for the whole fight.
		Host.Press(KeyCode.Space);
		float shownHealth = target.health;
		int shots = 0;
		Until(() => target == null, 10, "the enemy's destruction", () => {
			// Steers the aircraft under the enemy: the x gap clamped to [-1, 1] becomes the
			// Horizontal axis, so a gap of 2.5 gives full right and a gap of -0.3 gives -0.3.
			if (aircraft != null && target != null)
				Host.SetAxis("Horizontal", System.Math.Clamp(target.transform.position.x - aircraft.transform.position.x, -1f, 1f));
			// Each new bullet is drawn one sorting order above the last, so the newest one's order counts the shots.
			foreach (BulletController b in Host.FindAll<BulletController>()) shots = System.Math.Max(shots, b.GetComponent<SpriteRenderer>().sortingOrder);
			// Prints only when health changes, so each hit gives one line.
			if (target != null && target.health != shownHealth) {
				shownHealth = target.health;
				System.Console.WriteLine("  shots fired {0}, heat {1:0.0}, enemy health {2}", shots, heat.GetHeat(), shownHealth);
			}
		});
		Host.Release(KeyCode.Space);
		Host.SetAxis("Horizontal", 0);
		// Read right after the kill, before the points reach the aircraft.
		ScorePointController[] flying = Host.FindAll<ScorePointController>();
		System.Console.WriteLine("Enemy destroyed after {0} shots: {1} explosions, {2} score points flying (multiplier x{3}), total shown {4}", shots,
			Host.FindAll<Transform>().Count(t => t.name == "EnemyExplosion_1[Prefab](Clone)"), flying.Length, flying.Select(p => p.GetMultiplier()).FirstOrDefault(),
			Host.FindAll<TextMesh>().Where(t => t.name == "Total" && t.gameObject.activeInHierarchy).Select(t => t.text).FirstOrDefault());

		ScorePointsAccumulator score = Find<ScorePointsAccumulator>();
		// Waits for every point to arrive, then half a second more for the score text to settle.
		Until(() => Host.FindAll<ScorePointController>().Length == 0, 10, "the points' arrival");
		Host.Run(0.5f);
		System.Console.WriteLine("Points reached the aircraft: score {0}, best {1}, new best = {2}", score.scorePoints_text.text,
			score.highScoreManager.highScore, score.highScoreManager.currentScoreIsHighScore);

		PlayerHealthSystem health = aircraft.GetComponent<PlayerHealthSystem>();
		System.Console.WriteLine("A second enemy rams the aircraft (player health {0})", health.health);
		float shown = health.health;
		// shown is updated inside the same expression that prints it, so each change is printed
		// once.
		Until(() => aircraft == null, 30, "the aircraft's death", () => {
			if (health != null && health.health != shown) System.Console.WriteLine("  rammed: player health {0}", shown = health.health);
		});
		System.Console.WriteLine("Aircraft destroyed: final score {0}, best saved {1}", score.scorePoints_text.text, global.highScore);

		// The old aircraft is gone, so finding an Aircraft again means the level was built anew.
		Until(() => GameObject.Find("Aircraft") != null, 15, "the restart");
		Host.Frame();
		System.Console.WriteLine("Restart: level loaded again, new aircraft health {0}, best {1}",
			GameObject.Find("Aircraft").GetComponent<PlayerHealthSystem>().health, global.highScore);
		// Only the count is printed here, not the errors themselves.
		if (Host.errors.Count > 0) System.Console.WriteLine("{0} errors inside the game's messages", Host.errors.Count);
	}
}
