/*
 * Each frame finds the colliders containing the object's position and takes the openness of those
 * carrying OpenArea, using their minimum or maximum, or defaultOpennessValue when there are none.
 * When that value changes, the overlay sprite tweens to a gradient color whose alpha also depends
 * on current speed, stays, then fades out. After that sequence plus lightUpdateDelay,
 * UpdateLightIntensity sets the two light sprites from the openness and plays a sound scaled by
 * how much the light grew. The pending fade and light update are cancelled and rescheduled on each
 * change, so in a quick series of changes they run only for the last one.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class OpenObject : MonoBehaviour {

    [Header("Settings")]
    public bool preferMaximumOpennessValue = false;
    public float defaultOpennessValue = 1.0f;

    [Header("OpennessOverlay Color")]
    public Gradient opennessColorGradient;

    [Header("OpennessOverlay Alpha")]
    public float speedAtMaxAlpha = 715.0f;
    public float speedAtMinAlpha = 0.0f;

    [Header("OpennessOverlay Transition")]
    public float transitionDuration = 0.1f;

    [Header("OpennessOverlay Staying")]
    public float overlayStayingDuration = 3.0f;
    public float fadeOutDuration = 4;
    Tweener fadeOutTweener;

    [Header("Light Settings")]
    public float lightMaxAlpha = 0.5f;
    public float lightTweenDuration = 0.5f;
    public Ease lightTweenEaseType;
    public float lightUpdateDelay = 0.5f;
    public GameObject lightTriggerSound;

    [Header("Dependencies")]
    public SpriteRenderer opennessOverlaySprite;
    public SpriteRenderer lightSpriteRenderer_1;
    public SpriteRenderer lightSpriteRenderer_2;
    Rigidbody2D selfRigidbody;

    Color currentOpennessColor;
    float currentSpeed;


    float currentOpennessValue = 1.0f;
    float lastOpennessValue = 1.0f;


    // Use this for initialization
    void Start () {
        selfRigidbody = GetComponent<Rigidbody2D>();
	}

    void FixedUpdate() {
        // Speed is sampled on the physics step from the Rigidbody2D fetched in Start, which must
        // exist.
        currentSpeed = selfRigidbody.velocity.magnitude;
    }
	
	// Update is called once per frame
	void Update () {
        // Resetting to the default every frame lets the value revert once the object leaves all
        // areas.
        currentOpennessValue = defaultOpennessValue;
        // A radius of 0 returns only the colliders that contain the point.
        Collider2D[] opennessObjects = Physics2D.OverlapCircleAll(transform.position, 0f);
        List<float> opennessValues = new List<float>();
        for (int i=0; i< opennessObjects.Length; i++) {
            if (opennessObjects[i].GetComponent<OpenArea>()) {
                opennessValues.Add(opennessObjects[i].GetComponent<OpenArea>().opennessValue);
            }
        }

        if (opennessValues.Count != 0) {
            if (preferMaximumOpennessValue) {
                currentOpennessValue = Mathf.Max(opennessValues.ToArray());
            } else {
                currentOpennessValue = Mathf.Min(opennessValues.ToArray());
            }
        }




        // Exact comparison with last frame's value; because lastOpennessValue starts at 1, a
        // defaultOpennessValue other than 1 also triggers this on the first frame.
        if (currentOpennessValue != lastOpennessValue) {

            currentOpennessColor = opennessColorGradient.Evaluate(currentOpennessValue);

            // The alpha is the gradient's own alpha times a speed factor computed by ImageOf from
            // the points (speedAtMaxAlpha, 1) and (speedAtMinAlpha, 0).
            float colorAlpha = HelperFunctions.ImageOf(currentSpeed, new Vector2(speedAtMaxAlpha, 1), new Vector2(speedAtMinAlpha, 0), true, 1) * currentOpennessColor.a;
            currentOpennessColor = new Color(currentOpennessColor.r, currentOpennessColor.g, currentOpennessColor.b, colorAlpha);
            opennessOverlaySprite.DOColor(currentOpennessColor, transitionDuration);

            // Killing without completing stops an earlier fade before it can fade out the new
            // color.
            fadeOutTweener.Kill(false);
            // The fade waits for the color tween and the stay; with the defaults it starts 0.1 + 3
            // = 3.1 s after the change and lasts 4 s.
            fadeOutTweener = opennessOverlaySprite.DOFade(0, fadeOutDuration).SetDelay(transitionDuration + overlayStayingDuration);
            CancelInvoke("UpdateLightIntensity");
            // With the defaults the light update runs 0.1 + 3 + 4 + 0.5 = 7.6 s after the change;
            // the method is invoked by its name as a string, so renaming it requires changing both
            // string calls.
            Invoke("UpdateLightIntensity", transitionDuration + overlayStayingDuration + fadeOutDuration + lightUpdateDelay);
        }
        lastOpennessValue = currentOpennessValue;
    }

    void UpdateLightIntensity() {
        // ImageOf gets the points (0, lightMaxAlpha) and (1, 0), so openness 0 maps to
        // lightMaxAlpha and openness 1 maps to 0.
        float currentLightTargetIntensity = HelperFunctions.ImageOf(currentOpennessValue, new Vector2(0, lightMaxAlpha), new Vector2(1, 0), true, lightMaxAlpha);
        float oldAlpha = lightSpriteRenderer_1.color.a;
        // Only an increase counts: if the light dims, the difference is 0.
        float oldAlphaDifference = Mathf.Max(0, currentLightTargetIntensity - oldAlpha);
        lightSpriteRenderer_1.color = new Color(lightSpriteRenderer_1.color.r, lightSpriteRenderer_1.color.g, lightSpriteRenderer_1.color.b, currentLightTargetIntensity);
        lightSpriteRenderer_2.color = new Color(lightSpriteRenderer_2.color.r, lightSpriteRenderer_2.color.g, lightSpriteRenderer_2.color.b, currentLightTargetIntensity);

        // Sprite Appearance/Disappearance
        if (currentLightTargetIntensity > 0) {
            lightSpriteRenderer_1.transform.DOScaleX(1, lightTweenDuration).SetEase(lightTweenEaseType);
            // The second sprite scales to -1, which mirrors it horizontally.
            lightSpriteRenderer_2.transform.DOScaleX(-1, lightTweenDuration).SetEase(lightTweenEaseType);
        } else {
            lightSpriteRenderer_1.transform.DOScaleX(0, lightTweenDuration).SetEase(lightTweenEaseType);
            lightSpriteRenderer_2.transform.DOScaleX(0, lightTweenDuration).SetEase(lightTweenEaseType);
        }

        // Setting Game Object Unvisibility
        if (currentLightTargetIntensity > 0) {
            // Active state follows the same intensity test as the scale tweens above.
            lightSpriteRenderer_1.gameObject.SetActive(true);
            lightSpriteRenderer_2.gameObject.SetActive(true);
        } else {
            lightSpriteRenderer_1.gameObject.SetActive(false);
            lightSpriteRenderer_2.gameObject.SetActive(false);
        }


        // The volume comes from the brightness gain, with points (0, 0) and (lightMaxAlpha, 1);
        // the sound is played by the name of the lightTriggerSound object, which MasterAudio uses
        // as the sound group name.
        float triggerVolume = HelperFunctions.ImageOf(oldAlphaDifference, new Vector2(0, 0), new Vector2(lightMaxAlpha, 1), true,1);
        MasterAudio.PlaySoundAndForget(lightTriggerSound.name, triggerVolume);
    }
}
