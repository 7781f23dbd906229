/*
 * Checks the score flow: a destroyed enemy's emitter shows its points times the current
 * multiplier. It releases points that fly to the aircraft and count into the score text. Further
 * tests cover the multiplier stepping down, the final score staying up, points waiting for a late
 * accumulator, and the best score kept in prefs across resets with a badge when beaten. Scene
 * builds the accumulator, its text tweens, the high score managers and the ScorePoint_x1 to x3
 * prefabs; Emitter and Enemy add emitters with a 3 s multiplier countdown.
 */
using System.IO;
using System.Linq;
using Specs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J12_ScoreTests : WorldTest
{
	/// <summary>
	/// Creates a named object, optionally under a parent, and returns the new component.
	/// </summary>
	static T Add<T>(string name, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	// Systems, aircraft, the score pickups, the stored best, and the score text with its tweens.
	static ScorePointsAccumulator Scene()
	{
		Add<GlobalHighScoreManager>("GlobalHighScoreManager").highScore_textMesh = Add<TextMesh>("Best");
		GameObject systems = new GameObject("Systems");
		systems.AddComponent<TimeFreeze>();
		new GameObject("CamerasShaker").AddComponent<Shaker>();
		GameObject aircraft = new GameObject("Aircraft");
		new GameObject("ScorePointsAccumulator");
		new GameObject("DestroyedScoreEmittersAccumulator");
		// Point prefabs are registered as ScorePoint_x1, _x2 and _x3, each kicked out and then
		// steered toward the object named Aircraft.
		for (int m = 1; m <= 3; m++) {
			GameObject point = Host.Prefab("Point");
			point.AddComponent<Rigidbody2D>();
			point.AddComponent<Kick>().strength = 5;
			point.AddComponent<GoToTarget>().targetName = "Aircraft";
			point.GetComponent<GoToTarget>().velocityDriftAngularSpeed = 720;
			point.AddComponent<ScorePointController>().nearPlayerDistance = 0.5f;
			Add<SpriteRenderer>("ScorePoint_VisualRepresentation", point.transform);
			Host.RegisterPrefab("ScorePoint_x" + m, point);
		}

		ScorePointsAccumulator acc = Add<ScorePointsAccumulator>("ScoreSucker");
		acc.player = aircraft;
		acc.scorePointsEffectsAccumulator = new GameObject("Effects");
		acc.temporaryObjectsCreator = systems.AddComponent<TemporaryObjectsCreator>();
		acc.scorePoints_text = Add<Text>("ScoreText");
		acc.scoreText_textColorGradientTween = acc.scorePoints_text.gameObject.AddComponent<TextColorGradientTween>();
		// An all-red gradient; the high score test expects red text once the best is beaten.
		acc.scoreText_textColorGradientTween.gradient.SetKeys(new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(Color.red, 1) }, new[] { new GradientAlphaKey(1, 0) });
		acc.scorePoints_textMover = new GameObject("Mover");
		acc.textShaker = Add<Shaker>("TextShaker");
		acc.textAppearScaleTween_Ydestination = 1;
		acc.textAppearTween_duration = 0.2f;
		acc.textAppearColorTween_destination = Color.white;
		acc.textDisappearTween_duration = 0.2f;
		acc.textChangedScrambleTween_duration = 0.1f;
		for (int m = 0; m < 3; m++) {
			acc.scoreEarned_effectPrefabs.Add(Host.Prefab("Effect"));
			acc.scoreTextOutlineColorGradientTween.Add(Add<Outline>("Outline" + m).gameObject.AddComponent<TextOutlineColorGradientTween>());
		}
		// Both final-score outline tweens reuse the first outline's tween.
		acc.textOutlineColorTween_finalScore = acc.textOutlineColorTween_finalScore_highScore = acc.scoreTextOutlineColorGradientTween[0];
		acc.highScoreManager = Add<HighScoreManager>("HighScoreManager");
		acc.highScoreManager.highScoreObject_SP = Add<SpriteRenderer>("Badge");
		acc.highScoreManager.creationTween_duration = 0.2f;
		return acc;
	}

	static ScorePointsEmitter Emitter(Transform parent, int points)
	{
		ScorePointsEmitter e = Add<ScorePointsEmitter>("Emitter", parent);
		e.transform.position = new Vector3(0, 3, 0);
		e.scorePoints = points;
		e.multiplierCountdown_duration = 3;
		// Each multiplier gets a third of the 3 s countdown: x3 at first, x2 after about 1 s, x1
		// after about 2 s.
		e.multiplier_x3_portion = e.multiplier_x2_portion = e.multiplier_x1_portion = 1f / 3;
		e.multiplierCircle_x3 = Add<SpriteRenderer>("x3", e.transform);
		e.multiplierCircle_x2 = Add<SpriteRenderer>("x2", e.transform);
		e.multiplierCircle_x1 = Add<SpriteRenderer>("x1", e.transform);
		e.multiplierCircle_x3_textMesh = Add<TextMesh>("t3", e.transform);
		e.multiplierCircle_x2_textMesh = Add<TextMesh>("t2", e.transform);
		e.multiplierCircle_x1_textMesh = Add<TextMesh>("t1", e.transform);
		e.multiplierCircle_x3_textMesh_sizeScaler = e.multiplierCircle_x3_textMesh.transform;
		e.multiplierCircle_x2_textMesh_sizeScaler = e.multiplierCircle_x2_textMesh.transform;
		e.multiplierCircle_x1_textMesh_sizeScaler = e.multiplierCircle_x1_textMesh.transform;
		// Text meshes start inactive; an emission is expected to show the one for the current
		// multiplier.
		foreach (TextMesh t in e.GetComponentsInChildren<TextMesh>()) t.gameObject.SetActive(false);
		return e;
	}

	static EnemyDestroyer Enemy(int points)
	{
		EnemyDestroyer d = Add<EnemyDestroyer>("Enemy");
		d.scorePointsEmitter = Emitter(d.transform, points);
		return d;
	}

	static bool Active(ScorePointsEmitter e, string name) { return e.transform.FindChild(name).gameObject.activeSelf; }

	[Fact]
	public void J12_DestroyedEnemyEmitsPointsThatReachTheAircraftAndCountUp()
	{
		ScorePointsAccumulator acc = null;
		EnemyDestroyer enemy = null;
		Host.Build(() => { acc = Scene(); enemy = Enemy(4); });
		Host.Frame();
		ScorePointsEmitter emitter = enemy.scorePointsEmitter;
		// The score text is hidden at y scale 0 until the first point and fully shown 1 s after
		// emission.
		Assert.Equal(0, acc.scorePoints_text.rectTransform.localScale.y);
		enemy.DestroySelf(false, false, false, false, false, false);
		Host.Frame();
		Assert.False(enemy);
		Assert.True(emitter);
		Assert.True(Active(emitter, "t3"));
		// 4 points at multiplier 3 show "12", and four point objects go under
		// ScorePointsAccumulator; once all reach the aircraft, the text reads "12" with four
		// earned effects.
		Assert.Equal("12", emitter.multiplierCircle_x3_textMesh.text);
		Assert.Equal(4, GameObject.Find("ScorePointsAccumulator").transform.childCount);

		Host.Run(1);
		Assert.Equal(1, acc.scorePoints_text.rectTransform.localScale.y, 3);
		Assert.Empty(Host.FindAll<ScorePointController>());
		Assert.Equal("12", acc.scorePoints_text.text);
		Assert.Equal(4, acc.scorePointsEffectsAccumulator.transform.childCount);
		Assert.NotEqual(Color.black, acc.scoreTextOutlineColorGradientTween[2].GetComponent<Outline>().effectColor);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MultiplierStepsDownAndPointsCarryIt()
	{
		ScorePointsAccumulator acc = null;
		ScorePointsEmitter held = null, late = null, jumped = null;
		EnemyDestroyer chain = null;
		Host.Build(() => {
			acc = Scene();
			held = Emitter(null, 1);
			late = Emitter(null, 2);
			jumped = Emitter(null, 1);
			chain = Enemy(3);
			chain.useMiniExplosionsForStandardDestroy = true;
			chain.miniExplosionsNumber = 0;
			chain.explosionDelayAfterMini = 1;
			chain.scorePointsEmitter.emitsTimeSpan = 0.5f;
		});
		Host.Frame();
		// Held emits at about 1.1 s with multiplier 2 (1 × 2) and late at about 2.1 s with 1 (2 ×
		// 1). The chain enemy's emitter emits at 3 (3 × 3), so the total is 2 + 2 + 9 = 13.
		Assert.Equal(3, late.GetMultiplier());
		// Jumped goes straight to x1, hiding its x3 and x2 circles, and never emits.
		jumped.SwitchToMultiplier(1);
		chain.DestroySelfWithMiniExplosions(false, false, false, false, false, false);
		Host.Run(1.1f);
		Assert.Equal(2, late.GetMultiplier());
		Assert.Equal(1, jumped.GetMultiplier());
		Assert.True(jumped.multiplierCircle_x3.color.a == 0 && jumped.multiplierCircle_x2.color.a == 0);
		held.EmitScore();
		Host.Run(1);
		Assert.Equal(1, late.GetMultiplier());
		Assert.Equal(2, held.GetMultiplier());
		Assert.Equal(3, chain.scorePointsEmitter.GetMultiplier());
		late.EmitScore();
		Host.Run(2);
		Assert.Equal("13", acc.scorePoints_text.text);
		Assert.True(Active(late, "t1"));
		Assert.Equal("2", late.multiplierCircle_x1_textMesh.text);
		Assert.True(Active(chain.scorePointsEmitter, "t3"));
		Assert.Equal("9", chain.scorePointsEmitter.multiplierCircle_x3_textMesh.text);
		Assert.Empty(Host.errors);
	}

	// The game ends while the text is still appearing after the last point: the final score stays up.
	[Fact]
	public void FinalScoreRightAfterAPointIsNotHiddenByTheHoldTimer()
	{
		ScorePointsAccumulator acc = null;
		Host.Build(() => acc = Scene());
		Host.Frame();
		acc.IncrementScore(null);
		// The game ends 0.1 s into the 0.2 s appear tween; the text must still end at full scale
		// and white.
		Host.Run(0.1f);
		acc.ShowFinalScore();
		Host.Run(2);
		Assert.Equal(Vector3.one, acc.scorePoints_text.rectTransform.localScale);
		Assert.Equal(Color.white, acc.scorePoints_text.color);
		Assert.Empty(Host.errors);
	}

	// A point reaches the aircraft before any ScoreSucker exists: it waits, and counts once one appears.
	[Fact]
	public void APointWithoutAScoreSuckerWaitsForOne()
	{
		Host.Build(() => {
			new GameObject("Aircraft");
			ScorePointController point = Add<ScorePointController>("Point");
			point.nearPlayerDistance = 1;
			Add<SpriteRenderer>("ScorePoint_VisualRepresentation", point.transform);
		});
		// The point reaches the aircraft with no accumulator present and must log no errors; once
		// Scene adds one, the waiting point is counted as "3".
		Host.Run(0.1f);
		Assert.Empty(Host.errors);
		ScorePointsAccumulator acc = null;
		Host.Build(() => acc = Scene());
		Host.Frame();
		Assert.Equal("3", acc.scorePoints_text.text);
	}

	[Fact]
	public void BestScoreIsStoredAndReadBackAndBeatingItShowsTheBadge()
	{
		// The best score is kept in a temporary prefs file, reloaded after each Host.Reset.
		string file = Path.GetTempFileName();
		Host.LoadPrefs(file);
		ScorePointsAccumulator acc = null;
		Host.Build(() => acc = Scene());
		Host.Frame();
		// From an empty store every point is a new best, so five points already count as the high
		// score.
		for (int i = 0; i < 5; i++) acc.IncrementScore(null);
		Assert.True(acc.highScoreManager.currentScoreIsHighScore);
		Assert.Equal(Color.white, acc.scorePoints_text.color);
		Host.Run(1.5f);
		acc.ShowFinalScore();
		Host.Run(1.1f);
		Assert.Equal(Vector3.one, acc.scorePoints_text.rectTransform.localScale);

		Host.Reset();
		Host.LoadPrefs(file);
		Host.Build(() => acc = Scene());
		Host.Frame();
		Assert.Equal("5", GameObject.Find("Best").GetComponent<TextMesh>().text);
		Assert.Equal(5, acc.highScoreManager.highScore);
		int badges = 0;
		acc.highScoreManager.onShowHighScoreObject_event.AddListener(() => badges++);
		// Five points only tie the stored 5; the sixth beats it, shows the badge once and turns
		// the text red.
		for (int i = 0; i < 5; i++) acc.IncrementScore(null);
		Assert.False(acc.highScoreManager.currentScoreIsHighScore);
		acc.IncrementScore(null);
		Assert.Equal(1, badges);
		Host.Run(0.1f);
		Assert.Equal(Color.red, acc.scorePoints_text.color);
		// Registering saves 6, which the third session reads back.
		acc.RegisterHighScore();

		Host.Reset();
		Host.LoadPrefs(file);
		Host.Build(() => acc = Scene());
		Host.Frame();
		Assert.Equal(6, acc.highScoreManager.highScore);
		File.Delete(file);
		Assert.Empty(Host.errors);
	}
}
