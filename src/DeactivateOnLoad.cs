using UnityEngine;

/// <summary>
/// Lets the object run its Awake and OnEnable once, then hides it at Start.
/// </summary>
public class DeactivateOnLoad : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		gameObject.SetActive (false);
	}
}
