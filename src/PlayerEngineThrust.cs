/*
 * Turns an engine thrust effect on and off. Enable activates the accumulator, scales the tweened
 * objects up, starts an endless camera shake and plays the enable and idle sounds. Disable scales
 * the objects down, stops the shake, fades the idle sound and lowers its pitch, and hides the
 * accumulator after disable_duration through Invoke. thrustEnabled makes a repeated Enable or
 * Disable skip these effects. The other methods pause, resume and fade the single idle sound held
 * in engineIdle_SoundState, saving its volume before each fade-out for FadeInEngineIdleSound.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class PlayerEngineThrust : MonoBehaviour
{
    public GameObject accumulator;

    [Header("Enable Tween")]
    public float enable_duration;
    public Ease enable_easeType;

    [Header("Disable Tween")]
    public float disable_duration;
    public Ease disable_easeType;

    [Header("Enable ScreenShake Settings")]
    public Shaker camerasShaker;
    public float shakeIntensity;

    [Header("Audio Settings")]
    public GameObject engineEnable_soundGroup;
    public GameObject engineIdle_soundGroup;
    public GameObject engineDisable_soundGroup;
    PlaySoundResult engineIdle_SoundState;
    Tweener engineIdleSoundFade_tweener;
    float engineIdleSound_initialVolume;
    public float engineDisable_idleSoundFadeOutDuration = 1.5f;

    [Header("Tweens Main Dependencies")]
    public List <GameObject> tweenedObjects_1 = new List<GameObject>();
    public List <GameObject> tweenedObjects_2 = new List<GameObject>();


    bool thrustEnabled;

    public void Enable(bool withEnableSound = true, bool withIdleSound = true)
    {
        // A disable still waiting for DisableAccumulator is cancelled and, as its flag is off, the
        // flames, shake and sounds play again; while thrust is on, only the flag is set.
        CancelInvoke("DisableAccumulator");
        // Thrust counts as on only while the accumulator is active, so an Enable after
        // DisableAccumulator has run replays the effects.
        thrustEnabled = thrustEnabled && accumulator.activeInHierarchy;
        if(thrustEnabled == false)
        {
            accumulator.SetActive(true);
            for(int i=0; i<tweenedObjects_1.Count ; i++)
            {
                tweenedObjects_1[i].transform.DOScale(Vector2.one, enable_duration).SetEase(enable_easeType);
            }
            for (int i = 0; i < tweenedObjects_2.Count; i++)
            {
                tweenedObjects_2[i].transform.DOScale(Vector2.one, enable_duration).SetEase(enable_easeType);
            }
            // Mathf.Infinity keeps the shake going until Disable calls StopShaking.
            camerasShaker.ShakeOrder(shakeIntensity, Mathf.Infinity);

            // The idle sound is nested under this check, so without engineEnable_soundGroup no
            // idle sound starts here either.
            if(engineEnable_soundGroup)
            {
                if(withEnableSound)
                {
                    MasterAudio.PlaySoundAndForget(engineEnable_soundGroup.name);
                }
                
                if(engineIdle_soundGroup && withIdleSound)
                {
                    // Each pass through here starts a new idle instance and replaces the stored
                    // reference.
                    engineIdle_SoundState = MasterAudio.PlaySound(engineIdle_soundGroup.name, 1, null, 0, null, false, false);
                }
                
            }
        }

        thrustEnabled = true;
    }

    public void Disable()
    {
        if(thrustEnabled)
        {
            for (int i = 0; i < tweenedObjects_1.Count; i++)
            {
                tweenedObjects_1[i].transform.DOScale(Vector2.zero, disable_duration).SetEase(disable_easeType);
            }
            for (int i = 0; i < tweenedObjects_2.Count; i++)
            {
                // The second list collapses only in height to (1,0) and keeps its width, while the
                // first list shrinks to zero.
                tweenedObjects_2[i].transform.DOScale(new Vector2(1, 0), disable_duration).SetEase(disable_easeType);
            }
            // The accumulator stays active until the shrink tweens end, unless a later Enable
            // cancels this.
            Invoke("DisableAccumulator", disable_duration);
            camerasShaker.StopShaking();

            if(engineDisable_soundGroup)
            {
                MasterAudio.PlaySoundAndForget(engineDisable_soundGroup.name);

                if(engineIdle_soundGroup && engineIdle_SoundState != null)
                {
                    engineIdleSoundFade_tweener.Kill();
                    // Any running idle fade is killed first so that two tweens do not drive the
                    // same volume.
                    engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0,engineDisable_idleSoundFadeOutDuration).SetEase(Ease.InOutQuad);
                    // Read right after the tween is created, before it has updated, so this stores
                    // the volume from before the fade.
                    engineIdleSound_initialVolume = engineIdle_SoundState.ActingVariation.VarAudio.volume;
                    engineIdle_SoundState.ActingVariation.VarAudio.DOPitch(0, engineDisable_idleSoundFadeOutDuration).SetEase(Ease.InOutQuad);
                    Invoke("PauseEngineIdleSound",engineDisable_idleSoundFadeOutDuration);
                }
            }

            thrustEnabled = false;
        }
    }

    void DisableAccumulator()
    {
        accumulator.SetActive(false);
    }

    public void FadeInEngineIdleSoundDelayed(float delay)
    {
        Invoke("FadeInEngineIdleSound",delay);
    }



    public void PlayEngineIdleSound()
    {
        if(engineIdle_soundGroup)
        {
            if(engineIdle_SoundState !=null)
            {
                engineIdle_SoundState.ActingVariation.VarAudio.DOTogglePause();
                engineIdle_SoundState.ActingVariation.VarAudio.UnPause();
            }
            else
            {
                engineIdle_SoundState = MasterAudio.PlaySound(engineIdle_soundGroup.name, 1, null, 0, null, false, false);
            }
        }
    }

    public void FadeOutEngineIdleSoundWithPausing(float fadeOutDuration = -1)
    {
        if(engineIdle_soundGroup)
        {
            float fadeOut = fadeOutDuration;
            // -1 selects engineDisable_idleSoundFadeOutDuration; any other value, 0 included, is
            // used as given.
            if(fadeOutDuration == -1)
            {
                fadeOut = engineDisable_idleSoundFadeOutDuration;
            }

            engineIdleSoundFade_tweener.Kill();
            // Unlike Disable, this fade leaves the pitch unchanged.
            engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0,fadeOut).SetEase(Ease.InOutQuad);
            engineIdleSound_initialVolume = engineIdle_SoundState.ActingVariation.VarAudio.volume;
            Invoke("PauseEngineIdleSound",fadeOut);
        }
    }

    void PauseEngineIdleSound()
    {
        engineIdle_SoundState.ActingVariation.Pause();
    }

    /// <summary>
    /// Same fade as the pausing version, but the sound keeps playing at zero volume.
    /// </summary>
    public void FadeOutEngineIdleSound(float fadeOutDuration = -1)
    {
        if(engineIdle_soundGroup)
        {
            float fadeOut = fadeOutDuration;
            if(fadeOutDuration == -1)
            {
                fadeOut = engineDisable_idleSoundFadeOutDuration;
            }

            engineIdleSoundFade_tweener.Kill();
            engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(0,fadeOut).SetEase(Ease.InOutQuad);
            engineIdleSound_initialVolume = engineIdle_SoundState.ActingVariation.VarAudio.volume;
        }
    }

    /// <summary>
    /// Fades back to the volume saved by the last fade-out; pitch is not touched.
    /// </summary>
    public void FadeInEngineIdleSound()
    {
        engineIdleSoundFade_tweener.Kill();
        engineIdleSoundFade_tweener = engineIdle_SoundState.ActingVariation.VarAudio.DOFade(engineIdleSound_initialVolume,engineDisable_idleSoundFadeOutDuration).SetEase(Ease.InOutQuad);
    }

}
