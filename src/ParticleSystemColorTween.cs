/*
 * Tweens a particle system's start color toward endValue with DOTween and writes the tweened color
 * onto the system each frame. Launch restarts the tween from the current tweened color. StopTween
 * ends it, and Update then writes once more before stopping.
 */
using UnityEngine;
using System.Reflection;
using DG.Tweening;

public class ParticleSystemColorTween : MonoBehaviour 
{
	public bool launch = true;

	[Space(10)]
	public Color endValue = Color.white;
	public float duration = 1f;
	public Ease easeType = Ease.InQuad;
	public int loops = -1;
	public LoopType loopType;
	public float delay = 0f;
	[Space(10)]
	public bool ignoreTimeScale;
	[Space(10)]
	public ParticleSystem referenceParticleSystem;

	bool tweening;
	bool stopTween;

	[HideInInspector]

	public Tweener colorTweener;

	Color tweenedColor;
	FieldInfo referenceFieldInfo;

	void Start () 
	{
		tweenedColor = referenceParticleSystem.startColor;
		if (launch)
		{
			Launch ();
			launch = false;
		}
	}

	void Update ()
	{
		if (tweening)
		{
			referenceParticleSystem.startColor = tweenedColor;
			// This lets the current frame still apply the final color before writes stop.
			if (stopTween)
				tweening = false;
		}
	}

	public void Launch ()
	{
		tweening = true;
		stopTween = false;
		if (colorTweener != null)
			colorTweener.Kill (false);
		colorTweener = DOTween.To (()=> tweenedColor, x=> tweenedColor = x, endValue, duration).SetDelay (delay).SetLoops (loops, loopType).SetEase (easeType).SetUpdate (ignoreTimeScale).OnComplete (StopTween);
	}

	public void StopTween ()
	{
		colorTweener.Kill (false);
		stopTween = true;
	}
}
