/*
 * Switches GO_toActivate on once activationDelay seconds of scaled game time have passed after
 * Start.
 */
using UnityEngine;

public class ActivateGODelayed : MonoBehaviour
{
	public GameObject GO_toActivate;
	public float activationDelay;
	
	// Use this for initialization
	void Start ()
	{
		Invoke ("ActivateGameObject", activationDelay);
	}

	private void ActivateGameObject ()
	{
		GO_toActivate.SetActive (true);
	}
}
