/*
 * Animates a SpriteRenderer's color along a Gradient by tweening a 0-to-1 sample position with
 * DOTween and reading the gradient at that position every frame. Start caches the renderer and its
 * color, can tint the gradient keys, and can pick a random start position. Setting launch,
 * directly or through Launch, makes Update build the tween. Stop kills the tween, sets a final
 * color and rewinds the position.
 */
using UnityEngine;
using DG.Tweening;

public class ColorGradientTween : MonoBehaviour 
{
	public bool launch = true;

	public bool ignoreGradientAlpha;
	public Gradient gradient;
	public bool randomStart = true;
	/// <summary>
	/// Position in 0..1 at which the gradient is sampled; the tween writes it and Update reads it.
	/// </summary>
	float gradientEvaluateNumber;
	public bool returnBackToInitalColor = true;
	Color initialColor;

	public float delay;
	public float duration;
	public int loops = -1;
	public Ease easeType;
	public LoopType loopType;
	public bool ignoreTimeScale;
	bool tweening;
	public bool mixGradientWithOriginalColor;

	SpriteRenderer selfSpriteRenderer;
	Tweener colorTweener;

	void Start ()
	{
		selfSpriteRenderer = GetComponent<SpriteRenderer> ();
		initialColor = selfSpriteRenderer.color;
		if (mixGradientWithOriginalColor)
		{
			// Multiplies each key by the sprite's current color and changes the gradient in place,
			// so a sprite of (1, 0.5, 0.5) turns a white key into (1, 0.5, 0.5).
			GradientColorKey[] newKeys = gradient.colorKeys;
			for (int i = 0; i < gradient.colorKeys.Length; i++)
				newKeys [i].color = selfSpriteRenderer.color * newKeys [i].color;
			gradient.SetKeys (newKeys, gradient.alphaKeys);
		}
		if (randomStart)
			gradientEvaluateNumber = Random.Range (0f, 1f);
		if (launch)
		{
			Color gradientColor = gradient.Evaluate (gradientEvaluateNumber);
			if (ignoreGradientAlpha)
				selfSpriteRenderer.color = new Color (gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a);
			else	
				selfSpriteRenderer.color = gradientColor;
		}
	}
		
	void Update ()
	{
		if (launch)
		{
			launch = false;
			tweening = true;
			// A new launch replaces the running tween and its scheduled Stop.
			colorTweener.Kill ();
			CancelInvoke ("Stop");
			colorTweener = DOTween.To (()=> gradientEvaluateNumber, x=> gradientEvaluateNumber = x, 1f, duration).SetLoops (loops, loopType).SetEase (easeType).OnStepComplete (Step).SetUpdate (ignoreTimeScale).SetDelay (delay);
			// With finite loops, Stop is scheduled after every pass has run; for example, loops 2
			// and duration 1.5 give 4.5 seconds.
			if (loops >= 0)
				Invoke ("Stop" , (loops + 1) * duration);
		}
		if (tweening)
		{
			Color gradientColor = gradient.Evaluate (gradientEvaluateNumber);
			if (ignoreGradientAlpha)
				selfSpriteRenderer.color = new Color (gradientColor.r, gradientColor.g, gradientColor.b, selfSpriteRenderer.color.a);
			else	
				selfSpriteRenderer.color = gradientColor;
		}
	}

	public void Launch ()
	{
		launch = true;
	}

	public void Stop ()
	{
		colorTweener.Kill (true);
		if (returnBackToInitalColor)
			selfSpriteRenderer.color = initialColor;
		else
			selfSpriteRenderer.color = gradient.Evaluate (1f);
		tweening = false;
		gradientEvaluateNumber = 0f;
	}

	int step = 0;
	void Step ()
	{
		step++;
		// After the first pass the start value becomes 0. A random start such as 0.6 runs 0.6 to 1
		// once, and every later loop covers the whole gradient.
		if (step == 1)
			colorTweener.ChangeStartValue (0f, -1f);
	}

	void OnDestroy ()
	{
		colorTweener.Kill ();
	}
}
