/*
 * Switches GO_toDeactivate off once deactivationDelay seconds of scaled game time have passed
 * after Start.
 */
using UnityEngine;

public class DeactivateGODelayed : MonoBehaviour
{
	public GameObject GO_toDeactivate;
	public float deactivationDelay;
	
	// Use this for initialization
	void Start ()
	{
		Invoke ("DeactivateGameObject", deactivationDelay);
	}

	private void DeactivateGameObject ()
	{
		GO_toDeactivate.SetActive (false);
	}
}
