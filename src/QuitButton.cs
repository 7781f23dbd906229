/*
 * Slides and scales a quit button in and out with DOTween, and quits to the main menu when the
 * player holds quitKey long enough. While the button is shown and input is allowed, pressing the
 * key grows a progress bar to full Y scale. Releasing the key shrinks the bar again. If the grow
 * tween finishes, InvokeQuit locks input here and on pauseGame, then waits quitDelay seconds of
 * unscaled time before Quit moves the button back and resets the game. Start must run first,
 * because it records the local y that Hide and Quit return to.
 */
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

public class QuitButton : MonoBehaviour
{
    [Header("Show Hide Tweens")]
    public float showTween_duration;
    /// <summary>
    /// Every tween here uses SetUpdate(true), so it runs on unscaled time and still plays while
    /// Time.timeScale is 0.
    /// </summary>
    public Ease showTween_easeType;
    public float showTween_position;
    public Vector2 showTween_startScale;

    [Space(10)]
    public float hideTween_duration;
    public Ease hideTween_easeType;
    private float hideTween_position;
    public Vector2 hideTween_endScale;

    private Tweener showHideTween_movementTweener;
    private Tweener showHideTween_scaleTweener;
    /// <summary>
    /// Gates key polling in Update and makes repeated Show or Hide calls do nothing.
    /// </summary>
    private bool shown;


    [Header("Long Press Settings")]
    public KeyCode quitKey;
    public GameObject progressBar;
    public Shaker quitBG_shaker;
    public float progressBarStartTween_duration;
    public Ease progressBarStartTween_easeType;
    public float progressBarStopTween_duration;
    public Ease progressBarStopTween_easeType;

    [Header("Quit Settings")]
    public float quitDelay = 1;

    [Space(10)]
    public UnityEvent onProgressBarStart;
    public UnityEvent onProgressBarStop;
    public UnityEvent onInvokeQuit;

    public PauseGame pauseGame;


    private LevelLoader levelLoader;
    private ScorePointsAccumulator scorePointsAccumulator;

    private Tweener progressBarTween_Tweener;
    /// <summary>
    /// Only a dummy target, so a tween on it can serve as a delay timer that ignores timeScale.
    /// </summary>
    private float timeScaleIndependentInvoke_variable;

    /// <summary>
    /// Cleared by InvokeQuit; nothing here sets it back to true, so the key is ignored for the rest
    /// of this object's life.
    /// </summary>
    private bool takeInput = true;


    void Start()
    {
        var levelLoaderObject = GameObject.Find("LevelLoader");
        if (levelLoaderObject)
        {
            levelLoader = levelLoaderObject.GetComponent<LevelLoader>();
        }
        // Where Hide and Quit move the button back to: its local y when the scene starts.
        hideTween_position = transform.localPosition.y;
        scorePointsAccumulator = GameObject.Find("ScoreSucker").GetComponent<ScorePointsAccumulator>();
    }

    void Update()
    {
        if (shown && takeInput)
        {
            if (Input.GetKeyDown(quitKey))
            {
                StartLongPress();
            }

            if (Input.GetKeyUp(quitKey))
            {
                StopLongPress();
            }
        }
    }


    public void Show()
    {
        if (!shown)
        {
            if (showHideTween_movementTweener != null) showHideTween_movementTweener.Kill();
            showHideTween_movementTweener = transform.DOLocalMoveY(showTween_position, showTween_duration).SetEase(showTween_easeType).SetUpdate(true);

            if (showHideTween_scaleTweener != null) showHideTween_scaleTweener.Kill();
            // Scale snaps to the start scale before growing to one, so each show pops in from that
            // size rather than from wherever a hide left it.
            transform.localScale = showTween_startScale;
            showHideTween_scaleTweener = transform.DOScale(Vector2.one, showTween_duration).SetEase(showTween_easeType).SetUpdate(true);

            shown = true;
        }
    }

    public void Hide()
    {
        if (shown)
        {
            if (showHideTween_movementTweener != null) showHideTween_movementTweener.Kill();
            showHideTween_movementTweener = transform.DOLocalMoveY(hideTween_position, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);

            if (showHideTween_scaleTweener != null) showHideTween_scaleTweener.Kill();
            showHideTween_scaleTweener = transform.DOScale(hideTween_endScale, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);

            shown = false;

            // Cancels a press still in progress without firing onProgressBarStop; the colour
            // gradient tweens are stopped directly instead.
            StopLongPress(true);
        }
    }



    private void StartLongPress()
    {
        if (progressBarTween_Tweener != null) progressBarTween_Tweener.Kill();
        // The bar grows from its current Y scale to 1 over the full duration, and InvokeQuit runs
        // only if the key is held until then. A key-up kills this tween first.
        progressBarTween_Tweener = progressBar.transform.DOScaleY(1, progressBarStartTween_duration).SetEase(progressBarStartTween_easeType).SetUpdate(true).OnComplete(InvokeQuit);

        onProgressBarStart.Invoke();

        quitBG_shaker.ShakeOrder();
    }

    private void StopLongPress(bool noEvents = false)
    {
        if (progressBarTween_Tweener != null) progressBarTween_Tweener.Kill();
        progressBarTween_Tweener = progressBar.transform.DOScaleY(0, progressBarStopTween_duration).SetEase(progressBarStopTween_easeType).SetUpdate(true);

        if (noEvents == false)
        {
            onProgressBarStop.Invoke();
        }
        else
        {
            progressBar.GetComponent<ColorGradientTween>().Stop();
            quitBG_shaker.GetComponent<ColorGradientTween>().Stop();
        }

        quitBG_shaker.StopShaking();
    }

    private void InvokeQuit()
    {
        onInvokeQuit.Invoke();

        // After quitDelay seconds, even while paused, the step completes and calls Quit; e.g.
        // quitDelay 1 gives one second of real time.
        DOTween.To(()=> timeScaleIndependentInvoke_variable, x=> timeScaleIndependentInvoke_variable = x, 1, quitDelay).OnStepComplete(Quit).SetUpdate(true);

        if (progressBarTween_Tweener != null) progressBarTween_Tweener.Kill();
        progressBar.transform.localScale = Vector3.one;
        progressBar.GetComponent<ColorGradientTween>().Stop();
        quitBG_shaker.GetComponent<ColorGradientTween>().Stop();
        quitBG_shaker.StopShaking();

        // Stops the key-up after completion from reaching StopLongPress and shrinking the full
        // bar, and stops pauseGame from reacting during the quit delay.
        takeInput = false;
        pauseGame.takeInput = false;
    }

    private void Quit()
    {
        if (showHideTween_movementTweener != null) showHideTween_movementTweener.Kill();
        // Repeats Hide's tweens without changing shown or touching the progress bar, which
        // InvokeQuit has already settled.
        showHideTween_movementTweener = transform.DOLocalMoveY(hideTween_position, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);

        if (showHideTween_scaleTweener != null) showHideTween_scaleTweener.Kill();
        showHideTween_scaleTweener = transform.DOScale(hideTween_endScale, hideTween_duration).SetEase(hideTween_easeType).SetUpdate(true);


        pauseGame.HideBars();
        // levelLoader is null when no "LevelLoader" object existed at Start; in that case this
        // step is skipped.
        if (levelLoader) levelLoader.ResetGameToMainMenu();
        scorePointsAccumulator.RegisterHighScore();
    }
}
