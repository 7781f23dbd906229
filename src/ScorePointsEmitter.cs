/*
 * Spawns score point objects whose kind follows a multiplier that counts down from 3 to 2 to 1,
 * and animates three circles showing which multiplier is current. Start finds the scene containers
 * by name, loads missing prefabs from Resources, schedules the timed drops and sizes the text to
 * the digit count of scorePoints. EmitScore stops the timed drops and spawns points at once or
 * spread by a curve; each point takes the multiplier current when it is created. Once the prevent
 * flag is set, no switch method changes the multiplier.
 */
using UnityEngine;
using System.Collections.Generic; // Always put this in, so you can use Generic Lists!
using DG.Tweening;
using DarkTonic.MasterAudio;

public class ScorePointsEmitter : MonoBehaviour
{
	public int scorePoints = 0;

	[Header ("Score Points Prefabs")]
	public GameObject scorePoint_x3_prefab;
	public GameObject scorePoint_x2_prefab;
	public GameObject scorePoint_x1_prefab;

	[Header ("Multiplier Settings")]
	public float multiplierCountdown_duration = 5;

	/// <summary>
	/// Only lowered, from 3 to 2 to 1, by the switch methods; InstantiateScorePoint and
	/// ShowDestroyedMultiplierText read it at the moment they run.
	/// </summary>
	private int multiplier = 3; // LATEST multiplier!

	// Settings relevant to the delayed emission of each score points....
	[Header ("Delayed Emits")]
	public float emitsTimeSpan = 0;

	[InspectorButton ("Adjust_x3_portion", ButtonWidth = 140)]
	public bool adjust_x3_portion = false;

	/// <summary>
	/// Sets this portion to whatever the other two leave of 1, e.g. 0.33 and 0.33 leave 0.34; if
	/// the others already sum past 1, the result is negative.
	/// </summary>
	private void Adjust_x3_portion()
	{
		multiplier_x3_portion = 1 - (multiplier_x1_portion + multiplier_x2_portion);
	}

	[InspectorButton ("Adjust_x2_portion", ButtonWidth = 140)]
	public bool adjust_x2_portion = false;

	private void Adjust_x2_portion()
	{
		multiplier_x2_portion = 1 - (multiplier_x1_portion + multiplier_x3_portion);
	}

	[InspectorButton ("Adjust_x1_portion", ButtonWidth = 140)]
	public bool adjust_x1_portion = false;

	private void Adjust_x1_portion()
	{
		multiplier_x1_portion = 1 - (multiplier_x2_portion + multiplier_x3_portion);
	}
	/// <summary>
	/// The portions are fractions of multiplierCountdown_duration: with 0.33, 0.33 and 5 seconds,
	/// x2 starts at 1.65 s and x1 at 3.3 s. The x1 portion enters only the Adjust methods, as the
	/// x1 stage has no timed end.
	/// </summary>
	[Range (0, 1)][Space (10)]
	public float multiplier_x3_portion = 0.33f;
	[Space (10)]
	[Range (0, 1)]public float multiplier_x2_portion = 0.33f;
	[Range (0, 1)][Space (10)]
	public float multiplier_x1_portion = 0.33f;
	/// <summary>
	/// Maps i / scorePoints to a fraction of emitsTimeSpan for each delayed emission.
	/// </summary>
	public AnimationCurve emitsOverTimeSpan = AnimationCurve.EaseInOut (0, 0, 1, 1);

	[Header ("Multiplier Visual Representation")]
	public SpriteRenderer multiplierCircle_x3;
	public SpriteRenderer multiplierCircle_x2;
	public SpriteRenderer multiplierCircle_x1;

	[Header ("Destruction Settings")]
	public Vector2 scorePoints_digitsToScale;
	public Transform multiplierCircle_x3_textMesh_sizeScaler;
	public Transform multiplierCircle_x2_textMesh_sizeScaler;
	public Transform multiplierCircle_x1_textMesh_sizeScaler;
	// The text meshes per multiplier!
	[Space (10)]
	public TextMesh multiplierCircle_x3_textMesh;
	public TextMesh multiplierCircle_x2_textMesh;
	public TextMesh multiplierCircle_x1_textMesh;

	private GameObject destroyedEmitters_accumulator;

	[Space (10)]
	public float multiplierCircleTween_oldMultiplier_scaleDestination = 1.25f;
	public float multiplierCircleTween_duration = 0.25f;
	public Ease multiplierCircleTween_easeType = Ease.OutQuart;

	[Header ("Multiplier Audio Settings")]
	public string multiplier_x3_emitSound;
	public string multiplier_x2_emitSound;
	public string multiplier_x1_emitSound;

	[Header ("Sound Settings")]
	public string scoreEarned_sound = "Trigger_2_mod1";

	/// <summary>
	/// These containers are looked up by name in Start, so objects with those exact names must be
	/// in the scene by then.
	/// </summary>
	private GameObject player;
	private GameObject scorePointsAccumulator;
	private GameObject scoreSucker;
	/// <summary>
	/// Every spawned point is appended, so the last element is always the one just created.
	/// </summary>
	private List<GameObject> scorePointsGOs = new List<GameObject> ();

