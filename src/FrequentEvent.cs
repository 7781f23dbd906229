/*
 * Schedules invokeCount calls of requestedEvent over timeSpan seconds, timed by a curve, once on
 * Start when launch is set or whenever Launch is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class FrequentEvent : MonoBehaviour
{
	[Space (10)]
	public UnityEvent requestedEvent;
	public bool launch = true;

	[Space (10)]
	public float timeSpan = 2f;

	public int invokeCount = 10;
	public AnimationCurve invokesOverTimeSpan = AnimationCurve.EaseInOut (0, 0, 1, 1);

	[Range (0f, 1f)]public float tamer = 1f;

	private void Start ()
	{
		if (launch)
		{
			Launch ();

			launch = false;
		}
	}

	public void Launch ()
	{
		for (float time = 0, i = 1; i <= invokeCount; i ++)
		{
			// tamer drops the later calls: with 10 calls and tamer 0.5, only i = 1 to 5 are
			// scheduled.
			if (i / invokeCount <= tamer)
			{
				time = invokesOverTimeSpan.Evaluate (i / invokeCount) * timeSpan;

				// Negative curve values are clamped to an immediate call.
				Invoke ("InvokeEvent", Mathf.Max (0f, time));
			}
		}
	}

	private void InvokeEvent ()
	{
		requestedEvent.Invoke ();
	}
}
