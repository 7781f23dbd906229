using UnityEngine;

/// <summary>
/// Maths, screen and logging helpers shared by the game's scripts. Angles are in degrees unless
/// the name says radians.
/// </summary>
public static class HelperFunctions
{
	/// <summary>
	/// The value at x on the line through a and b, then clamped to max and min where asked. For
	/// example, the line through (0,1) and (100,0) gives 0.75 at 25.
	/// </summary>
	public static float ImageOf (float x, Vector2 a, Vector2 b, bool clampMax = false, float max = 0, bool clampMin = false, float min = 0)
	{
		float y = a.y + (x - a.x) * (b.y - a.y) / (b.x - a.x);
		if (clampMax && y > max)
			y = max;
		if (clampMin && y < min)
			y = min;
		return y;
	}

	public static float RadToDeg (float radians)
	{
		return radians / Mathf.Deg2Rad;
	}

	public static float DegToRad (float degrees)
	{
		return degrees * Mathf.Deg2Rad;
	}

	/// <summary>
	/// Brings any angle into [0, 360), e.g. -90 gives 270 and 450 gives 90.
	/// </summary>
	public static float UnifyAngle (float angle)
	{
		angle %= 360f;
		if (angle < 0f)
			angle += 360f;
		return angle;
	}

	/// <summary>
	/// The direction of the vector, in (-180, 180].
	/// </summary>
	public static float GetAngle (Vector2 vector)
	{
		return RadToDeg (Mathf.Atan2 (vector.y, vector.x));
	}

	/// <summary>
	/// The unit vector pointing at the angle.
	/// </summary>
	public static Vector2 GetVector (float angle)
	{
		return new Vector2 (Mathf.Cos (DegToRad (angle)), Mathf.Sin (DegToRad (angle)));
	}

	/// <summary>
	/// The screen in pixels, or with worldUnits its size on the z = 0 plane as the main
	/// (perspective) camera sees it.
	/// </summary>
	public static Vector2 GetNativeScreenSize (bool worldUnits)
	{
		if (!worldUnits)
			return new Vector2 (Screen.width, Screen.height);
		Camera camera = Camera.main;
		float height = 2f * Mathf.Abs (camera.transform.position.z) * (float)System.Math.Tan (DegToRad (camera.fieldOfView) / 2f);
		return new Vector2 (height * camera.aspect, height);
	}

	/// <summary>
	/// The curve's value at a uniform random point of [0, 1], so the curve shapes the spread.
	/// </summary>
	public static float WeightedRand (AnimationCurve curve)
	{
		return curve.Evaluate (Random.Range (0f, 1f));
	}

	public static void Log (object value)
	{
		Debug.Log (value);
	}
}
