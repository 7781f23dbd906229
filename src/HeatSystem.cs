/*
 * Tracks heat for the gunner set through SetGunner and shows it as sprite colour, overlay colour
 * and a pitched heat sound. Update does nothing until that gunner is set. AlterHeat raises heat.
 * Once shooting has stopped for coolingDownDelay seconds, Update sets the target heat to zero, so
 * heat falls at coolingDownSpeed per second. Reaching overheatValue enters overheat mode: the
 * gunner becomes vulnerable, explosions spawn, and the colour flashes until heat is back at zero.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using DarkTonic.MasterAudio;


public class HeatSystem : MonoBehaviour
{
    public Gradient colorHeatGradient;
    public float coolingDownSpeed = 10.0f;
    public float coolingDownDelay = 2.0f;

    public float overheatValue = 110.0f;
    public float overheatColorFlashingDuration;
    public Ease overheatFlashingTweenEaseType;

    public GameObject cooledDownEffect;
    public GameObject overheatExplosion;
    public int overheatExplosionsNumber;
    public float overheatExplosionsExtent;

    public SpriteRenderer heatOverlay_SP;
    public Gradient heatOverlay_gradient;


    public GameObject overheatExplosion_Sound;
    public GameObject cooledDown_Sound;
    public GameObject overheated_Sound;
    public GameObject heatSound;
    public float maxHeatPitch = 3;
    PlaySoundResult heatSoundState;
    PlaySoundResult overheatSoundState;
    bool heatSoundFadingOut;


    float currentHeat;
    float destinationHeat;
    /// <summary>
    /// overheatMode lasts from reaching overheatValue until heat is back at zero. hasOverheated is
    /// true only in the frame that mode began, because Update clears it first each frame.
    /// </summary>
    bool overheatMode;
    bool hasOverheated;
    bool cooledDown = true;
    /// <summary>
    /// Makes stopping fire, or staying vulnerable, arm the cool-down delay only once. A shot while
    /// not vulnerable, or a finished cool-down, clears it.
    /// </summary>
    bool orderedCoolDown;
    float timeSinceLastShot;
    bool endedShooting;
    Tweener overheatColorFlashingTweener;
    float heatColorFactor;

    PlayerGunner playerGunner;


    SpriteRenderer selfSpriteRenderer;
    TemporaryObjectsCreator temporaryObjectsCreator;
    

    void Start()
    {
        selfSpriteRenderer = GetComponent<SpriteRenderer>();
        temporaryObjectsCreator = GameObject.Find("Systems").GetComponent<TemporaryObjectsCreator>();

        // The heat loop starts silent and at pitch zero; Update then drives both values from the
        // heat.
        heatSoundState = MasterAudio.PlaySound(heatSound.name, 1, null, 0, null, false, false);
        heatSoundState.ActingVariation.VarAudio.volume = 0;
        heatSoundState.ActingVariation.VarAudio.pitch = 0;
    }



    void Update()
    {
        if(playerGunner)
        {
            float pitch = HelperFunctions.ImageOf(GetHeat(),new Vector2(0,1),new Vector2(overheatValue,maxHeatPitch),true,maxHeatPitch,true,0);
            float volume = HelperFunctions.ImageOf(GetHeat(),new Vector2(0,0),new Vector2(overheatValue,1),true,1,true,0);

            // After FadeOutHeatSound the heat loop is left to its fade. The overheat loop is still
            // set every frame, at half volume.
            if(heatSoundState !=null && heatSoundFadingOut == false)
            {
                heatSoundState.ActingVariation.VarAudio.pitch = pitch;
                heatSoundState.ActingVariation.VarAudio.volume = volume;
            }

            if(overheatSoundState !=null)
            {
                overheatSoundState.ActingVariation.VarAudio.pitch = pitch;
                overheatSoundState.ActingVariation.VarAudio.volume = volume/2;
            }
        

            hasOverheated = false;
            if(endedShooting)
            {
                timeSinceLastShot += Time.deltaTime;
            }

            if(playerGunner.BeganShooting(PlayerGunner.ShootState.HasShotBullet) || playerGunner.IsShooting(PlayerGunner.ShootState.HasShotBullet))
            {
                if(playerGunner.isVulnerable == false)
                {
                    timeSinceLastShot = 0;
                    orderedCoolDown = false;
                }
            }
            if(playerGunner.EndedShooting(PlayerGunner.ShootState.IsCurrentlyShooting) || playerGunner.isVulnerable == true)
            {
                if(orderedCoolDown == false)
                {
                    endedShooting = true;
                    orderedCoolDown = true;
                }
            }
            // With coolingDownDelay 2, cooling starts on the first frame that comes more than 2
            // seconds after shooting stopped.
            if(endedShooting == true && timeSinceLastShot > coolingDownDelay)
            {
                endedShooting = false;
                timeSinceLastShot = 0;

                StartCoolingDown();
            }
            
            // Heat only falls here. AlterHeat keeps the target equal to the heat, so nothing falls
            // until StartCoolingDown sets the target to 0. With coolingDownSpeed 10, heat 110
            // needs 11 seconds to reach 0.
            if(currentHeat > destinationHeat)
            {
                currentHeat = Mathf.MoveTowards(currentHeat, destinationHeat, coolingDownSpeed * Time.deltaTime);
            }

            if(IsOverheated() == false)
            {
                // Uses the pair (0,0)-(100,1), so the colour does not depend on overheatValue.
                // While overheated, the flash tween drives this factor instead.
                heatColorFactor = HelperFunctions.ImageOf(GetHeat(),new Vector2(0,0),new Vector2(100,1),true,100,true,0);
            }

            if(GetHeat() >= overheatValue && overheatMode == false)
            {
                overheatMode = true;
                hasOverheated = true;
                playerGunner.isVulnerable = true;

                // Loops of -1 with Yoyo swing the factor between its current value and 0 until the
                // tween is killed when heat reaches zero.
                overheatColorFlashingTweener = DOTween.To(()=> heatColorFactor,x => heatColorFactor = x,0,overheatColorFlashingDuration).SetLoops(-1,LoopType.Yoyo).SetEase(overheatFlashingTweenEaseType);
                for(int instanceNumberIndex = 0; instanceNumberIndex < overheatExplosionsNumber; instanceNumberIndex++)
                {
                    Vector2 randomPositionChange = overheatExplosionsExtent * UnityEngine.Random.insideUnitCircle;
                    temporaryObjectsCreator.Create(overheatExplosion, new Vector2(transform.position.x,transform.position.y) + randomPositionChange, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0);
                }

                MasterAudio.PlaySoundAndForget(overheatExplosion_Sound.name);
                overheatSoundState = MasterAudio.PlaySound(overheated_Sound.name, 1, null, 0, null, false, false);
            }
           
            if(GetHeat() <= 0)
            {
                if(overheatMode)
                {
                    overheatMode = false;
                    playerGunner.isVulnerable = false;
                    overheatColorFlashingTweener.Kill(true);
                }

                // StartCoolingDown cleared cooledDown, so the effect and sound play once per
                // cool-down.
                if(cooledDown == false)
                {
                    cooledDown = true;
                    orderedCoolDown = false;

                    temporaryObjectsCreator.Create(cooledDownEffect, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.CustomTime, 2);

                    MasterAudio.PlaySoundAndForget(cooledDown_Sound.name);
                    MasterAudio.PauseSoundGroup(overheated_Sound.name);
                }
            }

            Color fullColor = colorHeatGradient.Evaluate(heatColorFactor);
            // The sprite keeps its own alpha, while the overlay takes the gradient's full colour,
            // alpha included.
            selfSpriteRenderer.color = new Color(fullColor.r,fullColor.g,fullColor.b,selfSpriteRenderer.color.a);
            heatOverlay_SP.color = heatOverlay_gradient.Evaluate(heatColorFactor);
        }
    }



    void StartCoolingDown()
    {
        destinationHeat = 0;
        cooledDown = false;
    }

    public void AlterHeat(float additionalHeat)
    {
        currentHeat += additionalHeat;
        // Moving the target along with the heat stops any cool-down that is in progress.
        destinationHeat = currentHeat;
    }

    public float GetHeat()
    {
        return currentHeat;
    }

    public void SetGunner(PlayerGunner requestedGunner)
    {
        playerGunner = requestedGunner;
    }

    public bool IsOverheated()
    {
        return overheatMode;
    }

    public bool HasOverheated()
    {
        return hasOverheated;
    }

    public void FadeOutHeatSound(float fadeOutDuration)
    {
        if(heatSoundState != null)
        {
            heatSoundState.ActingVariation.FadeOutNow(fadeOutDuration);
        }

        if(overheatSoundState != null)
        {
            overheatSoundState.ActingVariation.FadeOutNow(fadeOutDuration);
        }
        // No method in this class clears this flag.
        heatSoundFadingOut = true;
    }
}
