/*
 * Wraps MasterAudio playback for this object and keeps the result of the last PlaySound or
 * PlaySound_withFade. Later fade, pause and destroy calls act on that variation. Fades are DOTween
 * tweens on the variation's AudioSource and share the duration, ease and delay fields. The fade-in
 * sets volume to 0, and pitch too when pitchFading is on, then tweens them to their destinations.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class SoundPlayer : MonoBehaviour
{
    [Header("Fade Settings")]
    public float fade_destination = 1;
    public float fade_duration = 1;
    public Ease fade_easeType = Ease.OutQuad;

    public float pitchFade_destination = 1;

    public float fade_delay;

    [Space(5)]
    public bool pitchFading;

    /// <summary>
    /// Null until PlaySound or PlaySound_withFade runs; the pause and fade methods act on whatever
    /// this last held.
    /// </summary>
    private PlaySoundResult currentSoundState = null;
    private Tweener volumeFade_tweener = null;
    private Tweener pitchFade_tweener = null;
    // True if application is quitting
    private bool applicationIsQuitting = false;

    public void PlaySound(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            currentSoundState = MasterAudio.PlaySound(soundGroupName);
        }
    }
    /// <summary>
    /// Leaves currentSoundState untouched, so later fades or pauses still target the earlier sound.
    /// </summary>
    public void PlaySound_withoutAlloc(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            MasterAudio.PlaySound(soundGroupName);
        }
    }

    public void PauseSound(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            MasterAudio.PauseSoundGroup(soundGroupName);
        }
    }

    public void PlaySound_withFade(string soundGroupName)
    {
        if (soundGroupName != string.Empty)
        {
            // Kill(true) completes the old fades (a pause-on-complete included) before the new
            // sound is played, so they can neither pause it nor overwrite its start values.
            volumeFade_tweener.Kill(true);
            pitchFade_tweener.Kill(true);
            currentSoundState = MasterAudio.PlaySound(soundGroupName);
            // Silenced at once, so the sound is inaudible for fade_delay and then rises to
            // fade_destination.
            currentSoundState.ActingVariation.VarAudio.volume = 0;
            volumeFade_tweener = currentSoundState.ActingVariation.VarAudio.DOFade(fade_destination, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);

            if (pitchFading)
            {
                currentSoundState.ActingVariation.VarAudio.pitch = 0;

                // Uses the same duration, ease and delay as the volume fade, so both reach their
                // destinations together.
                pitchFade_tweener = currentSoundState.ActingVariation.VarAudio.DOPitch(pitchFade_destination, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);
            }
        }
    }
    
    public void PauseCurrentSound_withFade()
    {
        if (currentSoundState != null)
        {
            volumeFade_tweener.Kill(true);
            // Fades volume (and pitch) to 0, then pauses the variation.
            volumeFade_tweener = currentSoundState.ActingVariation.VarAudio.DOFade(0, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay).OnComplete(PauseCurrentSound);

            if (pitchFading)
            {
                // The pitch fade is only killed and replaced when pitchFading is on; otherwise the
                // pitch stays where it was.
                pitchFade_tweener.Kill(true);
                pitchFade_tweener = currentSoundState.ActingVariation.VarAudio.DOPitch(0, fade_duration).SetEase(fade_easeType).SetDelay(fade_delay);
            }
        }
    }

    public void PauseCurrentSound()
    {
        if (currentSoundState != null)
        {
            currentSoundState.ActingVariation.Pause();
        }
    }

    public void FadeCurrentSoundToVOlume(float requestedVolume)
    {
        // Needs a sound from PlaySound or PlaySound_withFade first. The tween is not stored and
        // takes no delay, so the other fade methods do not kill it.
        currentSoundState.ActingVariation.VarAudio.DOFade(requestedVolume, fade_duration).SetEase(fade_easeType);
    }


    void OnDestroy()
    {
        // Stops the variation when this object goes away during play, but not on application quit,
        // and only if it is still playing.
        if (!applicationIsQuitting && currentSoundState != null && currentSoundState.ActingVariation.IsPlaying)
        {
            currentSoundState.ActingVariation.Stop();
        }
    }
    void OnApplicationQuit()
    {
        applicationIsQuitting = true;
    }
}
