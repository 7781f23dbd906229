using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Specs
{
	/// <summary>
	/// Runs a UI Text's colour along a gradient from 0 to 1, as ColorGradientTween does for
	/// sprites.
	/// </summary>
	public class TextColorGradientTween : MonoBehaviour
	{
		public Gradient gradient;
		public bool ignoreGradientAlpha;

		public float delay;
		public float duration = 1f;
		public int loops = -1;
		public LoopType loopType;
		public Ease easeType;
		public bool ignoreTimeScale;

		Text selfText;
		float gradientEvaluateNumber;
		Tweener colorTweener;

		void Awake ()
		{
			selfText = GetComponent<Text> ();
		}

		public void Launch ()
		{
			colorTweener.Kill (false);
			gradientEvaluateNumber = 0f;
			colorTweener = DOTween.To (() => gradientEvaluateNumber, x => { gradientEvaluateNumber = x; ApplyColor (); }, 1f, duration).SetDelay (delay).SetLoops (loops, loopType).SetEase (easeType).SetUpdate (ignoreTimeScale);
		}

		void ApplyColor ()
		{
			Color gradientColor = gradient.Evaluate (gradientEvaluateNumber);
			// Keeping the text's alpha leaves its fades to the tweens that run them.
			if (ignoreGradientAlpha)
				selfText.color = new Color (gradientColor.r, gradientColor.g, gradientColor.b, selfText.color.a);
			else
				selfText.color = gradientColor;
		}
	}
}
