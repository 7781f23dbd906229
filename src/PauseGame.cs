/*
 * Pauses and resumes play by tweening Time.timeScale to 0 or 1 with DOTween, while it also stops
 * the aircraft's movement and gunners, hides the UI camera, slides pause bars and pause text in or
 * out, swaps palette tweens, fades the music and shows or hides a quit button. Start must run
 * before any toggle, since it caches the aircraft, its parts, the UI camera and the pause text's
 * resting position, colour and scale that the resume branch tweens back to. Every tween uses
 * SetUpdate(true), so it runs on unscaled time and keeps moving while timeScale is near zero. Each
 * new tween kills the previous one on the same target, so a quick second toggle reverses an
 * animation from wherever it stands instead of stacking. isPaused holds the last accepted request
 * and drives Escape toggling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class PauseGame : MonoBehaviour {

    /// <summary>
    /// When set, Start calls TogglePause(true) once all references are cached.
    /// </summary>
    public bool pauseAtStartup;
    /// <summary>
    /// Update issues a single TogglePause(false) on the first frame, and unPausedAtUpdate keeps it
    /// from repeating.
    /// </summary>
    public bool unPauseAtUpdate;
    bool unPausedAtUpdate;

    /// <summary>
    /// Gates the Escape key check in LateUpdate; scripts can still call TogglePause directly when
    /// this is off.
    /// </summary>
    [Space(10)]
    public bool takeInput = true;

    // never overlap with screen edges
    public float neverOverlap_distanceIncludedFromCenter = 5f;

    // time scale tweener
    [Header("Interpolated Pause")]
    public float pauseResume_duration;
    public Ease pause_easeType;
    public Ease resume_easeType;
    /// <summary>
    /// Shared by both directions; Kill(true) completes the running timeScale tween before killing
    /// it, which jumps timeScale to its end value and runs its OnComplete before the opposite tween
    /// starts.
    /// </summary>
    Tweener timeScaleTweener;

    // Pause bars' tween
    [Header("Pause Bars Tween")]
    public SpriteRenderer pauseBarRight_SP;
    public SpriteRenderer pauseBarLeft_SP;
    /// <summary>
    /// Set to Pausing or Resuming when a toggle begins and to Paused or Resumed by the timeScale
    /// tween's OnComplete handlers.
    /// </summary>
    enum PauseTweenState
    {
        Resumed,
        Pausing,
        Paused,
        Resuming
    }
    /// <summary>
    /// On pause the bars move to the aircraft's x plus or minus this offset; on resume the right
    /// bar goes to pauseBarsResumeTween_targetPosition and the left to its negative.
    /// </summary>
    [Space(10)]
    public float pauseBarsPauseTween_offsetFromAircraft;
    public float pauseBarsResumeTween_targetPosition;
    public Color pauseBarsPauseTween_color;
    public Color pauseBarsResumeTween_color;
    /// <summary>
    /// One duration serves the movement and colour tweens of both bars in both directions.
    /// </summary>
    public float pauseBarsPauseResumeTween_duration;
    public Ease pauseBarsPauseTween_easeType;
    public Ease pauseBarsResumeTween_easeType;
    /// <summary>
    /// Kept so a new toggle can kill the running bar tween before starting the opposite one.
    /// </summary>
    Tweener pauseBarRight_movementTweener;
    Tweener pauseBarLeft_movementTweener;
    Tweener pauseBarRight_colorTweener;
    Tweener pauseBarLeft_colorTweener;
    PauseTweenState pauseTweenState;

    // lofi palette
    [Header("Pause Bars Tween")]
    public VariableTween lofiPalette_pauseVariableTween;
    public VariableTween lofiPalette_resumeVariableTween;

    // Pause text's tween
    [Header("Pause Text")]
    public SpriteRenderer pauseText_1;
    public SpriteRenderer pauseText_2;
    [Space(10)]
    public float pauseTextTween_pauseDuration;
    public float pauseTextTween_resumeDuration;
    public Ease pauseTextTween_pauseEaseType;
    public Ease pauseTextTween_resumeEaseType;
    /// <summary>
    /// Not serialized: Start reads these from pauseText_1, so resuming returns the texts to their
    /// authored position, colour and scale.
    /// </summary>
    float pauseTextTween_resumeOffset;
    public Color pauseTextTween_pauseColor;
    Color pauseTextTween_resumeColor;
    float pauseTextTween_resumeScale;
    /// <summary>
    /// One handle per text for movement, colour and scale, killed before each new tween on the same
    /// property.
    /// </summary>
    Tweener pauseTextTween_movementTweener1;
    Tweener pauseTextTween_movementTweener2;
    Tweener pauseTextTween_colorTweener1;
    Tweener pauseTextTween_colorTweener2;
    Tweener pauseTextTween_scaleTweener1;
    Tweener pauseTextTween_scaleTweener2;

    /// <summary>
    /// The onStart events fire as soon as a toggle begins; the onFinish events fire only when the
    /// timeScale tween completes.
    /// </summary>
    [Header("Events")]
    public UnityEvent pauseEvent_onStart;
    public UnityEvent pauseEvent_onFinish;
    [Space(10)]
    public UnityEvent resumeEvent_onStart;
    public UnityEvent resumeEvent_onFinish;

    // flag
    bool isPaused;

    // Never overlaps with screen edges
    [Header("Never Overlap with Screen Edges")]
    public GameObject pauseOverlay_GO;

    // Camera effects
    [Header("Camera Effects")]
    public CameraEffectsTriggerer cameraEffectsTriggerer;
    /// <summary>
    /// Passed with the "Glitch" effect name to cameraEffectsTriggerer on pause only.
    /// </summary>
    public float glitchDuration;

    // Quit button
    [Header("Quit Button")]
    public QuitButton quitButton;

    // for pause start
    GameObject aircraft;
    /// <summary>
    /// Filled in Start from the "Aircraft" object and its "Gunners" child; the two bool flags
    /// record whether the pause itself switched something off, so resume only re-enables what pause
    /// disabled.
    /// </summary>
    Rigidbody2D aircraft_rigidbody;
    MovementModule aircraft_movementModule;
    bool aircraft_movementModuleDeactivated;
    GameObject aircraft_gunners;
    bool aircraft_gunnersDeactivated;
    /// <summary>
    /// Looked up by name in Start and toggled off on pause, on again on resume.
    /// </summary>
    GameObject UICamera;

    [Header("BGM Settings")]
    public MusicManager musicManager;
    [Space(10)]
    public float BGM_fadeOut_duration;
    /// <summary>
    /// Pause tweens the music's pitch to this value; resume restores pitch and volume from the
    /// current music profile with the same duration and ease.
    /// </summary>
    public float BGM_pitchFade_destination;
    public Ease BGM_fadeOut_easeType;
    Tweener BGM_volumeFade_tweener;
    Tweener BGM_pitchFade_tweener;

    /// <summary>
    /// The scene needs objects named "Aircraft" and "UI Camera" and a "Gunners" child, or the
    /// lookups below fail before any toggle can run.
    /// </summary>
    void Start() {
        aircraft = GameObject.Find("Aircraft");
        aircraft_rigidbody = aircraft.GetComponent<Rigidbody2D>();
        aircraft_movementModule = aircraft.GetComponent<MovementModule>();
        aircraft_gunners = aircraft.transform.FindChild("Gunners").gameObject;
        UICamera = GameObject.Find("UI Camera");
        // Read before the optional startup pause so the stored resume targets are the authored
        // values rather than values mid-tween.
        pauseTextTween_resumeOffset = pauseText_1.transform.position.y;
        pauseTextTween_resumeColor = pauseText_1.color;
        pauseTextTween_resumeScale = pauseText_1.transform.localScale.y;

        if (pauseAtStartup) {
            TogglePause(true);
        }
    }

    void Update() {

        // Fires on the first Update after Start, so a startup pause and this unpause can both be
        // set and cancel out.
        if (unPauseAtUpdate && !unPausedAtUpdate) {
            TogglePause(false);
            unPausedAtUpdate = true;
        }

    }

    /// <summary>
    /// Escape flips the current state; isPaused only changes inside TogglePause, so repeated
    /// presses alternate pause and resume.
    /// </summary>
    void LateUpdate() {
        if (takeInput && Input.GetKeyDown(KeyCode.Escape)) {
            TogglePause(!isPaused);
        }
    }

    /// <summary>
    /// Does nothing, and leaves isPaused unchanged, when the aircraft object has been destroyed;
    /// asking for the current state again replays that state's animations.
    /// </summary>
    public void TogglePause(bool pauseRequest) {

        if (aircraft) { // Is player at the screen right now?

            if (pauseRequest) {

                // Check where the aircraft is -> Move the Pause Overlay to overlap with Black Gaps
                bool right = aircraft.transform.position.x >= neverOverlap_distanceIncludedFromCenter;
                bool left = aircraft.transform.position.x <= -neverOverlap_distanceIncludedFromCenter;
                // Example with distance 5: aircraft at x = 7 is right, so the overlay goes to 5 -
                // 7 = -2; at x = -7 it is left and goes to -(5 + -7) = 2; anywhere between -5 and
                // 5 it sits at the origin.
                if (right || left) {
                    if (right) {
                        pauseOverlay_GO.transform.position = new Vector3(neverOverlap_distanceIncludedFromCenter - aircraft.transform.position.x, 0, 0);
                    }
                    if (left) {
                        pauseOverlay_GO.transform.position = -new Vector3(neverOverlap_distanceIncludedFromCenter + aircraft.transform.position.x, 0, 0);
                    }
                }
                else {
                    pauseOverlay_GO.transform.position = Vector3.zero;
                }

                // Tween time scale to slow it down
                timeScaleTweener.Kill(true);
                // Runs on unscaled time so it can finish as timeScale reaches zero; on completion
                // it fires pauseEvent_onFinish and marks the state Paused.
                timeScaleTweener = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0f, pauseResume_duration).SetEase(pause_easeType).SetUpdate(true).OnComplete(InvokePauseEvent_onFinish);
                pauseEvent_onStart.Invoke();
                pauseTweenState = PauseTweenState.Pausing;

                // Cursor visibility
                Cursor.visible = true;

                // Deactivate aircraft movement module to avoid any malfunction
                if (aircraft_movementModule.enabled) {
                    // The flag is true only when this call disabled the module, so a module
                    // already disabled elsewhere stays disabled after resume.
                    aircraft_movementModule.enabled = false;
                    aircraft_movementModuleDeactivated = true;
                }
                else {
                    aircraft_movementModuleDeactivated = false;
                }
                // Zeroed here because the movement module is off and the body would otherwise keep
                // its momentum while timeScale is still above zero.
                aircraft_rigidbody.velocity = Vector2.zero;

                // Deactivate gunners from shooting
                if (aircraft_gunners.activeInHierarchy) {
                    // activeInHierarchy is also false when a parent is inactive; in that case the
                    // flag stays false and resume does not touch the gunners.
                    aircraft_gunners.SetActive(false);
                    aircraft_gunnersDeactivated = true;
                }
                else {
                    aircraft_gunnersDeactivated = false;
                }

                // Deactivate UI Camera
                UICamera.SetActive(false);

                // pause bars tween - positions
                if (pauseBarRight_movementTweener != null) {
                    // Kill without completion leaves the bar where it is, so the new tween starts
                    // from its current position.
                    pauseBarRight_movementTweener.Kill();
                }
                if (pauseBarLeft_movementTweener != null) {
                    pauseBarLeft_movementTweener.Kill();
                }
                // Example: with offset 3 and the aircraft at x = 2, the right bar heads to local x
                // 5 and the left to -1.
                pauseBarRight_movementTweener = pauseBarRight_SP.transform.DOLocalMoveX(aircraft.transform.position.x + pauseBarsPauseTween_offsetFromAircraft, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);
                pauseBarLeft_movementTweener = pauseBarLeft_SP.transform.DOLocalMoveX(aircraft.transform.position.x - pauseBarsPauseTween_offsetFromAircraft, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);

                // pause bars tween - colors
                if (pauseBarRight_colorTweener != null) {
                    pauseBarRight_colorTweener.Kill();
                }
                if (pauseBarLeft_colorTweener != null) {
                    pauseBarLeft_colorTweener.Kill();
                }
                pauseBarRight_colorTweener = pauseBarRight_SP.DOColor(pauseBarsPauseTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);
                pauseBarLeft_colorTweener = pauseBarLeft_SP.DOColor(pauseBarsPauseTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsPauseTween_easeType).SetUpdate(true);

                // lofi palette
                if (lofiPalette_resumeVariableTween.variableTweener != null) {
                    lofiPalette_resumeVariableTween.StopTween();
                }
                lofiPalette_pauseVariableTween.Launch();

                // pause text's tween
                if (pauseTextTween_movementTweener1 != null) {
                    pauseTextTween_movementTweener1.Kill();
                }
                if (pauseTextTween_movementTweener2 != null) {
                    pauseTextTween_movementTweener2.Kill();
                }
                // Only text 1 carries the OnComplete, so the quit button appears once; if resume
                // kills this tween before it ends, ShowQuitButton never runs for that pause.
                pauseTextTween_movementTweener1 = pauseText_1.transform.DOLocalMoveY(0f, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true).OnComplete(ShowQuitButton);
                pauseTextTween_movementTweener2 = pauseText_2.transform.DOLocalMoveY(0f, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                if (pauseTextTween_colorTweener1 != null) {
                    pauseTextTween_colorTweener1.Kill();
                }
                if (pauseTextTween_colorTweener2 != null) {
                    pauseTextTween_colorTweener2.Kill();
                }
                pauseTextTween_colorTweener1 = pauseText_1.DOColor(pauseTextTween_pauseColor, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                pauseTextTween_colorTweener2 = pauseText_2.DOColor(pauseTextTween_pauseColor, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                if (pauseTextTween_scaleTweener1 != null) {
                    pauseTextTween_scaleTweener1.Kill();
                }
                if (pauseTextTween_scaleTweener2 != null) {
                    pauseTextTween_scaleTweener2.Kill();
                }
                // Pause scale is a fixed 1 on y; resume goes back to the scale captured in Start.
                pauseTextTween_scaleTweener1 = pauseText_1.transform.DOScaleY(1f, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);
                pauseTextTween_scaleTweener2 = pauseText_2.transform.DOScaleY(1f, pauseTextTween_pauseDuration).SetEase(pauseTextTween_pauseEaseType).SetUpdate(true);

                // Camera effect of choice
                cameraEffectsTriggerer.UseEffect("Glitch", glitchDuration);

                // BGM volume and pitch fade-out
                if (musicManager.currentMusic_soundState != null) {
                    // Music is faded only when a current sound state exists; both fades kill any
                    // earlier BGM tween first so pause and resume fades never overlap.
                    if (BGM_volumeFade_tweener != null) {
                        BGM_volumeFade_tweener.Kill();
                    }
                    if (BGM_pitchFade_tweener != null) {
                        BGM_pitchFade_tweener.Kill();
                    }                
                    // Volume goes to 0 and pitch to BGM_pitchFade_destination over the same
                    // duration.
                    BGM_volumeFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOFade(0f, BGM_fadeOut_duration).SetEase(BGM_fadeOut_easeType).SetUpdate(true);
                    BGM_pitchFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOPitch(BGM_pitchFade_destination, BGM_fadeOut_duration).SetEase(BGM_fadeOut_easeType).SetUpdate(true);
                }
            }
            
            else { // Resumes the game

                // Tween time scale to speed it up
                timeScaleTweener.Kill(true);
                // Kill(true) above completes any unfinished pause tween first, so this tween
                // always starts from timeScale 0 and eases up to 1.
                timeScaleTweener = DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 1f, pauseResume_duration).SetEase(resume_easeType).SetUpdate(true).OnComplete(InvokeResumeEvent_onFinish);
                resumeEvent_onStart.Invoke();
                pauseTweenState = PauseTweenState.Resuming;

                // Cursor visibility
                Cursor.visible = false;

                // Re-activate aircraft movement module, shooting capability
                if (aircraft_movementModuleDeactivated) {
                    // Re-enabled only when the pause turned it off, then the flag is cleared so a
                    // second resume does nothing here.
                    aircraft_movementModule.enabled = true;
                    aircraft_movementModuleDeactivated = false;
                }
                if (aircraft_gunnersDeactivated) {
                    aircraft_gunners.SetActive(true);
                    aircraft_gunnersDeactivated = false;
                }

                // Activate UI Camera
                UICamera.SetActive(true);

                // pause bars tween - positions
                HideBars();

                // lofi palette
                if (lofiPalette_pauseVariableTween.variableTweener != null) {
                    // Mirror of the pause branch: stop the pause palette tween if live, then
                    // launch the resume one.
                    lofiPalette_pauseVariableTween.StopTween();
                }
                lofiPalette_resumeVariableTween.Launch();

                // pause text's tween
                if (pauseTextTween_movementTweener1 != null) {
                    pauseTextTween_movementTweener1.Kill();
                }
                if (pauseTextTween_movementTweener2 != null) {
                    pauseTextTween_movementTweener2.Kill();
                }
                pauseTextTween_movementTweener1 = pauseText_1.transform.DOLocalMoveY(pauseTextTween_resumeOffset, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
                // Text 2 goes to the negated stored offset, the mirror of text 1's resting y about
                // zero.
                pauseTextTween_movementTweener2 = pauseText_2.transform.DOLocalMoveY(-pauseTextTween_resumeOffset, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
                if (pauseTextTween_colorTweener1 != null) {
                    pauseTextTween_colorTweener1.Kill();
                }
                if (pauseTextTween_colorTweener2 != null) {
                    pauseTextTween_colorTweener2.Kill();
                }
                pauseTextTween_colorTweener1 = pauseText_1.DOColor(pauseTextTween_resumeColor, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
                pauseTextTween_colorTweener2 = pauseText_2.DOColor(pauseTextTween_resumeColor, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
                if (pauseTextTween_scaleTweener1 != null) {
                    pauseTextTween_scaleTweener1.Kill();
                }
                if (pauseTextTween_scaleTweener2 != null) {
                    pauseTextTween_scaleTweener2.Kill();
                }
                pauseTextTween_scaleTweener1 = pauseText_1.transform.DOScaleY(pauseTextTween_resumeScale, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);
                pauseTextTween_scaleTweener2 = pauseText_2.transform.DOScaleY(pauseTextTween_resumeScale, pauseTextTween_resumeDuration).SetEase(pauseTextTween_resumeEaseType).SetUpdate(true);

                // Hide Quit Button
                quitButton.Hide();

                // BGM volume and pitch fade-in
                if (musicManager.currentMusic_soundState != null) {
                    // Volume and pitch return to the values of musicProfiles at
                    // currentMusic_index, reusing the fade-out duration and ease.
                    if (BGM_volumeFade_tweener != null) {
                        BGM_volumeFade_tweener.Kill();
                    }
                    if (BGM_pitchFade_tweener != null) {
                        BGM_pitchFade_tweener.Kill();
                    }
                    BGM_volumeFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOFade(musicManager.musicProfiles[musicManager.currentMusic_index].volume, BGM_fadeOut_duration).SetEase(BGM_fadeOut_easeType).SetUpdate(true);
                    BGM_pitchFade_tweener = musicManager.currentMusic_soundState.ActingVariation.VarAudio.DOPitch(musicManager.musicProfiles[musicManager.currentMusic_index].pitch, BGM_fadeOut_duration).SetEase(BGM_fadeOut_easeType).SetUpdate(true);
                }
            }

            // Set after all tweens start; it records the request, not whether the animations have
            // finished.
            isPaused = pauseRequest;
        }    
    }

    /// <summary>
    /// Sets timeScale instantly with no tweens, events or aircraft changes; it leaves
    /// timeScaleTweener alone, so a tween still running from TogglePause keeps writing
    /// Time.timeScale afterwards.
    /// </summary>
    public void TogglePause_noDecoration(bool pauseRequest) {

        if (aircraft) { // Is player at the screen right now?

            if (pauseRequest) {
                Time.timeScale = 0f;
            }
            else { // Resumes the game
                Time.timeScale = 1f;
            }
            isPaused = pauseRequest;
        }
    }

    /// <summary>
    /// OnComplete of the pause timeScale tween, also reached when Kill(true) completes it early.
    /// </summary>
    void InvokePauseEvent_onFinish() {
        pauseEvent_onFinish.Invoke();
        pauseTweenState = PauseTweenState.Paused;
    }
    /// <summary>
    /// OnComplete of the resume timeScale tween.
    /// </summary>
    void InvokeResumeEvent_onFinish() {
        resumeEvent_onFinish.Invoke();
        pauseTweenState = PauseTweenState.Resumed;
    }
    /// <summary>
    /// OnComplete of pause text 1's movement tween.
    /// </summary>
    void ShowQuitButton() {
        quitButton.Show();
    }
    /// <summary>
    /// Also called by the resume branch; example with target 10: the right bar slides to local x 10
    /// and the left to -10 while both fade to the resume colour.
    /// </summary>
    public void HideBars() {

        // pause bars tween - positions
        if (pauseBarRight_movementTweener != null) {
            pauseBarRight_movementTweener.Kill();
        }
        if (pauseBarLeft_movementTweener != null) {
            pauseBarLeft_movementTweener.Kill();
        }
        pauseBarRight_movementTweener = pauseBarRight_SP.transform.DOLocalMoveX(pauseBarsResumeTween_targetPosition, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
        pauseBarLeft_movementTweener = pauseBarLeft_SP.transform.DOLocalMoveX(-pauseBarsResumeTween_targetPosition, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
        if (pauseBarRight_colorTweener != null) {
            pauseBarRight_colorTweener.Kill();
        }
        if (pauseBarLeft_colorTweener != null) {
            pauseBarLeft_colorTweener.Kill();
        }
        pauseBarRight_colorTweener = pauseBarRight_SP.DOColor(pauseBarsResumeTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
        pauseBarLeft_colorTweener = pauseBarLeft_SP.DOColor(pauseBarsResumeTween_color, pauseBarsPauseResumeTween_duration).SetEase(pauseBarsResumeTween_easeType).SetUpdate(true);
    }
    /// <summary>
    /// Reports the last request accepted by either toggle method, even while the time scale tween
    /// is still running.
    /// </summary>
    public bool IsPaused() {
        return isPaused;
    }
}
