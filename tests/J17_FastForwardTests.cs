/*
 * Tests that holding the fast-forward key makes game time run 15 times faster. With
 * enableAircraftInvincibility set, it also keeps the aircraft's Invincibility on and its collider
 * off until the key is released. Scene builds the aircraft and FastForward and runs one frame
 * before returning.
 */
using UnityEngine;
using Xunit;

public class J17_FastForwardTests : WorldTest
{
	static Invincibility Scene(bool invincible)
	{
		Invincibility i = null;
		Host.Build(() => {
			GameObject a = new GameObject("Aircraft");
			a.AddComponent<CircleCollider2D>();
			a.AddComponent<SpriteRenderer>();
			i = a.AddComponent<Invincibility>();
			i.fadeOut_duration = 0.5f;
			FastForward ff = new GameObject("FastForward").AddComponent<FastForward>();
			ff.fastForwardKey = KeyCode.F;
			ff.enableAircraftInvincibility = invincible;
			ff.aircraftInvincibility = i;
		});
		Host.Frame();
		return i;
	}

	[Fact]
	public void J17_FastForwardWhileHeldWithInvincibility()
	{
		Invincibility inv = Scene(true);
		Collider2D col = inv.GetComponent<Collider2D>();
		Host.Press(KeyCode.F);
		Host.Run(0.5f);
		Assert.Equal(15f, Time.timeScale);
		// Each real frame of 1/60 s advances game time by 15/60 s.
		Assert.Equal(15f / 60f, Time.deltaTime, 4);
		Assert.True(inv.invincible);
		Assert.False(col.enabled);
		Host.Release(KeyCode.F);
		Host.Frame();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(inv.invincible);
		Assert.True(col.enabled);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FastForwardMakesATimedInvincibilityLastUntilReleaseAndLeavesItAloneWhenNotEnabled()
	{
		Invincibility inv = Scene(true);
		inv.Enable();
		Host.Press(KeyCode.F);
		Host.Run(1f); // 15 s of game time, far past the 3 s invincibility
		Assert.True(inv.invincible);
		// Full alpha shows that no fade-out ran during the hold.
		Assert.Equal(1f, inv.GetComponent<SpriteRenderer>().color.a);
		Host.Release(KeyCode.F);
		Host.Frame();
		Assert.False(inv.invincible);

		Host.Reset();
		// The world is built again with the setting off, and this time the invincibility outlasts
		// the release.
		inv = Scene(false);
		inv.Enable();
		Host.Press(KeyCode.F);
		Host.Frame();
		Assert.Equal(15f, Time.timeScale);
		Host.Release(KeyCode.F);
		Host.Frame();
		Assert.True(inv.invincible);
		Assert.False(inv.GetComponent<Collider2D>().enabled);
	}
}
