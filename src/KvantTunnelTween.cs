/*
 * Tweens a Kvant.Tunnel's offset and the x of its noiseOffset toward target values. Two DOTween
 * tweens with the same timing write into cached current values. While tweening, Update copies
 * those values onto the tunnel every frame. Setting launch, directly or through Launch, restarts
 * both tweens from the values captured in Start.
 */
using UnityEngine;
using DG.Tweening;

public class KvantTunnelTween : MonoBehaviour 
{
	public bool launch = true;

	[Space(10)]
	public float target_offsetY = 1f;
	public float target_offsetX = 0.5f;
	public bool returnBackToInitalValues;
	float initial_offsetY;
	float initial_offsetX;
	float current_offsetY;
	float current_offsetX;

	[Space(10)]
	public float duration = 1f;
	[Space(10)]
	public int loops = -1;
	public LoopType loopType = LoopType.Yoyo;
	public float delay = 0f;
	public Ease easeType = Ease.Unset;
	[Space(10)]
	public bool ignoreTimeScale;
	[Space(10)]
	bool tweening;

	Kvant.Tunnel selfKvantTunnel;
	Tweener offsetY_tweener;
	Tweener offsetX_tweener;

	void Start ()
	{
		selfKvantTunnel = GetComponent<Kvant.Tunnel> ();
		initial_offsetY = selfKvantTunnel.offset;
		initial_offsetX = selfKvantTunnel.noiseOffset.x;
		current_offsetY = initial_offsetY;
		current_offsetX = initial_offsetX;
	}

	void Update ()
	{
		if (launch)
		{
			launch = false;
			tweening = true;
			// A new launch replaces running tweens and starts again from the initial values.
			offsetY_tweener.Kill ();
			offsetX_tweener.Kill ();
			current_offsetY = initial_offsetY;
			current_offsetX = initial_offsetX;
			offsetY_tweener = DOTween.To (()=> current_offsetY, x=> current_offsetY = x, target_offsetY, duration).SetLoops (loops, loopType).SetDelay (delay).SetEase (easeType).SetUpdate (ignoreTimeScale);
			// Only this tween calls Stop on completion, and Stop also ends the Y tween. With loops
			// -1 neither tween completes, so Stop runs only when something calls it.
			offsetX_tweener = DOTween.To (()=> current_offsetX, x=> current_offsetX = x, target_offsetX, duration).SetLoops (loops, loopType).SetDelay (delay).SetEase (easeType).OnComplete (Stop).SetUpdate (ignoreTimeScale);
		}
		if (tweening)
		{
			selfKvantTunnel.offset = current_offsetY;
			// Only the x of noiseOffset is driven; its y stays as the tunnel holds it.
			selfKvantTunnel.noiseOffset = new Vector2 (current_offsetX, selfKvantTunnel.noiseOffset.y);
		}
	}

	public void Launch ()
	{
		launch = true;
	}

	public void Stop ()
	{
		offsetY_tweener.Kill (true);
		offsetX_tweener.Kill (true);
		// Otherwise the tunnel keeps the last values Update copied, because tweening is cleared
		// below and no further copy happens.
		if (returnBackToInitalValues)
		{
			selfKvantTunnel.offset = initial_offsetY;
			selfKvantTunnel.noiseOffset = new Vector2 (initial_offsetX, selfKvantTunnel.noiseOffset.y);
		}
		tweening = false;
	}

	void OnDestroy ()
	{
		offsetY_tweener.Kill ();
		offsetX_tweener.Kill ();
	}
}
