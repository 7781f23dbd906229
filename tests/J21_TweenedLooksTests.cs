using DG.Tweening;
using UnityEngine;
using Xunit;

public class J21_TweenedLooksTests : WorldTest
{
	static ColorGradientTween GradientSprite(Color color, int loops)
	{
		ColorGradientTween t = new GameObject("Sprite").AddComponent<ColorGradientTween>();
		t.gameObject.AddComponent<SpriteRenderer>().color = color;
		t.gradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.white, 1) }, t.gradient.alphaKeys);
		t.duration = 1;
		t.loops = loops;
		t.easeType = Ease.Linear;
		return t;
	}

	[Fact]
	public void J21_ColoursOffsetsAndPositionsMoveOverTime()
	{
		ColorGradientTween gradient = null;
		KvantTunnelTween tunnel = null;
		ParticleSystemColorTween particles = null;
		GameObject target = null, mover = null;
		Host.Build(() => {
			gradient = GradientSprite(new Color(0, 0, 1), 0);
			gradient.randomStart = false;
			tunnel = new GameObject("Tunnel").AddComponent<KvantTunnelTween>();
			tunnel.gameObject.AddComponent<Kvant.Tunnel>().noiseOffset = new Vector2(0, 3);
			tunnel.easeType = Ease.Linear;
			particles = new GameObject("Particles").AddComponent<ParticleSystemColorTween>();
			particles.referenceParticleSystem = particles.gameObject.AddComponent<ParticleSystem>();
			particles.endValue = Color.red;
			particles.easeType = Ease.Linear;
			particles.loops = 1;
			target = new GameObject("Target");
			target.transform.position = new Vector3(3, 4, 0);
			// The mover starts at the origin under a parent that is not: it is fed world positions.
			GameObject holder = new GameObject("Holder");
			holder.transform.position = new Vector3(0, 5, 0);
			TweenToTargetPosition move = (mover = new GameObject("Mover")).AddComponent<TweenToTargetPosition>();
			mover.transform.parent = holder.transform;
			move.targetName = "Target";
			move.speed = 5;
			move.easeType = Ease.Linear;
		});
		Kvant.Tunnel kvant = tunnel.GetComponent<Kvant.Tunnel>();
		SpriteRenderer sprite = gradient.GetComponent<SpriteRenderer>();
		Host.Run(0.5f);
		Assert.Equal(0.5, sprite.color.r, 0.05);
		Assert.Equal(0.5, kvant.offset, 0.05);
		Assert.Equal(0.25, kvant.noiseOffset.x, 0.05);
		Assert.Equal(3f, kvant.noiseOffset.y);
		Assert.Equal(0.5, particles.referenceParticleSystem.startColor.g, 0.05);
		Assert.Equal(2.5, mover.transform.position.magnitude, 0.1);
		Host.Run(0.6f);
		Assert.Equal(new Color(0, 0, 1), sprite.color);
		Assert.Equal(0.9, kvant.offset, 0.05);
		Assert.Equal(Color.red, particles.referenceParticleSystem.startColor);
		Assert.Equal(new Vector3(3, 4, 0), mover.transform.position);
		target.transform.position = new Vector3(3, 0, 0);
		Host.Run(1);
		Assert.Equal(new Vector3(3, 0, 0), mover.transform.position);
		// A relaunch replaces the endless tunnel tweens and waits at the initial values for its delay.
		tunnel.delay = 0.5f;
		tunnel.Launch();
		Host.Run(0.4f);
		Assert.Equal(0f, kvant.offset);
		Assert.Empty(Host.errors);
	}

	// After a random first pass loops restart from 0; Stop ends it after (loops + 1) durations; ignoreGradientAlpha
	// keeps the sprite's alpha; a mixed gradient is tinted by the sprite's colour.
	[Fact]
	public void ColorGradientTweenLoopsStopAlphaAndMix()
	{
		ColorGradientTween t = null, mixed = null;
		Host.Build(() => {
			t = GradientSprite(new Color(1, 1, 1, 0.5f), 2);
			t.ignoreGradientAlpha = true;
			t.returnBackToInitalColor = false;
			mixed = GradientSprite(new Color(0, 0, 1), -1);
			mixed.mixGradientWithOriginalColor = true;
		});
		SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
		Host.Frame();
		float first = sprite.color.r;
		Assert.InRange(first, 0.1f, 0.9f);
		Assert.Equal(0.5f, sprite.color.a);
		Host.Run(1.25f);
		Assert.Equal(0.25, sprite.color.r, 0.05);
		Assert.Equal(0.5f, sprite.color.a);
		Assert.Equal(new Color(0, 0, 1), mixed.gradient.colorKeys[1].color);
		Host.Run(1.8f);
		sprite.color = Color.red;
		Host.Frame();
		Assert.Equal(Color.red, sprite.color);
	}

	// A finite tunnel tween returns to its initial values and runs again when relaunched; a fade waits for its delay, and a new fade kills the old one.
	[Fact]
	public void TunnelReturnsAndFadesReplaceEachOther()
	{
		KvantTunnelTween tunnel = null;
		SpriteRendererExtensions fader = null;
		Host.Build(() => {
			tunnel = new GameObject("Tunnel").AddComponent<KvantTunnelTween>();
			tunnel.gameObject.AddComponent<Kvant.Tunnel>().offset = 0.2f;
			tunnel.loops = 1;
			tunnel.returnBackToInitalValues = true;
			fader = new GameObject("Fader").AddComponent<SpriteRendererExtensions>();
			fader.gameObject.AddComponent<SpriteRenderer>();
			fader.fade_duration = 1;
			fader.fade_delay = 0.5f;
			fader.fade_easeType = Ease.Linear;
		});
		SpriteRenderer sprite = fader.GetComponent<SpriteRenderer>();
		Host.Frame();
		fader.FadeToAlpha(0);
		Host.Run(0.5f);
		Assert.Equal(1, sprite.color.a, 0.05);
		Assert.NotEqual(0.2f, tunnel.GetComponent<Kvant.Tunnel>().offset);
		Host.Run(0.5f);
		Assert.Equal(0.5, sprite.color.a, 0.05);
		fader.fade_duration = 0.25f;
		fader.FadeToAlpha_withoutDelay(1);
		Host.Run(0.4f);
		Assert.Equal(1, sprite.color.a, 0.001);
		Assert.Equal(0.2f, tunnel.GetComponent<Kvant.Tunnel>().offset);
		// Launched again, it runs from the initial values once more.
		tunnel.Launch();
		Host.Run(0.5f);
		Assert.InRange(tunnel.GetComponent<Kvant.Tunnel>().offset, 0.3f, 0.95f);
	}
}
