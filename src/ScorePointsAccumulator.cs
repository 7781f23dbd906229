/*
 * Keeps a running score and animates the on-screen score text with DOTween tweens and Unity Invoke
 * timers. IncrementScore is the entry point for each point. It adds the point's multiplier, spawns
 * a matching effect at the player, shakes, scrambles and pulses the text, and moves a four-stage
 * state machine forward. The private timer callbacks then carry the text from Appearing to
 * Appeared, Disappearing and back to Disappeared. These callbacks share the state field and the
 * three scale, move and color tweens. ShowFinalScore cancels the pending timers and plays a
 * one-off final presentation, then passes the total to the high score manager.
 */
using UnityEngine;
using System.Collections.Generic;
using Specs;
using DarkTonic.MasterAudio;
using DG.Tweening.Core;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ScorePointsAccumulator : MonoBehaviour
{
    /// <summary>
    /// Stages of the text's visibility cycle. Disappeared is the first member, so it is also the
    /// starting value of scoreTextTweenState.
    /// </summary>
    public enum ScoreTextTweenState
    {
        Disappeared,
        Appearing,
        Appeared,
        Disappearing
    }

    /// <summary>
    /// Indexed by multiplier minus one, so a multiplier of 3 picks element 2. The list needs an
    /// entry for every multiplier a ScorePointController can return, or the lookup in
    /// IncrementScore throws.
    /// </summary>
    public List<GameObject> scoreEarned_effectPrefabs = new List<GameObject>();

    [Header("Dependencies")]
    public GameObject player;
    public GameObject scorePointsEffectsAccumulator;
    public TemporaryObjectsCreator temporaryObjectsCreator;

    [Header("Text Settings")]
    public Text scorePoints_text;
    public GameObject scorePoints_textMover;
    /// <summary>
    /// Written by IncrementScore and the three timer callbacks, and read only by IncrementScore to
    /// pick how a new point affects the text.
    /// </summary>
    private ScoreTextTweenState scoreTextTweenState;

    [Header("Text Appear Tween")]
    public float textAppearScaleTween_Ydestination;
    public Vector2 textAppearMovementTween_destination;
    public Color textAppearColorTween_destination;
    public float textAppearTween_duration;
    public Ease textAppearTween_easeType;

    /// <summary>
    /// Seconds the text holds in the Appeared state before the disappear tween starts. Each new
    /// point during Appeared restarts this wait.
    /// </summary>
    public float textDisappearDelay = 1.0f;
    [Header("Text Disappear Tween")]
    public float textDisappearScaleTween_Ydestination = 0;
    public Vector2 textDisappearMovementTween_destination;
    public Color textDisappearColorTween_destination;
    public float textDisappearTween_duration;
    public Ease textDisappearTween_easeType;

    /// <summary>
    /// These three tweens are reassigned by whichever stage runs next. The previous ones are killed
    /// first so two tweens never drive the same property.
    /// </summary>
    Tweener textChanged_scaleTween;
    Tweener textChanged_movementTween;
    Tweener textChanged_colorTween;

    [Header("Text Outline Color Gradient Tween")]
    public List<TextOutlineColorGradientTween> scoreTextOutlineColorGradientTween = new List<TextOutlineColorGradientTween>();

    [Header("Text Changed Horizontal Scale Tween")]
    public float textChangedHorizontalScaleTween_Xdestination;
    public float textChangedHorizontalScaleTween_duration;
    public Ease textChangeHorizontalScaleTweend_easeType;
    /// <summary>
    /// Killed with completion before each new pulse. After two yoyo loops, completing it leaves the
    /// X scale back at its starting width.
    /// </summary>
    Tweener textChangedHorizontalScale_tween;

    [Header("Text Changed Scrambling Tween")]
    public float textChangedScrambleTween_duration;
    public Ease textChangedScrambleTween_easeType;
    public string textChangedScrambleTween_scrambleText;
    /// <summary>
    /// Non-null only while a scramble is running. TextChanged_FinishScrambling clears it so the
    /// next point builds a fresh tween.
    /// </summary>
    Tweener textChangedScramble_tween;

    [Header("Text Changed Shake")]
    public Shaker textShaker;

    public float textChanged_shakeTime = 0.05f;
    public float textChanged_shakeIntensity_min = 0.05f,
    textChanged_shakeIntensity_max = 0.2f;
    /// <summary>
    /// Passed to HelperFunctions.ImageOf as the accumulated-point count paired with the maximum
    /// shake intensity.
    /// </summary>
    public long textChanged_accumulatedScoreAtMaxIntensity = 10;

    [Header("High Score")]
    public HighScoreManager highScoreManager;
    public TextColorGradientTween scoreText_textColorGradientTween;

    [Header("Show Final Score Settings")]
    public float showFinalScoreTween_duration;
    public Ease showFinalScoreScaleTween_easeType;

    [Space(10)]
    public Outline scoreTextOutline;
    public TextOutlineColorGradientTween textOutlineColorTween_finalScore,
    textOutlineColorTween_finalScore_highScore;

    [Space(10)]
    public Vector2 showFinalScoreScaleTween_initialPosition;
    public Vector2 showFinalScoreMovementTween_destination;
    public Vector2 showFinalScoreScaleTween_initialScale;

    [Space(10)]
    public Vector2 showFinalScoreMovementTween_highScoreDestination;

    [Space(10)]
    public float showFinalScore_shakeIntensity;
    public float showFinalScore_delay = 1;


    /// <summary>
    /// Looked up by name in Start. If nothing is named Canvas it stays null and the re-enable
    /// checks are skipped.
    /// </summary>
    private Canvas canvas;


    /// <summary>
    /// Sum of multipliers, which is the score shown and registered.
    /// </summary>
    private long scorePoints = 0;
    /// <summary>
    /// Counts calls, not multipliers, since the text last fully disappeared, and it drives the
    /// shake strength. For example, points with multipliers 2, 1 and 3 give scorePoints 6 but
    /// accumulatedScorePoints 3.
    /// </summary>
    long accumulatedScorePoints = 0;

    void Start()
    {
        if (scorePoints_text)
        {
            scorePoints_text.text = scorePoints.ToString();
            // Collapses the Y scale to the disappear target so the text starts hidden, matching
            // the Disappeared state.
            scorePoints_text.rectTransform.localScale = new Vector3(
                scorePoints_text.rectTransform.localScale.x,
                textDisappearScaleTween_Ydestination,
                scorePoints_text.rectTransform.localScale.z);
        }

        GameObject canvasObject = GameObject.Find("Canvas");
        if (canvasObject)
        {
            canvas = canvasObject.GetComponent<Canvas>();
        }
    }

    /// <summary>
    /// A null controller counts as multiplier 1, with no sound, no trail handling and nothing
    /// destroyed.
    /// </summary>
    public void IncrementScore(ScorePointController scorePointController)
    {
        if (canvas)
        {
            if (!canvas.enabled)
            {
                canvas.enabled = true;
            }
        }

        int scorePointControllerMult = 1;
        if (scorePointController != null)
        {
            scorePointControllerMult = scorePointController.GetMultiplier();
        }

        scorePoints += scorePointControllerMult;
        accumulatedScorePoints++;

        // The effect uses the player's position and z rotation. It is then parented under
        // scorePointsEffectsAccumulator.
        Transform temporaryScorePointEffect = (
            temporaryObjectsCreator.Create(scoreEarned_effectPrefabs[scorePointControllerMult - 1],
        player.transform.position,
        player.transform.eulerAngles.z,
        TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1).transform
        );
        temporaryScorePointEffect.parent = scorePointsEffectsAccumulator.transform;

        if (scorePointController != null && scorePointController.scoreEarned_sound != string.Empty)
        {
            MasterAudio.PlaySoundAndForget(scorePointController.scoreEarned_sound);
        }

        if (scorePointController != null)
        {
            // The trail is unparented before the controller is destroyed so it survives the
            // destruction. Its DestroyAfterTime component is turned on to remove it later.
            Transform scorePointTrail = scorePointController.transform.FindChild("ScorePointTrail");
            if (scorePointTrail)
            {
                scorePointTrail.parent = null;
                scorePointTrail.GetComponent<DestroyAfterTime>().enabled = true;
            }
            Destroy(scorePointController.gameObject);
        }
        if (scorePoints_text.text != null)
        {
            scorePoints_text.text = scorePoints.ToString();
        }

        // Shake strength grows with the number of points in the current burst. The min and max
        // intensities are also passed as the clamp values for the mapping.
        float textChanged_shakeIntensity = HelperFunctions.ImageOf(accumulatedScorePoints,
                    new Vector2(0, textChanged_shakeIntensity_min),
                    new Vector2(textChanged_accumulatedScoreAtMaxIntensity, textChanged_shakeIntensity_max),
                    true, textChanged_shakeIntensity_max, true, textChanged_shakeIntensity_min);
        textShaker.ShakeOrder(textChanged_shakeIntensity, textChanged_shakeTime);

        // Text is scrambled only when it is not fully hidden. A running scramble gets a new end
        // value instead of a second DOText on the same Text.
        if (scoreTextTweenState != ScoreTextTweenState.Disappeared)
        {
            if (textChangedScramble_tween != null)
            {
                textChangedScramble_tween.ChangeEndValue(scorePoints.ToString());
            }
            else
            {
                textChangedScramble_tween = scorePoints_text.DOText(scorePoints.ToString(),
                                textChangedScrambleTween_duration, false, ScrambleMode.Custom, textChangedScrambleTween_scrambleText).SetEase(textChangedScrambleTween_easeType)
                                .OnComplete(TextChanged_FinishScrambling);
            }
        }

        if (textChangedHorizontalScale_tween != null)
        {
            textChangedHorizontalScale_tween.Kill(true);
        }
        // A quick horizontal pulse, scaling out to the X destination and back with one yoyo.
        textChangedHorizontalScale_tween = scorePoints_text.rectTransform.DOScaleX(
            textChangedHorizontalScaleTween_Xdestination, textChangedHorizontalScaleTween_duration).SetEase(textChangeHorizontalScaleTweend_easeType).
            SetLoops(2, LoopType.Yoyo);


        // All outline gradients are stopped first, then only the one for this multiplier is
        // launched. It uses the same index rule as the effect prefabs.
        for (int i = 0; i < scoreTextOutlineColorGradientTween.Count; i++)
        {
            scoreTextOutlineColorGradientTween[i].Stop();
        }
        scoreTextOutlineColorGradientTween[scorePointControllerMult - 1].Launch();


        // From Disappeared, the appear tweens start and the state becomes Appearing. The next
        // check then also matches, so its cancel-and-reschedule leaves exactly one pending
        // TextChanged_FinishAppearing.
        if (scoreTextTweenState == ScoreTextTweenState.Disappeared)
        {
            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(
             textAppearScaleTween_Ydestination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(textAppearMovementTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textAppearColorTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            scoreTextTweenState = ScoreTextTweenState.Appearing;

            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }
        // Points arriving mid-appear push the finish back by a full appear duration.
        if (scoreTextTweenState == ScoreTextTweenState.Appearing)
        {
            CancelInvoke("TextChanged_FinishAppearing");
            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }
        // Points arriving while shown postpone the hide by textDisappearDelay.
        if (scoreTextTweenState == ScoreTextTweenState.Appeared)
        {
            CancelInvoke("TextChanged_Disappear");
            Invoke("TextChanged_Disappear", textDisappearDelay);
        }
        // A point during the hide reverses it. The disappear tweens are killed, the appear tweens
        // restart from the current values, and the pending TextChanged_FinishDisappearing is
        // cancelled so the state is not set to Disappeared mid-appear. accumulatedScorePoints is
        // therefore not reset in this case.
        if (scoreTextTweenState == ScoreTextTweenState.Disappearing)
        {
            if (textChanged_scaleTween != null)
            {
                textChanged_scaleTween.Kill();
            }
            if (textChanged_movementTween != null)
            {
                textChanged_movementTween.Kill();
            }
            if (textChanged_colorTween != null)
            {
                textChanged_colorTween.Kill();
            }
            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(
                textAppearScaleTween_Ydestination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(
                textAppearMovementTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textAppearColorTween_destination, textAppearTween_duration).SetEase(textAppearTween_easeType);
            scoreTextTweenState = ScoreTextTweenState.Appearing;

            CancelInvoke("TextChanged_FinishDisappearing");
            Invoke("TextChanged_FinishAppearing", textAppearTween_duration);
        }

        // This block only runs while currentScoreIsHighScore is false. When the stored high score
        // is 0, HasBeatenHighScore is still called, but the high score object and text color
        // gradient are not shown.
        if (highScoreManager)
        {
            if (scorePoints > highScoreManager.highScore
                && !highScoreManager.currentScoreIsHighScore)
            {
                if (highScoreManager.highScore != 0)
                {
                    highScoreManager.HasBeatenHighScore();
                    highScoreManager.ShowHighScoreObject();
                    scoreText_textColorGradientTween.Launch();
                }
                else
                {
                    highScoreManager.HasBeatenHighScore();
                }
            }
        }
    }

    /// <summary>
    /// Runs one appear duration after the last point that arrived during Appearing, then schedules
    /// the hide.
    /// </summary>
    private void TextChanged_FinishAppearing()
    {
        scoreTextTweenState = ScoreTextTweenState.Appeared;
        Invoke("TextChanged_Disappear", textDisappearDelay);
    }

    /// <summary>
    /// Kills the appear tweens and tweens the scale, position and color toward the disappear
    /// targets. The tweens are skipped if scorePoints_text is unset, but the state still advances.
    /// </summary>
    private void TextChanged_Disappear()
    {
        if (textChanged_scaleTween != null)
        {
            textChanged_scaleTween.Kill();
        }
        if (textChanged_movementTween != null)
        {
            textChanged_movementTween.Kill();
        }
        if (textChanged_colorTween != null)
        {
            textChanged_colorTween.Kill();
        }

        if (scorePoints_text)
        {
            textChanged_scaleTween = scorePoints_text.rectTransform.DOScaleY(
                textDisappearScaleTween_Ydestination, textDisappearTween_duration).SetEase(textDisappearTween_easeType);
            textChanged_movementTween = scorePoints_textMover.transform.DOMove(
                textDisappearMovementTween_destination, textDisappearTween_duration).SetEase(textDisappearTween_easeType);
            textChanged_colorTween = scorePoints_text.DOColor(textDisappearColorTween_destination, textDisappearTween_duration).SetEase(textDisappearTween_easeType);
        }

        scoreTextTweenState = ScoreTextTweenState.Disappearing;
        Invoke("TextChanged_FinishDisappearing", textDisappearTween_duration);
    }

    /// <summary>
    /// Resets the burst counter so the next burst's shake starts again from its lowest strength.
    /// </summary>
    private void TextChanged_FinishDisappearing()
    {
        scoreTextTweenState = ScoreTextTweenState.Disappeared;
        accumulatedScorePoints = 0;
    }

    /// <summary>
    /// Called from the scramble tween's OnComplete.
    /// </summary>
    private void TextChanged_FinishScrambling()
    {
        textChangedScramble_tween = null;
    }

    /// <summary>
    /// Unlike IncrementScore, this method reads highScoreManager without a null check, so it must
    /// be assigned.
    /// </summary>
    public void ShowFinalScore()
    {
        if (canvas)
        {
            if (!canvas.enabled)
            {
                canvas.enabled = true;
            }
        }
        for (int i = 0; i < scoreTextOutlineColorGradientTween.Count; i++)
        {
            scoreTextOutlineColorGradientTween[i].Stop();
        }

        if (highScoreManager.currentScoreIsHighScore == true)
        {
            textOutlineColorTween_finalScore_highScore.Launch();
            highScoreManager.highScoreObject_SP.transform.DOLocalMove(
                showFinalScoreMovementTween_highScoreDestination,
                textAppearTween_duration).SetEase(textAppearTween_easeType).SetDelay(showFinalScore_delay);
        }
        else
        {
            textOutlineColorTween_finalScore.Launch();
        }
        // The score is registered before the text animations are reset.
        RegisterHighScore();

        // The pending appear/disappear steps would hide the final score.
        CancelInvoke("TextChanged_FinishAppearing");
        CancelInvoke("TextChanged_Disappear");
        if (textChanged_scaleTween != null)
        {
            textChanged_scaleTween.Kill();
        }
        if (textChanged_movementTween != null)
        {
            textChanged_movementTween.Kill();
        }
        if (textChanged_colorTween != null)
        {
            textChanged_colorTween.Kill();
        }

        // Position and scale are set directly, then tweened after showFinalScore_delay to the
        // destination and to full scale. The shaker is switched to infinite shaking.
        scorePoints_text.rectTransform.localPosition = showFinalScoreScaleTween_initialPosition;
        scorePoints_textMover.transform.DOMove(showFinalScoreMovementTween_destination,
            showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        scorePoints_text.rectTransform.localScale = showFinalScoreScaleTween_initialScale;
        scorePoints_text.rectTransform.DOScale(Vector3.one,
            showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        scorePoints_text.DOColor(textAppearColorTween_destination, showFinalScoreTween_duration).SetEase(showFinalScoreScaleTween_easeType).SetDelay(showFinalScore_delay);
        textShaker.shakeInfinitely = true;
        textShaker.ShakeOrder(showFinalScore_shakeIntensity, 1f);
    }

    /// <summary>
    /// Public, so the total can also be registered without running the final score presentation.
    /// </summary>
    public void RegisterHighScore()
    {
        highScoreManager.RegisterHighScore(scorePoints);
    }
}
