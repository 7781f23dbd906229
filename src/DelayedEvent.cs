using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Fires delayedEvent after delay, then repeats every waitTime for the number of waves. A value of
/// -1 means the repeats never end.
/// </summary>
public class DelayedEvent : MonoBehaviour
{
	[Header ("Time Settings")]
	public bool ignoreTimeScale;
	public float waitTime;
	
	[Header ("Event Settings")]
	public UnityEvent delayedEvent;
	
	private float realtimeSinceStartup;
	private float lastRealtimeSinceStartup; // Setup on Executing...
	
	// Nothing waits on real time until Restart.
	private bool executed = true;

	[Header ("Startup Settings")]
	public bool onStart = true;
	public float delay = 2f;

	[Header ("Loop Settings")]
	public int waves = 1; // Put -1, for infinite waves ^__^
	
	// Use this for initialization
	void Start ()
	{
		if (onStart)
			Restart ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		// The unscaled path only fires the first wave. Later waves go through Invoke, which
		// follows the time scale.
		if (ignoreTimeScale && !executed)
		{
			float deltaRealtimeSinceStartup = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
			
			realtimeSinceStartup += deltaRealtimeSinceStartup;
			
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			
			if (realtimeSinceStartup >= delay)
				ExecuteEvent ();
		}
	}
	
	private void ExecuteEvent ()
	{
		executed = true;
		
		delayedEvent.Invoke ();

		// When waves is 1, the event fires once and then stops. When waves is 0, it still fires
		// once.
		if (waves > 0)
			waves -= 1;
		
		if (waves > 0 || waves <= -1)
			Invoke ("ExecuteEvent", waitTime);
	}
	
	public void Restart ()
	{
		// For time scale LATE effect ignorance! XDD
		if (!ignoreTimeScale)
		{
			CancelInvoke ("ExecuteEvent");
			
			Invoke ("ExecuteEvent", delay);
		}else {
			realtimeSinceStartup = 0;
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
			
			executed = false;
		}
	}
}
