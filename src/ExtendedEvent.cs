using UnityEngine.Events;

/// <summary>
/// A parameterless UnityEvent that the inspector can show and wire.
/// </summary>
[System.Serializable]
public class ExtendedEvent : UnityEvent
{
}
