/*
 * Disables the Behaviour named by componentType on this GameObject, deactivationDelay seconds
 * after Start, through a string-named Invoke.
 */
using UnityEngine;

public class DeactivateComponentDelayed : MonoBehaviour
{
	public string componentType;
	public float deactivationDelay;
	
	// Use this for initialization
	void Start ()
	{
		Invoke ("DeactivateComponent", deactivationDelay);
	}
	
	private void DeactivateComponent ()
	{
		(GetComponent (componentType) as Behaviour).enabled = false;
	}
}
