/*
 * Turns one of three camera effect components from the Colorful namespace on for a requested time,
 * either at once or after a delay. It picks the effect by matching a name case-insensitively, and
 * it uses Unity's Invoke to schedule the matching Deactivate method. The duration field carries
 * the requested time from the public entry points to the activate-then-deactivate methods, which
 * read it when they run.
 */
using UnityEngine;
using Colorful;

public class CameraEffectsTriggerer : MonoBehaviour
{
	public Glitch glitchComponent;
	public Negative negativeComponent;
	public Grayscale grayscaleComponent;

	/// <summary>
	/// Both entry points write this field. A delayed activation reads it only when it fires, so a
	/// later UseEffect or UseEffectDelayed call made before then replaces the duration that
	/// activation will use.
	/// </summary>
	float duration;
	
	void Start ()
	{
	}

	public void UseEffect (string effect, float requestedDuration)
	{
		duration = requestedDuration;
		// ToLower makes the match case-insensitive, so "Glitch" and "GLITCH" both take this
		// branch.
		if (effect.ToLower () == "glitch") {
			ActivateThenDeactivate_Glitch ();
		} else if (effect.ToLower () == "negative") {
			ActivateThenDeactivate_Negative ();
		} else if (effect.ToLower () == "grayscale") {
			ActivateThenDeactivate_Grayscale ();
		} else {
			Debug.Log ("Couldn't find effect");
		}
	}

	void ActivateGlitch ()
	{
		glitchComponent.enabled = true;
	}

	void DeactivateGlitch ()
	{
		glitchComponent.enabled = false;
	}

	void ActivateNegative ()
	{
		negativeComponent.enabled = true;
	}

	void DeactivateNegative ()
	{
		negativeComponent.enabled = false;
	}

	void ActivateGrayscale ()
	{
		grayscaleComponent.enabled = true;
	}

	void DeactivateGrayscale ()
	{
		grayscaleComponent.enabled = false;
	}

	void ActivateThenDeactivate_Glitch ()
	{
		ActivateGlitch ();

		// Cancelling first restarts the timer on a repeat call. For example, glitch for 2 s, then
		// again at 1 s for 2 s, turns off at 3 s, not at 2 s.
		CancelInvoke ("DeactivateGlitch");
		Invoke ("DeactivateGlitch", duration);
	}

	void ActivateThenDeactivate_Negative ()
	{
		ActivateNegative ();

		CancelInvoke ("DeactivateNegative");
		Invoke ("DeactivateNegative", duration);
	}

	void ActivateThenDeactivate_Grayscale ()
	{
		ActivateGrayscale ();

		CancelInvoke ("DeactivateGrayscale");
		Invoke ("DeactivateGrayscale", duration);
	}

	/// <summary>
	/// Unlike UseEffect, an unknown name logs nothing here and schedules nothing.
	/// </summary>
	public void UseEffectDelayed (string effect, float requestedDuration, float delay)
	{
		duration = requestedDuration;
		if (effect.ToLower () == "glitch") {
			Invoke ("ActivateThenDeactivate_Glitch", delay);
		} else if (effect.ToLower () == "negative") {
			Invoke ("ActivateThenDeactivate_Negative", delay);
		} else if (effect.ToLower () == "grayscale") {
			Invoke ("ActivateThenDeactivate_Grayscale", delay);
		}
	}
}
