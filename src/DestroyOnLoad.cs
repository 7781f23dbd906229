/*
 * Removes its own GameObject at once in Awake, before Start can run.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour
{
	void Awake ()
	{
		DestroyImmediate (gameObject);
	}
}