	/// <summary>
	/// Only ever set to true, by PreventSwitchingToNextMultiplier; once set, it freezes the
	/// multiplier.
	/// </summary>
	private bool preventSwitchingToNextMultiplier = false;

	// Use this for initialization
	void Start ()
	{
		player = GameObject.Find ("Aircraft"); // FindWithTag, while searching!
		scorePointsAccumulator = GameObject.Find ("ScorePointsAccumulator"); // FindWithTag
		scoreSucker = GameObject.Find ("ScoreSucker"); // FindWithTag
		destroyedEmitters_accumulator = GameObject.Find ("DestroyedScoreEmittersAccumulator");

		if (scorePoint_x3_prefab == null)
			scorePoint_x3_prefab = Resources.Load ("ScorePoint_x3") as GameObject;

		if (scorePoint_x2_prefab == null)
			scorePoint_x2_prefab = Resources.Load ("ScorePoint_x2") as GameObject;

		if (scorePoint_x1_prefab == null)
			scorePoint_x1_prefab = Resources.Load ("ScorePoint_x1") as GameObject;

		// With a zero duration nothing is scheduled, and the multiplier stays at 3 until a switch
		// method is called.
		if (multiplierCountdown_duration != 0)
		{
			// Both timers run in scaled time and are cancelled by EmitScore.
			Invoke ("SwitchToMultiplier_x2", multiplier_x3_portion * multiplierCountdown_duration);
			Invoke ("SwitchToMultiplier_x1", (multiplier_x3_portion + multiplier_x2_portion) * multiplierCountdown_duration);
		}

		// Digit count as text length, e.g. 250 gives 3; ImageOf turns it, with
		// scorePoints_digitsToScale, into the scale set on all three text scalers.
		float digitsProjected = scorePoints.ToString ().Length;

		float scale = HelperFunctions.ImageOf (digitsProjected, new Vector2 (1, 1), scorePoints_digitsToScale);
		
		multiplierCircle_x3_textMesh_sizeScaler.localScale = new Vector3 (scale, scale, 1);
		multiplierCircle_x2_textMesh_sizeScaler.localScale = new Vector3 (scale, scale, 1);
		multiplierCircle_x1_textMesh_sizeScaler.localScale = new Vector3 (scale, scale, 1);
	}

