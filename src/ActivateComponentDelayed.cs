/*
 * Enables the Behaviour named by componentType on this GameObject, activationDelay seconds after
 * Start, through a string-named Invoke.
 */
using UnityEngine;

public class ActivateComponentDelayed : MonoBehaviour
{
	public string componentType;
	public float activationDelay;
	
	// Use this for initialization
	void Start ()
	{
		Invoke ("ActivateComponent", activationDelay);
	}

	private void ActivateComponent ()
	{
		(GetComponent (componentType) as Behaviour).enabled = true;
	}
}
