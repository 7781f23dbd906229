/*
 * Runs the camera shake and camera effect components through the world test host. Objects are
 * built inside Host.Build, and a Host.Frame lets them start. Calls to ShakeOrder, UseEffect or
 * UseEffectDelayed then follow, with timed Host.Run steps and asserts on transform positions and
 * on component enabled flags. Triggerer is the shared setup: it puts one triggerer and three
 * disabled effect components on a single camera object.
 */
using UnityEngine;
using Xunit;
using Colorful;

public class J20_CameraEffectsTests : WorldTest
{
	[Fact]
	public void J20_ShakerJigglesWithinItsIntensityAndComesHome()
	{
		Shaker shaker = null;
		Host.Build(() => {
			shaker = new GameObject("CamerasShaker").AddComponent<Shaker>();
			shaker.transform.localPosition = new Vector3(1, 2, -10);
			shaker.intensity = 0.5f;
			shaker.shakeTime = 0.5f;
		});
		Host.Frame();
		shaker.ShakeOrder();
		bool moved = false;
		for (int i = 0; i < 20; i++) {
			Host.Frame();
			Vector3 offset = shaker.transform.localPosition - new Vector3(1, 2, -10);
			// Every frame's offset from the rest point must stay within the 0.5 intensity, with
			// 1e-4 slack for float error; moved records that at least one frame left the rest
			// point.
			Assert.True(offset.magnitude <= 0.5f + 1e-4f);
			moved |= offset.magnitude > 0;
		}
		Assert.True(moved);
		Host.Run(0.5f);
		Assert.Equal(new Vector3(1, 2, -10), shaker.transform.localPosition);
	}

	static CameraEffectsTriggerer Triggerer()
	{
		CameraEffectsTriggerer t = null;
		Host.Build(() => {
			GameObject cam = new GameObject("Main Camera");
			t = cam.AddComponent<CameraEffectsTriggerer>();
			(t.glitchComponent = cam.AddComponent<Glitch>()).enabled = false;
			(t.negativeComponent = cam.AddComponent<Negative>()).enabled = false;
			(t.grayscaleComponent = cam.AddComponent<Grayscale>()).enabled = false;
		});
		// The frame lets the triggerer start with all three effects off, so later enabled checks
		// see only what UseEffect switched on.
		Host.Frame();
		return t;
	}

	static bool AnyOn(CameraEffectsTriggerer t) { return t.glitchComponent.enabled || t.negativeComponent.enabled || t.grayscaleComponent.enabled; }

	[Fact]
	public void J20_CameraEffectTurnsOnForItsTime()
	{
		CameraEffectsTriggerer t = Triggerer();
		t.UseEffect("Glitch", 0.5f);
		Assert.True(t.glitchComponent.enabled);
		// At 0.45 s the 0.5 s effect must still be on; after 0.55 s in total it and the other two
		// must all be off.
		Host.Run(0.45f);
		Assert.True(t.glitchComponent.enabled);
		Host.Run(0.1f);
		Assert.False(AnyOn(t));
	}

	// A delayed effect waits for its delay; a repeated call restarts the timer; unknown names switch nothing on.
	[Fact]
	public void CameraEffectsDelayRestartAndUnknownNames()
	{
		CameraEffectsTriggerer t = Triggerer();
		// The timings show the argument order: the second argument is the 0.3 s duration and the
		// third is the 0.2 s delay, so the effect is off at 0.15 s, on at 0.25 s and off again by
		// 0.55 s; the mixed-case names are expected to match.
		t.UseEffectDelayed("NEGATIVE", 0.3f, 0.2f);
		Host.Run(0.15f);
		Assert.False(t.negativeComponent.enabled);
		Host.Run(0.1f);
		Assert.True(t.negativeComponent.enabled);
		Host.Run(0.3f);
		Assert.False(t.negativeComponent.enabled);
		t.UseEffect("grayscale", 0.3f);
		Host.Run(0.2f);
		// The second call at 0.2 s restarts the 0.3 s timer, so the effect is still on at 0.4 s
		// and ends near 0.5 s; without the restart it would have ended at 0.3 s.
		t.UseEffect("grayscale", 0.3f);
		Host.Run(0.2f);
		Assert.True(t.grayscaleComponent.enabled);
		Host.Run(0.15f);
		Assert.False(t.grayscaleComponent.enabled);
		t.UseEffect("bloom", 1);
		t.UseEffectDelayed("bloom", 1, 0);
		Host.Frame();
		Assert.False(AnyOn(t));
		Assert.Empty(Host.errors);
	}

	// ShakeOrderer passes its intensity and time; a weaker order cannot downgrade a shake; inspector values return; 0 s orders nothing.
	[Fact]
	public void ShakeOrdererCustomShakeLastsOneShake()
	{
		Shaker shaker = null;
		ShakeOrderer strong = null, weak = null;
		Host.Build(() => {
			shaker = new GameObject("CamerasShaker").AddComponent<Shaker>();
			strong = new GameObject("A").AddComponent<ShakeOrderer>();
			weak = new GameObject("B").AddComponent<ShakeOrderer>();
			strong.shaker = weak.shaker = shaker;
			strong.shakeIntensity = 0.4f;
			strong.shakeDuration = 0.5f;
			weak.shakeIntensity = 0.2f;
			weak.shakeDuration = 2;
		});
		Host.Frame();
		strong.ShakeOrder();
		weak.ShakeOrder();
		Assert.Equal(0.4f, shaker.intensity);
		Host.Run(0.6f);
		Assert.Equal(Vector3.zero, shaker.transform.localPosition);
		// After 0.6 s the 0.5 s shake is over: the shaker is at the origin and its intensity is
		// 0.1 rather than either order's value, and the weak 2 s order did not prolong it.
		Assert.Equal(0.1f, shaker.intensity);
		weak.shakeDuration = 0;
		weak.ShakeOrder();
		Assert.False(shaker.currentlyUsingCustomIntensity);
	}

	// At time scale 0 only an ignoreTimeScale shaker moves; shakeAxis (1,0) keeps y; an endless shake stops on StopShaking.
	[Fact]
	public void ShakerRealTimeAxisAndEndlessShake()
	{
		Shaker real = null, scaled = null;
		Host.Build(() => {
			real = new GameObject("R").AddComponent<Shaker>();
			scaled = new GameObject("S").AddComponent<Shaker>();
			real.ignoreTimeScale = real.shakeInfinitely = true;
			real.shakeAxis = new Vector2(1, 0);
			real.shakeTime = scaled.shakeTime = 0.1f;
		});
		Time.timeScale = 0;
		real.ShakeOrder();
		scaled.ShakeOrder();
		Host.Run(0.5f);
		Assert.NotEqual(0f, real.transform.localPosition.x);
		Assert.Equal(0f, real.transform.localPosition.y);
		Assert.Equal(Vector3.zero, scaled.transform.localPosition);
		real.StopShaking();
		Host.Frame();
		Assert.Equal(Vector3.zero, real.transform.localPosition);
	}
}