	private void SwitchToMultiplier_x2()
	{
		// Acts only from 3, so a late call cannot move 1 back to 2.
		if (!preventSwitchingToNextMultiplier && multiplier == 3)
		{
			multiplier = 2;

			multiplierCircle_x3.transform.DOScale (multiplierCircleTween_oldMultiplier_scaleDestination, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
			multiplierCircle_x2.transform.DOScale (1, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);

			multiplierCircle_x3.DOFade (0, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
			multiplierCircle_x2.DOFade (1, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
		}
	}
		
	private void SwitchToMultiplier_x1()
	{
		// No check of the current value, so a call from 3 jumps straight to 1; the fade on the x3
		// circle covers that jump.
		if (!preventSwitchingToNextMultiplier)
		{
			multiplier = 1;

			multiplierCircle_x2.transform.DOScale (multiplierCircleTween_oldMultiplier_scaleDestination, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
			multiplierCircle_x1.transform.DOScale (1, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);

			multiplierCircle_x3.DOFade (0, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
			multiplierCircle_x2.DOFade (0, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
			multiplierCircle_x1.DOFade (1, multiplierCircleTween_duration).SetEase (multiplierCircleTween_easeType);
		}
	}

	public void PreventSwitchingToNextMultiplier()
	{
		preventSwitchingToNextMultiplier = true;
	}

	/// <summary>
	/// Steps one stage down; at 1 it does nothing.
	/// </summary>
	public void SwitchToNextMultiplier()
	{
		if (!preventSwitchingToNextMultiplier)
		{
			if (multiplier == 3) {
				SwitchToMultiplier_x2 ();
			}else if (multiplier == 2) {
				SwitchToMultiplier_x1 ();
			}
		}
	}

	/// <summary>
	/// EmitScore cancels only the two timed switches, so a call scheduled here still runs after
	/// emission has begun.
	/// </summary>
	public void SwitchToNextMultiplier_delayed (float switchingDelay)
	{
		Invoke ("SwitchToNextMultiplier", switchingDelay);
	}

	/// <summary>
	/// Only 2 and 1 do anything; other values, including 3, are ignored.
	/// </summary>
	public void SwitchToMultiplier(int multiplierIndex)
	{
		if (!preventSwitchingToNextMultiplier)
		{
			if (multiplierIndex == 2){
				SwitchToMultiplier_x2 ();
			}

			if (multiplierIndex == 1){
				SwitchToMultiplier_x1 ();
			}
		}
	}

	public int GetMultiplier ()
	{
		return multiplier;
	}

	// Function used to emit multiple score point items...
	public void EmitScore(bool delayedEmitsIfAvailable = true)
	{
		// Stops the countdown, so the multiplier keeps its current value unless a switch method is
		// called later.
		CancelInvoke ("SwitchToMultiplier_x2");
		CancelInvoke ("SwitchToMultiplier_x1");

		// Delayed path: point i of N spawns at curve(i / N) times emitsTimeSpan, e.g. 4 points
		// over 1 s on a straight line come at 0.25, 0.5, 0.75 and 1 s. This path does not call
		// ShowDestroyedMultiplierText itself.
		if (emitsTimeSpan != 0 && delayedEmitsIfAvailable)
		{
			float time = 0;

			for (int i = 1; i <= scorePoints; i++)
			{
				// With scorePoints at 0 or below, the loop body never runs.
				time = Mathf.Max (0f, emitsOverTimeSpan.Evaluate((float) i / (float) scorePoints) * emitsTimeSpan);

				Invoke ("InstantiateScorePoint", time); // Invoke it ^__^
			}
		}else {
			// Immediate path: all points appear this frame with the current multiplier, then the
			// result text is shown.
			for (int i = 0; i < scorePoints; i++)
			{
				InstantiateScorePoint ();
			}

			ShowDestroyedMultiplierText ();
		}
	}

	/// <summary>
	/// Exactly one branch adds an instance when the multiplier is 1, 2 or 3; the code below then
	/// works on that last list element.
	/// </summary>
	private void InstantiateScorePoint()
	{
		if (multiplier == 3)
			scorePointsGOs.Add (Instantiate (scorePoint_x3_prefab)); // static method
		
		if (multiplier == 2)
			scorePointsGOs.Add (Instantiate (scorePoint_x2_prefab)); // static method
		
		if (multiplier == 1)
			scorePointsGOs.Add (Instantiate (scorePoint_x1_prefab)); // static method

		scorePointsGOs [scorePointsGOs.Count - 1].transform.parent = scorePointsAccumulator.transform; // Make it child, of the accumulator, so level gets tidy!
		// Set after parenting and in world space, so the point starts exactly at the emitter
		// whatever the accumulator's transform.
		scorePointsGOs [scorePointsGOs.Count - 1].transform.position = transform.position; // Start its trajectory, from the position of the Emitter!

		ScorePointController scorePointController = scorePointsGOs [scorePointsGOs.Count - 1].GetComponent <ScorePointController> ();

		// Hands the multiplier current at spawn time and the earned sound name to the point's
		// ScorePointController.
		scorePointController.SetMultiplier (multiplier);
		scorePointController.scoreEarned_sound = scoreEarned_sound;
	}

	public void ShowDestroyedMultiplierText ()
	{
		transform.parent = destroyedEmitters_accumulator.transform; // So that the gameobject accumulats in the "DestroyedScoreEmittersAccumulator", and it's order in policy... :3

		// Shows the product, e.g. 250 points at multiplier 2 read 500; all three meshes get it,
		// though only one is switched on below.
		multiplierCircle_x3_textMesh.text = (scorePoints * multiplier).ToString ();
		multiplierCircle_x2_textMesh.text = (scorePoints * multiplier).ToString ();
		multiplierCircle_x1_textMesh.text = (scorePoints * multiplier).ToString ();

		// Zeroes the world z angle while keeping x and y, so the text sits level however the
		// emitter is turned.
		multiplierCircle_x3_textMesh.transform.eulerAngles = new Vector3 (multiplierCircle_x3_textMesh.transform.eulerAngles.x,
		                                                                  multiplierCircle_x3_textMesh.transform.eulerAngles.y,
		                                                                  0);

		multiplierCircle_x2_textMesh.transform.eulerAngles = new Vector3 (multiplierCircle_x2_textMesh.transform.eulerAngles.x,
		                                                                  multiplierCircle_x2_textMesh.transform.eulerAngles.y,
		                                                                  0);

		multiplierCircle_x1_textMesh.transform.eulerAngles = new Vector3 (multiplierCircle_x1_textMesh.transform.eulerAngles.x,
		                                                                  multiplierCircle_x1_textMesh.transform.eulerAngles.y,
		                                                                  0);
		// Only the text of the current multiplier is activated, and its sound is played through
		// MasterAudio.
		if (multiplier == 3)
		{
			multiplierCircle_x3_textMesh.gameObject.SetActive (true);
			MasterAudio.PlaySoundAndForget (multiplier_x3_emitSound);
		}

		if (multiplier == 2)
		{
			multiplierCircle_x2_textMesh.gameObject.SetActive (true);
			MasterAudio.PlaySoundAndForget (multiplier_x2_emitSound);
		}
		
		if (multiplier == 1)
		{
			multiplierCircle_x1_textMesh.gameObject.SetActive (true);
			MasterAudio.PlaySoundAndForget (multiplier_x1_emitSound);
		}
	}
}
