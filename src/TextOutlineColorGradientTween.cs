using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Specs
{
	/// <summary>
	/// Runs a UI Outline's effectColor along a gradient from 0 to 1, as ColorGradientTween does for
	/// sprites; Stop puts back the colour the outline had at Awake.
	/// </summary>
	public class TextOutlineColorGradientTween : MonoBehaviour
	{
		public Gradient gradient;

		public float delay;
		public float duration = 1f;
		public int loops = -1;
		public LoopType loopType;
		public Ease easeType;
		public bool ignoreTimeScale;

		Outline selfOutline;
		Color initialColor;
		float gradientEvaluateNumber;
		Tweener colorTweener;

		void Awake ()
		{
			selfOutline = GetComponent<Outline> ();
			initialColor = selfOutline.effectColor;
		}

		public void Launch ()
		{
			colorTweener.Kill (false);
			gradientEvaluateNumber = 0f;
			colorTweener = DOTween.To (() => gradientEvaluateNumber, x => { gradientEvaluateNumber = x; selfOutline.effectColor = gradient.Evaluate (x); }, 1f, duration).SetDelay (delay).SetLoops (loops, loopType).SetEase (easeType).SetUpdate (ignoreTimeScale);
		}

		public void Stop ()
		{
			colorTweener.Kill (false);
			selfOutline.effectColor = initialColor;
		}
	}
}
