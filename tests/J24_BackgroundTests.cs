/*
 * Covers the background builders and the runtime background effects. These are a tile grid and
 * prop placement driven by editor-step flags, a placer copy given new flags, and texture
 * scrolling. They also include a random sprite pick, a pooled spawner around a moving aircraft,
 * streaming dust, and an open-area overlay with lights and sound. Add, Prefab, Fade, Circle and
 * Spawner are shared setup helpers; Prefab gives each prefab a 512 × 256 sprite, which sets the
 * tile spacing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J24_BackgroundTests : WorldTest
{
	static T Add<T>(string name, float x = 0, float y = 0, float z = 0) where T : Component
	{
		T c = new GameObject(name).AddComponent<T>();
		c.transform.position = new Vector3(x, y, z);
		return c;
	}

	static GameObject Prefab(string name, float z = 0)
	{
		GameObject p = Host.Prefab(name);
		// The expected tile spacing of 10.24 by 5.12 at scale 2 matches this size read at 100
		// pixels per unit.
		p.AddComponent<SpriteRenderer>().sprite = Sprite.Blank(512, 256);
		p.transform.position = new Vector3(0, 0, z);
		return p;
	}

	static Gradient Fade()
	{
		Gradient g = new Gradient();
		// White at 0 fades to black at 1 under a single alpha key; read at 0.5 it gives 0.5, which
		// the tile and prop colour checks rely on.
		g.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.black, 1) }, new[] { new GradientAlphaKey(1, 0) });
		return g;
	}

	[Fact]
	public void J24_EditorTicksBuildTilesAndPlaceProps()
	{
		CreateBGParts bg = null;
		RandomPlacer placer = null;
		Host.Build(() => {
			Add<Camera>("Camera", 0, 0, -10).tag = "MainCamera";
			bg = Add<CreateBGParts>("BG", 1, 2);
			bg.BGPartPrefab = Prefab("Tile", 10);
			bg.requestedPartsX = 2;
			bg.requestedPartsY = 3;
			bg.maintainPixelPerfectScale = true;
			bg.xGradient = Fade();
			placer = Add<RandomPlacer>("Props");
			placer.instancePrefabs.Add(Prefab("Rock"));
			placer.instancePrefabs.Add(Prefab("Bush"));
			placer.instancesNumber = 8;
			placer.boxCollider = placer.gameObject.AddComponent<BoxCollider>();
			placer.boxCollider.size = new Vector3(10, 10, 20);
			placer.gradient = Fade();
			placer.background_sortingLayerName = "Back";
			placer.foreground_sortingLayerName = "Front";
			placer.generate_allOfTheAbove_ = true;
		});
		// The flag set during Build yields no props on the first editor step; only flags set
		// afterwards act.
		Host.EditModeStep();
		Assert.Equal(0, placer.transform.childCount);
		bg.create = placer.generate_allOfTheAbove_ = true;
		Host.EditModeStep();
		bg.create = true;
		Host.EditModeStep();
		// After the third step both flags must be cleared, and the BG object must hold one tile
		// group rather than one per create request.
		Assert.False(bg.create || placer.setColors);
		Assert.Equal(1, bg.transform.childCount);
		Transform tiles = bg.transform.GetChild(0);
		Assert.Equal(6, tiles.childCount);
		for (int i = 0; i < 2; i++)
			for (int j = 0; j < 3; j++) {
				Transform tile = tiles.GetChild(i * 3 + j);
				// Tiles start at the BG object's (1, 2) with the prefab's z of 10 and step 10.24
				// in x and 5.12 in y, at child index i × 3 + j; for example, i = 1, j = 2 sits at
				// (11.24, 12.24, 10).
				Assert.True((tile.position - new Vector3(1 + 10.24f * i, 2 + 5.12f * j, 10)).magnitude < 1e-3f);
				// Scale 2 is the distance ratio for z = 10 with the camera at z = -10: 20/10.
				Assert.Equal(new Vector3(2, 2, 2), tile.localScale);
				// Green follows xGradient across the columns: column 0 gets 1 and column 1 gets
				// 0.5.
				Assert.Equal(1 - i * 0.5f, tile.GetComponent<SpriteRenderer>().color.g, 4);
			}
		Transform props = placer.transform.GetChild(0);
		Assert.Equal(8, props.childCount);
		for (int i = 0; i < 8; i++) {
			Transform prop = props.GetChild(i);
			Vector3 p = prop.position;
			SpriteRenderer sr = prop.GetComponent<SpriteRenderer>();
			// Prefabs alternate by index: Rock at even indices, Bush at odd ones.
			Assert.Equal(i % 2 == 0 ? "Rock(Clone)" : "Bush(Clone)", prop.name);
			// Positions are whole numbers inside the 10 × 10 × 20 box centred on the placer.
			Assert.True(p.x == (int)p.x && p.y == (int)p.y && p.z == (int)p.z && Mathf.Abs(p.x) <= 5 && Mathf.Abs(p.y) <= 5 && Mathf.Abs(p.z) <= 10);
			// Sorting order is minus z; the layer is Front at or in front of z = 0 and Back behind
			// it; red is 1 − |z| / 20. For example, z = -5 gives order 5, Front and red 0.75.
			Assert.Equal(-(int)p.z, sr.sortingOrder);
			Assert.Equal(p.z <= 0 ? "Front" : "Back", sr.sortingLayerName);
			Assert.Equal(1 - Mathf.Abs(p.z) / 20, sr.color.r, 4);
		}
	}

	// The scene is saved and opened again (Unity rebuilds the placer from what it serialized), the count is raised, then only the sort and colour flags are ticked.
	[Fact]
	public void PlacerSortsAndRecoloursItsPropsAfterAReloadAndARaisedCount()
	{
		RandomPlacer placer = null;
		Host.Build(() => {
			placer = Add<RandomPlacer>("Props");
			placer.instancePrefabs.Add(Prefab("Rock", 10));
			placer.instancesNumber = 3;
			placer.requestedColorDistance = 20;
			placer.gradient = Fade();
		});
		Host.EditModeStep();
		placer.createAndPosition = true;
		Host.EditModeStep();
		RandomPlacer reloaded = Object.Instantiate(placer);
		Host.EditModeStep();
		reloaded.instancesNumber = 5;
		reloaded.setSortingOrder = reloaded.setColors = true;
		// Raising the count to 5 with only the sort and colour flags set adds no props, so the
		// copy keeps its three.
		Host.EditModeStep();
		SpriteRenderer[] props = reloaded.GetComponentsInChildren<SpriteRenderer>();
		Assert.Equal(3, props.Length);
		// Every prop sits at the prefab's z of 10, so each gets order -10 and red 0.5, the
		// gradient read at 10/20.
		Assert.All(props, sr => Assert.True(sr.sortingOrder == -10 && sr.color.r == 0.5f));
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void TextureScrollsWithTheReferenceAndASpriteIsPicked()
	{
		Renderer quad = null;
		Transform reference = null;
		PickRandomSprite pick = null;
		Sprite a = Sprite.Blank(8, 8), b = Sprite.Blank(8, 8);
		Host.Build(() => {
			quad = Add<Renderer>("Quad");
			reference = Add<Rigidbody2D>("Aircraft", 3, 4).transform;
			TextureScrolling scrolling = Add<TextureScrolling>("Scrolling");
			scrolling.quad = quad.gameObject;
			scrolling.scrollFactor = 0.01f;
			// A constant factor of 2 at every height times the 0.01 scroll factor makes the offset
			// 0.02 × position, so the aircraft at (3, 4) gives (0.06, 0.08).
			scrolling.movementFactorAtHeight = AnimationCurve.Linear(0, 2, 1, 2);
			scrolling.referenceGO = scrolling.trackedHeightGO = reference.gameObject;
			pick = Add<SpriteRenderer>("Pick").gameObject.AddComponent<PickRandomSprite>();
			pick.sprites.Add(a);
			pick.sprites.Add(b);
		});
		Host.Frame();
		Assert.True((quad.material.mainTextureOffset - new Vector2(0.06f, 0.08f)).magnitude < 1e-4f);
		// At x = 53 the raw x offset is 1.06, a whole texture repeat plus 0.06, so the expected
		// offset stays (0.06, 0.08).
		reference.position = new Vector3(53, 4, 0);
		Host.Frame();
		Assert.True((quad.material.mainTextureOffset - new Vector2(0.06f, 0.08f)).magnitude < 1e-4f);
		Sprite picked = pick.GetComponent<SpriteRenderer>().sprite;
		Assert.True(picked == a || picked == b);
	}

	static CircleCollider2D Circle(GameObject go, float radius)
	{
		CircleCollider2D c = go.AddComponent<CircleCollider2D>();
		c.radius = radius;
		c.isTrigger = true;
		return c;
	}

	// The aircraft flies up at 10 units/s; a prop is due every 2 units travelled.
	static RandomObjectsSpawner Spawner(out Rigidbody2D aircraft)
	{
		Rigidbody2D body = aircraft = Add<Rigidbody2D>("Aircraft");
		body.velocity = new Vector2(0, 10);
		RandomObjectsSpawner s = Add<RandomObjectsSpawner>("Spawner", 0, 0, 5);
		s.referenceGO = body.gameObject;
		// The spawning perimeter is a radius-5 circle on the aircraft itself, so new props are
		// checked to lie 5 from it.
		s.spawningPerimeter = Circle(body.gameObject, 5);
		// The inclusive area is 100 × 200 centred at (0, 50), covering y from -50 to 150.
		s.inclusive_SpawnArea = Add<BoxCollider2D>("Area", 0, 50);
		((BoxCollider2D)s.inclusive_SpawnArea).size = new Vector2(100, 200);
		s.TDOS_perimeter_min = Circle(s.gameObject, 20);
		s.TDOS_perimeter_max = Circle(s.gameObject, 10);
		// All four TDOS values are 2, so the spacing is the same whichever of the two perimeter
		// circles applies.
		s.minTDOS_onPerimeter_min = s.minTDOS_onPerimeter_max = s.maxTDOS_onPerimeter_min = s.maxTDOS_onPerimeter_max = 2;
		s.prefabs.Add(Prefab("Cloud"));
		s.poolSize = 4;
		return s;
	}

	[Fact]
	public void SpawnerPutsPropsOnThePerimeterAheadAndOnlyInsideAllowedAreas()
	{
		RandomObjectsSpawner spawner = null, blocked = null;
		Rigidbody2D aircraft = null;
		Host.Build(() => {
			spawner = Spawner(out aircraft);
			blocked = Spawner(out _);
			// The blocked spawner's aircraft and inclusive area are moved to x = 500, inside a
			// radius-50 exclusive circle, so it must never show an active prop.
			blocked.referenceGO.transform.position = new Vector3(500, 0, 0);
			blocked.inclusive_SpawnArea.transform.position = new Vector3(500, 50, 0);
			blocked.exclusive_SpawnAreas.Add(Circle(Add<SpriteRenderer>("Cave", 500).gameObject, 50));
		});
		Dictionary<Transform, Vector3> at = new Dictionary<Transform, Vector3>();
		int spawned = 0;
		for (int f = 0; f < 60; f++) {
			Host.Frame();
			foreach (Transform cloud in spawner.transform) {
				if (!cloud.gameObject.activeSelf) continue;
				Vector3 d = cloud.position - aircraft.transform.position, last;
				// Every active cloud keeps the spawner's z offset of 5 and stays within 5 of the
				// aircraft in x and y.
				Assert.True(d.z == 5 && new Vector2(d.x, d.y).magnitude <= 5 + 1e-3f);
				// A cloud counts as a fresh spawn only when its position changed since it was last
				// seen; fresh ones must be on the perimeter and not behind the aircraft (d.y ≥ 0).
				if (at.TryGetValue(cloud, out last) && last == cloud.position) continue;
				at[cloud] = cloud.position;
				spawned++;
				Assert.True(new Vector2(d.x, d.y).magnitude > 5 - 1e-3f && d.y >= -1e-3f);
			}
			foreach (Transform cloud in blocked.transform) Assert.False(cloud.gameObject.activeSelf);
		}
		// Four pooled props and steady upward flight are expected to give 4 or 5 fresh spawns over
		// the 60 frames.
		Assert.InRange(spawned, 4, 5);
	}

	[Fact]
	public void DustStreamsPastRespawnsAheadAndFades()
	{
		AtmosphereDustController dust = null;
		Host.Build(() => {
			GameObject p = Host.Prefab("Dust");
			p.AddComponent<DustInstanceController>().velocityScale = 1;
			new GameObject("MotionTrail").AddComponent<TrailRenderer>().transform.parent = p.transform;
			dust = Add<AtmosphereDustController>("Atmosphere");
			dust.dustAmount = 6;
			dust.dustSpawningRadius = 5;
			dust.dustPrefab = p;
			dust.dustAccumulator = new GameObject("Accumulator");
			Rigidbody2D r = Add<Rigidbody2D>("Aircraft");
			r.velocity = new Vector2(0, 10);
			dust.referenceVelocityGO = r.gameObject;
		});
		int resets = 0;
		for (int f = 0; f < 120; f++) {
			Host.Frame();
			foreach (TrailRenderer t in dust.dustAccumulator.GetComponentsInChildren<TrailRenderer>()) {
				Vector3 p = t.transform.position;
				// Each of the six dust trails must stay within the 5-unit spawning radius around
				// the origin.
				Assert.True(p.magnitude <= 5 + 1e-3f);
				// A trail with negative time above y = 2 is counted as a respawn ahead; 6 to 40 of
				// these are expected over 120 frames.
				if (t.time < 0 && p.y > 2) resets++;
			}
		}
		Assert.InRange(resets, 6, 40);
		dust.FadeOutDustInstances(0.5f);
		Host.Run(0.6f);
		// After the 0.5 s fade each trail is expected to have a start width of 0 and a time of 5.
		Assert.All(dust.dustAccumulator.GetComponentsInChildren<TrailRenderer>(), t => Assert.True(t.startWidth == 0 && t.time == 5));
	}

	[Fact]
	public void EnteringAnOpenAreaTintsTheOverlayThenLightsUpWithSound()
	{
		OpenObject ship = null;
		AudioSource sound = null;
		Host.Build(() => {
			GameObject group = new GameObject("LightOn");
			group.transform.parent = Add<DarkTonic.MasterAudio.MasterAudio>("MasterAudio").transform;
			sound = group.AddComponent<DarkTonic.MasterAudio.SoundGroupVariation>().VarAudio;
			// The radius-20 circle centred at x = 25 begins at x = 5, so the ship moving at 10
			// units/s reaches its edge at 0.5 s.
			Circle(Add<OpenArea>("Cave", 25).gameObject, 20).GetComponent<OpenArea>().opennessValue = 0;
			ship = Add<Rigidbody2D>("Ship").gameObject.AddComponent<OpenObject>();
			ship.GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
			// A speed of 10 equals speedAtMaxAlpha, so 0.2 s inside the area the overlay is
			// expected at an alpha between 0.5 and 1.
			ship.speedAtMaxAlpha = 10;
			ship.overlayStayingDuration = 0;
			ship.fadeOutDuration = 0.5f;
			ship.lightUpdateDelay = 0;
			ship.lightTriggerSound = group;
			SpriteRenderer[] srs = { Add<SpriteRenderer>("Overlay"), Add<SpriteRenderer>("Light1"), Add<SpriteRenderer>("Light2") };
			foreach (SpriteRenderer sr in srs) {
				sr.color = new Color(1, 1, 1, 0);
				// Only the overlay starts active; both light renderers start inactive and alpha 0
				// until the lights come up.
				sr.gameObject.SetActive(sr == srs[0]);
			}
			ship.opennessOverlaySprite = srs[0];
			ship.lightSpriteRenderer_1 = srs[1];
			ship.lightSpriteRenderer_2 = srs[2];
		});
		Host.Run(0.7f);
		Assert.InRange(ship.opennessOverlaySprite.color.a, 0.5f, 1);
		Assert.False(sound.isPlaying || ship.lightSpriteRenderer_1.gameObject.activeSelf);
		// By 2 s the overlay has faded to 0, both lights are on, the second at alpha 0.5 and
		// mirrored in x, and the sound plays at volume 1.
		Host.Run(1.3f);
		Assert.Equal(0, ship.opennessOverlaySprite.color.a);
		Assert.True(ship.lightSpriteRenderer_1.gameObject.activeSelf && ship.lightSpriteRenderer_2.gameObject.activeSelf);
		Assert.Equal(0.5f, ship.lightSpriteRenderer_2.color.a);
		Assert.Equal(-1, ship.lightSpriteRenderer_2.transform.localScale.x);
		Assert.True(sound.isPlaying && sound.volume == 1);
	}
}
