/*
 * Exposes Unity lifecycle callbacks as inspector-assigned UnityEvents, so each one fires its
 * listeners when the matching message arrives, plus a list of custom events fired by index through
 * CallEvent.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Events;

public class EventCaller : MonoBehaviour
{
	public UnityEvent awake;
	public UnityEvent start;

	public UnityEvent onEnable;

	[Space (25)]
	public UnityEvent update;
	public UnityEvent fixedUpdate;
	public UnityEvent lateUpdate;

	[Space (25)]
	public UnityEvent onDisable;
	public UnityEvent onDestroy;

	[Space (25)]
	public List <UnityEvent> customEvents = new List <UnityEvent> ();

	private bool applicationIsQuitting;

	private void Awake ()
	{
		if (awake != null)
		{
			awake.Invoke ();
		}
	}

	// Use this for initialization
	void Start ()
	{
		if (start != null)
		{
			start.Invoke ();
		}
	}

	void OnEnable ()
	{
		if (onEnable != null)
		{
			onEnable.Invoke ();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (update != null)
		{
			update.Invoke ();
		}
	}

	void FixedUpdate ()
	{
		if (fixedUpdate != null)
		{
			fixedUpdate.Invoke ();
		}
	}

	void LateUpdate ()
	{
		if (lateUpdate != null)
		{
			lateUpdate.Invoke ();
		}
	}

	void OnDisable ()
	{
		if (onDisable != null)
		{
			onDisable.Invoke ();
		}
	}

	private void OnDestroy ()
	{
		// OnApplicationQuit runs before objects are destroyed at shutdown, so this flag keeps
		// onDestroy listeners from firing while the application quits.
		if (!applicationIsQuitting && onDestroy != null)
		{
			onDestroy.Invoke ();
		}
	}

	private void OnApplicationQuit ()
	{
		applicationIsQuitting = true;
	}
	
	public void CallEvent (int index)
	{
		// Indexes at or past the list's count are ignored.
		if (index < customEvents.Count)
			customEvents [index].Invoke ();
	}
}
