using UnityEngine;

/// <summary>
/// Lives on "Systems". Stops time for a span of real (unscaled) time, then gives back the time
/// scale it found. A freeze asked for during another lasts until the later of the two ends.
/// </summary>
public class TimeFreeze : MonoBehaviour
{
	float unfreezeTime;
	float previousTimeScale = 1f;
	bool frozen;

	public void FreezeTimeFor (float seconds)
	{
		if (!frozen)
		{
			previousTimeScale = Time.timeScale;
			unfreezeTime = 0f;
			frozen = true;
		}
		// Measured on the unscaled clock, as scaled time (and so Invoke) stands still meanwhile.
		unfreezeTime = Mathf.Max (unfreezeTime, Time.unscaledTime + seconds);
		Time.timeScale = 0f;
	}

	void Update ()
	{
		if (frozen && Time.unscaledTime >= unfreezeTime)
		{
			frozen = false;
			Time.timeScale = previousTimeScale;
		}
	}
}
