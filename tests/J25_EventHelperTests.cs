/*
 * Builds small worlds out of timing, touch and event helper components, runs them for set spans of
 * time, and checks what has fired and what has changed at each checkpoint. Every test sets up its
 * objects inside Host.Build, advances time with Host.Run or Host.Frame, and then asserts on
 * counters or lists that the listeners capture. MasterAudioGroup and Stone are shared builders:
 * one gives an AudioSource to check for sound, the other gives a moving body to set off touch
 * events.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

public class J25_EventHelperTests : WorldTest
{
	/// <summary>
	/// Each call makes a new GameObject that holds only the requested component, so each helper
	/// under test sits on its own object unless a test adds it to an existing one.
	/// </summary>
	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	[Fact]
	public void J25_EventsFireAtTheirTimesAndObjectsChangeWhenTold()
	{
		// Maps the layer name to index 9 so that SetLayer("J25") has a known layer to resolve to.
		LayerMask.names["J25"] = 9;
		List<float> delayed = new List<float>();
		List<string> calls = new List<string>();
		int frequent = 0;
		GameObject go = null, shown = null, hidden = null, mortal = null, once = null;
		OpenArea on = null, off = null;
		Host.Build(() => {
			DelayedEvent d = Add<DelayedEvent>("Helpers");
			go = d.gameObject;
			// A first fire at 1 s and then a wave every 0.5 s for three waves gives fires at 1,
			// 1.5 and 2 s, which is why the gap from the first to the last is checked at about 1
			// s.
			d.delay = 1; d.waitTime = 0.5f; d.waves = 3;
			d.delayedEvent.AddListener(() => delayed.Add(Time.time));
			d.delayedEvent.AddListener(() => go.AddComponent<GameObjectExtensions>().SetLayer("J25"));
			FrequentEvent f = go.AddComponent<FrequentEvent>();
			f.invokeCount = 8; f.tamer = 0.5f; f.timeSpan = 4;
			f.invokesOverTimeSpan = AnimationCurve.Linear(0, 0, 1, 1);
			f.requestedEvent.AddListener(() => frequent++);
			shown = new GameObject("Shown");
			shown.SetActive(false);
			ActivateGODelayed a = go.AddComponent<ActivateGODelayed>();
			a.GO_toActivate = shown; a.activationDelay = 1;
			hidden = new GameObject("Hidden");
			DeactivateGODelayed h = go.AddComponent<DeactivateGODelayed>();
			h.GO_toDeactivate = hidden; h.deactivationDelay = 1;
			on = Add<OpenArea>("On");
			on.enabled = false;
			ActivateComponentDelayed ac = on.gameObject.AddComponent<ActivateComponentDelayed>();
			ac.componentType = "OpenArea"; ac.activationDelay = 1;
			off = Add<OpenArea>("Off");
			DeactivateComponentDelayed dc = off.gameObject.AddComponent<DeactivateComponentDelayed>();
			dc.componentType = "OpenArea"; dc.deactivationDelay = 1;
			DestroyAfterTime m = Add<DestroyAfterTime>("Mortal");
			m.lifetime = 1; mortal = m.gameObject;
			once = Add<DestroyOnLoad>("Once").gameObject;
			EventCaller caller = Add<EventCaller>("HiddenOnLoad");
			caller.awake.AddListener(() => calls.Add("awake"));
			caller.onEnable.AddListener(() => calls.Add("onEnable"));
			caller.start.AddListener(() => calls.Add("start"));
			caller.onDisable.AddListener(() => calls.Add("onDisable"));
			caller.gameObject.AddComponent<DeactivateOnLoad>();
		});
		// The DestroyOnLoad object is expected to be gone as soon as the build ends, before any
		// time is run.
		Assert.True(once == null);
		Host.Run(0.9f);
		Assert.Empty(delayed);
		Assert.Equal(1, frequent);
		// DeactivateOnLoad still lets awake, onEnable and start run, and then onDisable follows
		// because the object is switched off.
		Assert.Equal(new[] { "awake", "onEnable", "start", "onDisable" }, calls);
		// At 0.9 s every one-second delay is still pending, so no object has been shown, hidden,
		// enabled, disabled, destroyed or moved to a new layer.
		Assert.True(!shown.activeSelf && hidden.activeSelf && !on.enabled && off.enabled && mortal != null && go.layer == 0);
		Host.Run(1.2f);
		Assert.Equal(3, delayed.Count);
		Assert.InRange(delayed[0], 1f, 1.05f);
		Assert.InRange(delayed[2] - delayed[0], 1f, 1.05f);
		Assert.True(shown.activeSelf && !hidden.activeSelf && on.enabled && !off.enabled && mortal == null && go.layer == 9);
		Host.Run(2);
		Assert.Equal(3, delayed.Count);
		// With invokeCount 8, tamer 0.5, timeSpan 4 and a linear curve, the test expects one call
		// by 0.9 s and four by 4.1 s.
		Assert.Equal(4, frequent);
	}

	[Fact]
	public void DelayedEventOnRealTimeIgnoresPauseAndEndlessWavesKeepComing()
	{
		int real = 0, endless = 0, waiting = 0;
		DelayedEvent late = null;
		Host.Build(() => {
			DelayedEvent d = late = Add<DelayedEvent>("Real");
			// Starts disabled, so its delay is counted only from the moment it is enabled, which
			// is 1.1 s in.
			d.ignoreTimeScale = true; d.delay = 1; d.enabled = false;
			d.delayedEvent.AddListener(() => real++);
			d = Add<DelayedEvent>("Endless");
			d.delay = 0.5f; d.waitTime = 0.5f; d.waves = -1;
			d.delayedEvent.AddListener(() => endless++);
			d = Add<DelayedEvent>("Waiting");
			d.ignoreTimeScale = true; d.onStart = false; d.delay = 1;
			d.delayedEvent.AddListener(() => waiting++);
		});
		// With the time scale at zero, only the components set to ignoreTimeScale can advance.
		Time.timeScale = 0;
		Host.Run(1.1f);
		late.enabled = true;
		Host.Run(0.9f);
		Assert.Equal(0, real);
		Host.Run(0.2f);
		// 0.9 s plus 0.2 s after enabling passes the 1 s delay on real time, even though scaled
		// time is frozen.
		Assert.Equal(1, real);
		Assert.Equal(0, endless);
		// Restart begins the 1 s delay again, so 0.9 s later it still has not fired.
		late.Restart();
		Host.Run(0.9f);
		Assert.Equal(1, real);
		Time.timeScale = 1;
		Host.Run(3.1f);
		Assert.Equal(2, real);
		// The remaining 0.1 s of real time brings the second real fire. The endless one fires at
		// 0.5, 1.0 … 3.0 s of scaled time, which is six fires within 3.1 s. Waiting never fires
		// because onStart is false and nothing starts it.
		Assert.Equal(6, endless);
		Assert.Equal(0, waiting);
	}

	[Fact]
	public void RepeatedEventPlaysEntriesInOrderWithSoundAndShake()
	{
		List<int> fired = new List<int>();
		AudioSource hit = null;
		Shaker shaker = null;
		RepeatedEvent r = null;
		Host.Build(() => {
			hit = MasterAudioGroup("Hit");
			shaker = Add<Shaker>("CamerasShaker");
			r = Add<RepeatedEvent>("Repeated");
			r.onStart = true;
			for (int i = 0; i < 2; i++) {
				int n = i;
				// Entry 0 has no sound name and a zero shake duration, so it should neither play a
				// sound nor shake. Entry 1 plays "Hit". Delays count from the start of the
				// sequence: entry 1 fires 1.5 s after the trigger, not 0.5 + 1.5 s.
				RepeatedEvent.DelayedEventWithSound e = new RepeatedEvent.DelayedEventWithSound { delay = 0.5f + i, firedEvent = new UnityEvent(), sound_name = i == 0 ? "" : "Hit", sound_volume = 0.5f, shake_intensity = 0.3f, shake_duration = i };
				e.firedEvent.AddListener(() => fired.Add(n));
				r.delayedEventsWithSound.Add(e);
			}
		});
		Host.Run(0.6f);
		Assert.Equal(new[] { 0 }, fired);
		Assert.False(hit.isPlaying || shaker.currentlyUsingCustomIntensity);
		// Triggered again midway: the sequence starts over.
		r.Trigger();
		Host.Run(1);
		Assert.Equal(new[] { 0, 0 }, fired);
		Host.Run(0.6f);
		// 1.6 s after the trigger passes entry 1's 1.5 s delay, so it fires once.
		Assert.Equal(new[] { 0, 0, 1 }, fired);
		Assert.True(hit.isPlaying && hit.volume == 0.5f && shaker.intensity == 0.3f);
	}

	/// <summary>
	/// Sets up a MasterAudio object with one child group named after the sound, and returns the
	/// variation's AudioSource so a test can check whether that sound played and at what volume.
	/// </summary>
	static AudioSource MasterAudioGroup(string name)
	{
		GameObject group = new GameObject(name);
		group.transform.parent = Add<MasterAudio>("MasterAudio").transform;
		return group.AddComponent<SoundGroupVariation>().VarAudio;
	}

	[Fact]
	public void EventCallerRunsCustomEventsInRangeAndLayersChangeOnlyByKnownName()
	{
		LayerMask.names["J25"] = 9;
		int custom = 0, destroyed = 0;
		EventCaller caller = null;
		Host.Build(() => {
			caller = Add<EventCaller>("Caller");
			caller.customEvents.Add(new UnityEvent());
			caller.customEvents[0].AddListener(() => custom++);
			caller.onDestroy.AddListener(() => destroyed++);
		});
		caller.CallEvent(0);
		caller.CallEvent(1);
		// Index 1 is past the single custom event, so that call is expected to do nothing.
		Assert.Equal(1, custom);
		GameObjectExtensions ext = caller.gameObject.AddComponent<GameObjectExtensions>();
		ext.SetLayer("J25");
		ext.SetLayer("NoSuchLayer");
		// The unknown name leaves the layer set by the known one.
		Assert.Equal(9, caller.gameObject.layer);
		Object.Destroy(caller.gameObject);
		// The destroy takes effect once a frame has run, and only then is onDestroy expected.
		Host.Frame();
		Assert.Equal(1, destroyed);
	}

	[Fact]
	public void OnTouchEventFiresOnceForMaskedLayersAtTheTouchPoint()
	{
		int fired = 0;
		AudioSource splash = null;
		Shaker shaker = null;
		Transform systems = null;
		Host.Build(() => {
			splash = MasterAudioGroup("Splash");
			shaker = Add<Shaker>("CamerasShaker");
			systems = Add<TemporaryObjectsCreator>("Systems").transform;
			CircleCollider2D pond = Add<CircleCollider2D>("Pond");
			pond.transform.position = new Vector3(5, 0, 0);
			pond.isTrigger = true; pond.radius = 1;
			OnTouchEvent touch = pond.gameObject.AddComponent<OnTouchEvent>();
			// Only layer 9 counts, so the stone on layer 10 passes through without firing.
			touch.layerMask = 1 << 9;
			touch.firedPrefab = Host.Prefab("Ripple");
			touch.firedSound_name = "Splash";
			touch.shakeIntensity = 0.3f;
			touch.shakeDuration = 0.2f;
			touch.firedEvent.AddListener(() => fired++);
			Stone(0, 9);
			Stone(-5, 10);
		});
		Host.Run(0.5f);
		Assert.Equal(1, fired);
		Assert.True(splash.isPlaying && shaker.intensity == 0.3f);
		Assert.Equal(1, systems.childCount);
		// The stone enters the pond of radius 1 centred at x = 5 from the left, so the prefab is
		// expected at the pond's edge at x = 4. It is created as a child of the Systems object.
		Assert.True((systems.GetChild(0).position - new Vector3(4, 0, 0)).magnitude < 0.01f);
		Host.Run(1);
		// The stone stays in and then leaves the pond, but the count stays at one.
		Assert.Equal(1, fired);
		// A collider whose body is on its parent gives no ray: the prefab goes where it touched.
		Host.Build(() => Stone(-5, 9, true));
		Host.Run(1);
		Assert.Equal(2, fired);
		// The second ripple is the second child of Systems. It is expected near 3.8, within 0.2,
		// around where the pebble of radius 0.25 first meets the edge at x = 4.
		Assert.True((systems.GetChild(1).position - new Vector3(3.8f, 0, 0)).magnitude < 0.2f);
	}

	[Fact]
	public void OnTouchEventOnExitFromASolidColliderFiresWhereTheOtherLeft()
	{
		Transform systems = null;
		Host.Build(() => {
			systems = Add<TemporaryObjectsCreator>("Systems").transform;
			CircleCollider2D wall = Add<CircleCollider2D>("Wall");
			wall.transform.position = new Vector3(5, 0, 0);
			wall.radius = 1;
			OnTouchEvent touch = wall.gameObject.AddComponent<OnTouchEvent>();
			// Fires only on exit, from a wall that is not a trigger.
			touch.layerMask = 1 << 9; touch.onEnter = false; touch.onExit = true;
			touch.firedPrefab = Host.Prefab("Dust");
			Stone(0, 9);
		});
		Host.Run(1);
		Assert.Equal(1, systems.childCount);
		// The dust is expected on the far side of the wall, between x = 6 and 6.5, not at the
		// entry edge at x = 4.
		Assert.InRange(systems.GetChild(0).position.x, 6, 6.5f);
	}

	/// <summary>
	/// Makes a body moving right at 10 units/s with a collider of radius 0.25. When colliderOnChild
	/// is set, the collider goes on a separate "Pebble" object that is then parented to the body.
	/// Both objects get the layer.
	/// </summary>
	static void Stone(float x, int layer, bool colliderOnChild = false)
	{
		Rigidbody2D body = Add<Rigidbody2D>("Stone");
		body.gameObject.layer = layer;
		body.transform.position = new Vector3(x, 0, 0);
		body.velocity = new Vector2(10, 0);
		CircleCollider2D c = colliderOnChild ? Add<CircleCollider2D>("Pebble") : body.gameObject.AddComponent<CircleCollider2D>();
		c.radius = 0.25f;
		c.gameObject.layer = layer;
		// Passing false keeps the child's local position at zero, so the pebble sits at the body's
		// position.
		if (colliderOnChild) c.transform.SetParent(body.transform, false);
	}
}
