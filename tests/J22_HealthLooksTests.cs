/*
 * Checks components that recolour and rescale an enemy from its health, and components that copy
 * one sprite's colour onto attached sprite renderers. Setup happens in Host.Build and one frame
 * lets the components start. Health changes or colour edits are then followed by frames and by
 * asserts on renderer colours and on transform scale.
 */
using UnityEngine;
using Xunit;

public class J22_HealthLooksTests : WorldTest
{
	static SpriteRenderer Sprite(string name, Transform parent, Color color)
	{
		SpriteRenderer s = new GameObject(name).AddComponent<SpriteRenderer>();
		s.transform.parent = parent;
		s.color = color;
		return s;
	}

	[Fact]
	public void J22_ColourAndScaleFollowHealth()
	{
		EnemyHealthSystem health = null;
		SpriteRenderer glow = null, shadow = null;
		Host.Build(() => {
			GameObject enemy = new GameObject("Enemy");
			enemy.AddComponent<EnemyIdentity>().maxHealth = 100;
			health = enemy.AddComponent<EnemyHealthSystem>();
			enemy.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.5f);
			Gradient g = new Gradient();
			// The gradient is expected to be read at the share of health lost: 75 of 100 lost
			// gives time 0.75, a colour of 0.25 grey and an alpha of 0.25.
			g.SetKeys(new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.black, 1) },
				new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
			enemy.AddComponent<ChangeColorBasedOnHealth>().colorGradient = g;
			ChangeColorBasedOnHealth other = enemy.AddComponent<ChangeColorBasedOnHealth>();
			other.colorGradient = g;
			// The first colour component keeps the sprite's own 0.5 alpha; this one writes the
			// gradient's 0.25 alpha, and it writes to the Shadow renderer rather than to the
			// enemy's renderer.
			other.ignoreGradientAlpha = false;
			other.selfSpriteRenderer = shadow = Sprite("Shadow", enemy.transform, Color.white);
			ChangeScaleBasedOnHealth scale = enemy.AddComponent<ChangeScaleBasedOnHealth>();
			// Scale runs from 0.5 at zero health to 1 at full health: at 25 health x and y become
			// 0.5 + 0.25 × 0.5 = 0.625, and z stays 1.
			scale.scale_zeroHealth = 0.5f;
			scale.scale_maxHealth = 1;
			AttachedSpriteRenderers attached = enemy.AddComponent<AttachedSpriteRenderers>();
			attached.a = false;
			attached.attached_SP.Add(glow = Sprite("Glow", null, new Color(0, 1, 0, 0.3f)));
		});
		Host.Frame();
		Assert.Equal(Vector3.one, health.transform.localScale);
		health.AlterHealth(-75, true);
		// The 0.1 s run gives the colour and scale components time to react after AlterHealth(-75,
		// ...) leaves 25 of 100 health.
		Host.Run(0.1f);
		Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 0.5f), health.GetComponent<SpriteRenderer>().color);
		Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 0.25f), shadow.color);
		Assert.Equal(new Vector3(0.625f, 0.625f, 1), health.transform.localScale);
		// Glow takes the enemy's 0.25 grey but keeps its own 0.3 alpha.
		Assert.Equal(new Color(0.25f, 0.25f, 0.25f, 0.3f), glow.color);
		Assert.Empty(Host.errors);
	}

	// Children are gathered at Start, or on child count changes with checkChildrenInRuntime; chosen channels copy on change only.
	[Fact]
	public void AttachedRenderersTakeChildrenAndChannels()
	{
		SpriteRenderer once = null, live = null, early = null;
		Host.Build(() => {
			once = Sprite("Once", null, Color.white);
			live = Sprite("Live", null, Color.white);
			early = Sprite("Early", once.transform, Color.white);
			AttachedSpriteRenderers a = once.gameObject.AddComponent<AttachedSpriteRenderers>();
			a.includeChildren = true;
			a.g = a.b = false;
			AttachedSpriteRenderers b = live.gameObject.AddComponent<AttachedSpriteRenderers>();
			b.includeChildren = b.checkChildrenInRuntime = true;
		});
		Host.Frame();
		// Late and LateLive are added after the first frame, so only the parent that checks
		// children at runtime is expected to pick up its new child.
		SpriteRenderer late = Sprite("Late", once.transform, Color.white);
		SpriteRenderer lateLive = Sprite("LateLive", live.transform, Color.white);
		once.color = live.color = new Color(0.2f, 0.3f, 0.4f, 0.5f);
		Host.Frame();
		// Early was a child at Start, so it takes the first and last values of (0.2, 0.3, 0.4,
		// 0.5) and keeps 1 in the other two.
		Assert.Equal(new Color(0.2f, 1, 1, 0.5f), early.color);
		Assert.Equal(Color.white, late.color);
		Assert.Equal(live.color, lateLive.color);
		// The colour set by hand sticks, because the parent's colour did not change in this frame.
		early.color = Color.black;
		Host.Frame();
		Assert.Equal(Color.black, early.color);
	}
}
