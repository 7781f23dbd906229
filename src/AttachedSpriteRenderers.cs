/*
 * Mirrors chosen color channels of this object's SpriteRenderer onto the renderers in attached_SP
 * and, optionally, onto every SpriteRenderer below this transform, but only on frames when the own
 * color has changed. Start caches the own renderer and, unless runtime checking is on, the child
 * renderers once; Update rescans the children whenever the direct child count differs from the
 * last count seen.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttachedSpriteRenderers : MonoBehaviour
{
	[Header ("Dependencies")]
	public List <SpriteRenderer> attached_SP = new List <SpriteRenderer> ();

	[Header ("Color Channels")]
	public bool r = true;
	public bool g = true;
	public bool b = true;
	public bool a = true;

	[Header ("Children SpriteRenderers")]
	public bool includeChildren = false;
	public bool checkChildrenInRuntime = false;

	private SpriteRenderer[] children_SP;
	private int lastChildrenCount;

	private SpriteRenderer self_SP;

	private Color currentColor;
	private Color lastColor;
	
	// Use this for initialization
	void Start ()
	{
		self_SP = GetComponent <SpriteRenderer> ();
	
		// The scanned array also holds this object's own renderer, since GetComponentsInChildren
		// includes the object itself.
		if (includeChildren && !checkChildrenInRuntime)
		{
			children_SP = transform.GetComponentsInChildren <SpriteRenderer> ();
		}

		lastColor = self_SP.color;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// lastChildrenCount starts at 0, so with no children the scan never runs and children_SP
		// stays null, which the loop below guards against.
		if (includeChildren && checkChildrenInRuntime && lastChildrenCount != transform.childCount)
		{
			children_SP = transform.GetComponentsInChildren <SpriteRenderer> ();
			lastChildrenCount = transform.childCount;
		}

		currentColor = self_SP.color;

		// lastColor is taken in Start, so the starting color is never pushed; propagation begins
		// with the first change.
		if (currentColor != lastColor)
		{
			// Here we go already....
			for (int i = 0; i < attached_SP.Count; i ++)
			{
				Color attachedColor = attached_SP [i].color;

				// Each set flag replaces one channel, e.g. with only r and a set, own (1,0,0,0.5)
				// over attached (0.2,0.3,0.4,1) gives (1,0.3,0.4,0.5).
				if (r)
					attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);

				if (g)
					attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);

				if (b)
					attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);

				if (a)
					attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);

				attached_SP [i].color = attachedColor;
			}

			if (includeChildren && children_SP != null)
			{
				for (int i = 0; i < children_SP.Length; i ++)
				{
					Color attachedColor = children_SP [i].color;
					
					if (r)
						attachedColor = new Color (currentColor.r, attachedColor.g, attachedColor.b, attachedColor.a);
					
					if (g)
						attachedColor = new Color (attachedColor.r, currentColor.g, attachedColor.b, attachedColor.a);
					
					if (b)
						attachedColor = new Color (attachedColor.r, attachedColor.g, currentColor.b, attachedColor.a);
					
					if (a)
						attachedColor = new Color (attachedColor.r, attachedColor.g, attachedColor.b, currentColor.a);
					
					children_SP [i].color = attachedColor;
				}
			}
		}

		lastColor = currentColor;
	}
}
