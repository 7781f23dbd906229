/*
 * Moves a 2D projectile in a straight line at a constant speed along the direction given by its
 * propulsion angle, and schedules its destruction once it is farther than lifeDistance from its
 * source position. Start fixes the direction and overwrites sourcePosition, so SetPropulsionAngle
 * must be called before Start, and a SetSourcePosition call only takes effect if made after Start.
 */
using UnityEngine;

public class MissileController : MonoBehaviour {
		private GameObject sender;
		private Vector3 sourcePosition;	// experimental

		// Propulsion system
		private Vector2 propulsionDirection;
		private float power;
		private float propulsionAngle;
		private float speed;

		private float lifeDistance;
		private bool offScreenDestroy;
		private Rigidbody2D GOrigidbody2D;


		// Use this for initialization
		void Start () {
			sourcePosition = transform.position;
			GOrigidbody2D = GetComponent<Rigidbody2D>();

			// Unit vector built from the angle in degrees, e.g. 90 gives (0, 1). Later calls to
			// SetPropulsionAngle do not change it.
			propulsionDirection = new Vector2 (Mathf.Cos(HelperFunctions.DegToRad(propulsionAngle)), Mathf.Sin(HelperFunctions.DegToRad(propulsionAngle)));
		}
		
		// Update is called once per frame
		void Update () {
			if (Vector2.Distance(sourcePosition, transform.position) > lifeDistance)
			{
				// Destruction is delayed by one second. With lifeDistance left at 0, any movement
				// away from the source triggers it.
				Destroy(transform.gameObject, 1f);
			}
		}
		
		void FixedUpdate ()
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so speed 150 with a 0.02
			// s step moves the missile 3 units per physics step.
			float distance = speed * Time.deltaTime;
			GOrigidbody2D.MovePosition(GOrigidbody2D.position + distance * propulsionDirection);
		
		}
		
		public void SetPropulsionAngle(float requestedAngle)
		{
			propulsionAngle = requestedAngle;
		}

		public float GetPropulsionAngle()
		{
			return propulsionAngle;
		}

		public void SetSpeed(float requestedSpeed)
		{
			speed = requestedSpeed;
		}

		public Vector2 GetVelocity()
		{
			// Velocity in units per second, taken from the direction fixed in Start.
			return speed * propulsionDirection;
		}

		public void SetSender(GameObject requestedSender)
		{
			sender = requestedSender;
		}

		public void SetSourcePosition(Vector3 position)
		{
			sourcePosition = position;
		}

		public void SetLifeDistance(float requestedLifeDistance)
		{
			lifeDistance = requestedLifeDistance;
		}

		public void SetOffScreenDestroy(bool requestedBoolean)
		{
			offScreenDestroy = requestedBoolean;
		}
		 

		public void SetPower(float requestedPower)
		{
			power = requestedPower;
		}
		
		public float GetPower()
		{
			return power;
		}
	}
