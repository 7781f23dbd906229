/*
 * Spawns a portal effect and plays a sound at the point where an object leaves the playfield. On
 * its first Update it works out the object's starting edge from the native screen size. The first
 * time it exits a trigger tagged OffscreenDestroyer, it clamps its position onto that edge and
 * creates the portal there, once only.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class EnemyPortal : MonoBehaviour 
{
	public GameObject portalPrefab;
	public string portalSoundGroupName;

	Side side;
	bool played;
	bool initialized;
	Vector2 playfieldSize;

	float portalAngle;
	Vector2 portalPosition;

	TemporaryObjectsCreator temporaryObjectsCreator;

	void Start ()
	{
		temporaryObjectsCreator = GameObject.Find ("Systems").GetComponent<TemporaryObjectsCreator> ();
	}

	void Update ()
	{
		if (!initialized)
		{
			playfieldSize = HelperFunctions.GetNativeScreenSize (true);
			if (transform.position.x >= playfieldSize.x/2f)
			{
				side = Side.Right;
				portalAngle = 180f;
			}
			if (transform.position.x <= -playfieldSize.x/2f)
			{
				side = Side.Left;
				portalAngle = 0f;
			}
			// The checks run in order and later ones win, so a start beyond both the right and top
			// edges ends as Top with angle -90.
			if (transform.position.y >= playfieldSize.y/2f)
			{
				side = Side.Top;
				portalAngle = -90f;
			}
			if (transform.position.y <= -playfieldSize.y/2f)
			{
				side = Side.Bottom;
				portalAngle = 90f;
			}
			initialized = true;
		}
	}

	void OnTriggerExit2D (Collider2D returnedCollider)
	{
		if (!played && returnedCollider.tag == "OffscreenDestroyer")
		{
			if (side == Side.Right)
				portalPosition = new Vector2 (playfieldSize.x/2f, transform.position.y);
			if (side == Side.Left)
				portalPosition = new Vector2 (-playfieldSize.x/2f, transform.position.y);
			if (side == Side.Top)
				portalPosition = new Vector2 (transform.position.x, playfieldSize.y/2f);
			if (side == Side.Bottom)
				portalPosition = new Vector2 (transform.position.x, -playfieldSize.y/2f);
			
			// The portal is rotated by the edge angle minus 90, so Right (180) gives 90.
			temporaryObjectsCreator.Create (portalPrefab, portalPosition, portalAngle-90f, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
			MasterAudio.PlaySoundAndForget (portalSoundGroupName);
			played = true;
		}
	}
}
