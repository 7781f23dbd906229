using UnityEngine;

/// <summary>
/// Lives on "Systems" and spawns effect objects (explosions, sparks, puffs) at a position and z
/// angle, under a given parent or else under itself.
/// </summary>
public class TemporaryObjectsCreator : MonoBehaviour
{
	public enum DestructionMethod
	{
		EternalTime,	// Left alive; the effect removes itself
		CustomTime		// Destroyed after the given time
	}

	public GameObject Create (GameObject prefab, Vector2 position, float angle, DestructionMethod destructionMethod, float time, int minSortingOrder = -1, int maxSortingOrder = -1)
	{
		return Create (prefab, position, angle, transform, destructionMethod, time, minSortingOrder, maxSortingOrder);
	}

	public GameObject Create (GameObject prefab, Vector3 position, float angle, Vector3 scale, Transform parent, DestructionMethod destructionMethod, float time, int minSortingOrder, int maxSortingOrder)
	{
		GameObject instance = Create (prefab, position, angle, parent, destructionMethod, time, minSortingOrder, maxSortingOrder);
		instance.transform.localScale = scale;
		return instance;
	}

	/// <summary>
	/// The sorting orders are a range [min, max) drawn once for all the object's sprites; -1 keeps
	/// the prefab's orders.
	/// </summary>
	public GameObject Create (GameObject prefab, Vector3 position, float angle, Transform parent, DestructionMethod destructionMethod, float time, int minSortingOrder, int maxSortingOrder)
	{
		GameObject instance = Instantiate (prefab, position, Quaternion.Euler (0f, 0f, angle));
		instance.transform.parent = parent ? parent : transform;

		if (minSortingOrder != -1 && maxSortingOrder != -1)
		{
			int sortingOrder = Random.Range (minSortingOrder, maxSortingOrder);
			SpriteRenderer[] spriteRenderers = instance.GetComponentsInChildren<SpriteRenderer> ();
			for (int i = 0; i < spriteRenderers.Length; i++)
				spriteRenderers [i].sortingOrder = sortingOrder;
		}

		if (destructionMethod == DestructionMethod.CustomTime)
			Destroy (instance, time);
		return instance;
	}
}
