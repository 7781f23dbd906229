/*
 * Logs the real time since startup once, when Time.frameCount is 1.
 */
using UnityEngine;

public class StartTimeCounter : MonoBehaviour
{
	void Start () {
	}
	
	void Update () {
	
		if (Time.frameCount == 1) Debug.Log ("Startup Time : "+Time.realtimeSinceStartup);

	}
}
