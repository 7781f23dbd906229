// Stand-in for the camera image effects (Colorful Glitch, Negative, Grayscale; Kvant Tunnel; the ripple effect): they hold what the code sets and draw nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Colorful
{
	public class Glitch : MonoBehaviour { }

	public class Negative : MonoBehaviour { }

	public class Grayscale : MonoBehaviour { }
}

namespace Kvant
{
	public class Tunnel : MonoBehaviour
	{
		public float offset;
		public Vector2 noiseOffset;
	}
}

public class RippleEffect : MonoBehaviour
{
	public List<Vector2> ripples = new List<Vector2> ();

	public void EmitRipple (Vector2 position)
	{
		ripples.Add (position);
	}
}
