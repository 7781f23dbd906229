/*
 * Runs a list of steps, each after its own delay from Trigger. A step can fire a UnityEvent, play
 * a MasterAudio sound and shake the camera shaker found by name. Trigger schedules one Invoke per
 * entry, and each callback runs the entry at a shared counter and then advances it. Entries
 * therefore run in list order, each taking the time slot of the next callback to fire. For
 * example, delays [2, 1] play entry 0 at 1 s and entry 1 at 2 s.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class RepeatedEvent : MonoBehaviour
{
    public bool onStart;

    private Shaker camerasShaker;

    [System.Serializable]
    public class DelayedEventWithSound
    {
        public float delay;
        [Space(10)]
        public UnityEvent firedEvent;
        [Space(10)]
        public string sound_name;
        public float sound_volume = 1;
        public float sound_pitch = 1;
        [Space(10)]
        public float shake_intensity;
        public float shake_duration;
    }

    public List<DelayedEventWithSound> delayedEventsWithSound = new List<DelayedEventWithSound>();

   

    /// <summary>
    /// Counts the callbacks already run since the last Trigger; it is not tied to whose delay
    /// elapsed.
    /// </summary>
    private int index;

    void Start()
    {
        var camerasShakerObject = GameObject.Find("CamerasShaker");
        if (camerasShakerObject)
        {
            camerasShaker = camerasShakerObject.GetComponent<Shaker>();
        }

        if (onStart)
        {
            Trigger();
        }
    }


    public void Trigger()
    {
        // A new trigger drops the calls still pending from the last one.
        CancelInvoke("PlayEventAtIndex");
        index = 0;

        for (int i = 0; i < delayedEventsWithSound.Count; i++)
        {
            Invoke("PlayEventAtIndex", delayedEventsWithSound[i].delay);
        }
    }

    private void PlayEventAtIndex()
    {
        if (delayedEventsWithSound[index].firedEvent != null)
        {
            delayedEventsWithSound[index].firedEvent.Invoke();
        }

        // An empty sound name means the step plays no sound.
        if(delayedEventsWithSound[index].sound_name != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(delayedEventsWithSound[index].sound_name, delayedEventsWithSound[index].sound_volume, delayedEventsWithSound[index].sound_pitch);
        }

        // Shakes only if the shaker was found at Start and both intensity and duration are above
        // zero.
        if(camerasShaker && delayedEventsWithSound[index].shake_duration > 0 && delayedEventsWithSound[index].shake_intensity > 0)
        {
            camerasShaker.ShakeOrder(delayedEventsWithSound[index].shake_intensity, delayedEventsWithSound[index].shake_duration);
        }

        index++;
    }
}
