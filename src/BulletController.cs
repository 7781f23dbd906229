using UnityEngine;

/// <summary>
/// Flies a bullet at constant speed along its propulsion angle through its rigidbody's velocity.
/// It dies after its life span and, with off-screen destruction on, once it has left the screen
/// (after its ProjectileIdentifier's offscreenDestructionDelay).
/// </summary>
public class BulletController : MonoBehaviour
{
	private GameObject sender;

	// Propulsion system
	private float power;
	private float propulsionAngle;
	private float speed;

	private float lifeSpan;
	private bool offScreenDestroy;
	private bool offScreenDestructionRequested;
	private Rigidbody2D GOrigidbody2D;
	private ProjectileIdentifier projectileIdentifier;

	void Awake ()
	{
		GOrigidbody2D = GetComponent<Rigidbody2D> ();
		projectileIdentifier = GetComponent<ProjectileIdentifier> ();
	}

	void Start ()
	{
		// The setters run right after Instantiate, so the life span is known here.
		Destroy (gameObject, lifeSpan);
	}

	void FixedUpdate ()
	{
		// Set every step, so angle or speed changes made after Start still count.
		GOrigidbody2D.velocity = speed * HelperFunctions.GetVector (propulsionAngle);
	}

	void Update ()
	{
		if (offScreenDestroy && !offScreenDestructionRequested)
		{
			Vector2 screenSize = HelperFunctions.GetNativeScreenSize (true);
			Vector2 fromCamera = transform.position - Camera.main.transform.position;
			if (Mathf.Abs (fromCamera.x) > screenSize.x / 2f || Mathf.Abs (fromCamera.y) > screenSize.y / 2f)
			{
				Destroy (gameObject, projectileIdentifier.offscreenDestructionDelay);
				offScreenDestructionRequested = true;
			}
		}
	}

	public void SetPropulsionAngle (float requestedAngle)
	{
		propulsionAngle = requestedAngle;
	}

	public float GetPropulsionAngle ()
	{
		return propulsionAngle;
	}

	public void SetSpeed (float requestedSpeed)
	{
		speed = requestedSpeed;
	}

	public void SetSender (GameObject requestedSender)
	{
		sender = requestedSender;
	}

	public void SetLifeSpan (float requestedLifeSpan)
	{
		lifeSpan = requestedLifeSpan;
	}

	public void SetOffScreenDestroy (bool requestedBoolean)
	{
		offScreenDestroy = requestedBoolean;
	}

	public void SetPower (float requestedPower)
	{
		power = requestedPower;
	}

	public float GetPower ()
	{
		return power;
	}
}
