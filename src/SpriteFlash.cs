using UnityEngine;

/// <summary>
/// Flashes the sprite in flashColor through a flash version: a child copy of the sprite drawn
/// just above it, so the sprite's own colour is never touched.
/// </summary>
public class SpriteFlash : MonoBehaviour
{
	public Color flashColor = Color.white;

	SpriteRenderer selfSpriteRenderer;
	// Serialized so a copy of this object keeps using its own copy of the child.
	[SerializeField, HideInInspector]
	SpriteRenderer flashVersionSpriteRenderer;

	/// <summary>
	/// 0 shows no flash, 1 shows the sprite fully in flashColor.
	/// </summary>
	public void FlashByDorrorel (float amount)
	{
		SpriteRenderer flashVersion = GetFlashVersionSpriteRenderer ();
		// Follows the sprite, which may have changed since the last flash.
		flashVersion.sprite = selfSpriteRenderer.sprite;
		flashVersion.sortingLayerName = selfSpriteRenderer.sortingLayerName;
		flashVersion.sortingOrder = selfSpriteRenderer.sortingOrder + 1;
		flashVersion.color = new Color (flashColor.r, flashColor.g, flashColor.b, flashColor.a * amount);
	}

	/// <summary>
	/// Made on first use, invisible until flashed.
	/// </summary>
	public SpriteRenderer GetFlashVersionSpriteRenderer ()
	{
		selfSpriteRenderer = GetComponent<SpriteRenderer> ();
		if (!flashVersionSpriteRenderer)
		{
			GameObject flashVersion_GO = new GameObject (name + "_FlashVersion");
			flashVersion_GO.transform.parent = transform;
			flashVersion_GO.transform.localPosition = Vector3.zero;
			flashVersion_GO.transform.localEulerAngles = Vector3.zero;
			flashVersion_GO.transform.localScale = Vector3.one;
			flashVersionSpriteRenderer = flashVersion_GO.AddComponent<SpriteRenderer> ();
			flashVersionSpriteRenderer.sprite = selfSpriteRenderer.sprite;
			flashVersionSpriteRenderer.sortingLayerName = selfSpriteRenderer.sortingLayerName;
			flashVersionSpriteRenderer.sortingOrder = selfSpriteRenderer.sortingOrder + 1;
			flashVersionSpriteRenderer.color = new Color (flashColor.r, flashColor.g, flashColor.b, 0f);
		}
		return flashVersionSpriteRenderer;
	}
}
