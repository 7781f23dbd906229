using UnityEngine;

/// <summary>
/// Moves this object under requestedParent at Start. A null parent moves it to the scene root.
/// </summary>
public class BecomeChild : MonoBehaviour
{
	public Transform requestedParent;

	// Use this for initialization
	void Start ()
	{
		transform.parent = requestedParent;
	}
}
