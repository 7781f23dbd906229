/*
 * Sets this GameObject's layer from a layer name given as a string, e.g. from a UnityEvent.
 */
using UnityEngine;

public class GameObjectExtensions : MonoBehaviour
{
	public void SetLayer (string requestedLayer)
	{
		gameObject.layer = LayerMask.NameToLayer (requestedLayer);
	}
}
