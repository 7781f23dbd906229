/*
 * Builds a grid of background sprite instances colored by two gradients, in the editor or at
 * runtime, when the create flag is ticked. Update treats create as a one-shot button: it runs
 * Create and clears the flag. Create wipes all children, adds a fresh accumulator, and lays out
 * requestedPartsX columns of requestedPartsY parts, stepping by the sprite's world size times each
 * part's scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CreateBGParts : MonoBehaviour
{
	public bool create = false;
	
	public GameObject BGPartPrefab;
	private GameObject accumulator;
	private GameObject[] accumulators;
	
	public int requestedPartsX;
	public int requestedPartsY;
	public bool maintainPixelPerfectScale = false;
	
	public Gradient xGradient;
	public Gradient yGradient;
	
	private float pixelsPerUnit;
	
	private int lastRequestedPartsX = -1;
	private int lastRequestedPartsY = -1;

	void Update ()
	{
		if (create)
		{
			Create ();
			create = false;
		}
	}
	
	private void Create ()
	{
		// The count is read once and child 0 is destroyed on each pass, so every child present at
		// the start is removed.
		for (int i = transform.childCount, j = 0; j < i; j ++)
			DestroyImmediate (transform.GetChild (0).gameObject);
		
		accumulator = new GameObject (name + " Accumulator");
		
		accumulator.transform.parent = this.transform;
		
		accumulator.transform.localPosition = Vector3.zero;
		accumulator.transform.localEulerAngles = Vector3.zero;
		accumulator.transform.localScale = Vector3.one;
		
		pixelsPerUnit = BGPartPrefab.GetComponent <SpriteRenderer> ().sprite.pixelsPerUnit;
		
		// Sprite size in world units, e.g. a 512-pixel-wide sprite at 100 pixels per unit is 5.12
		// units wide.
		Vector2 BGPartSpriteScale = new Vector2 (BGPartPrefab.GetComponent <SpriteRenderer> ().sprite.rect.width / pixelsPerUnit, BGPartPrefab.GetComponent <SpriteRenderer> ().sprite.rect.height / pixelsPerUnit);
		
		GameObject BGPart; // To provide instances !
		
		Vector3 partPosition = new Vector3 (transform.position.x, transform.position.y, transform.position.z + BGPartPrefab.transform.position.z);
		Vector3 depictedScale = Vector3.one;
		
		for (int i = 0; i < requestedPartsX; i ++)
		{
			for (int j = 0; j < requestedPartsY; j ++)
			{
				BGPart = Instantiate (BGPartPrefab);
				
				BGPart.transform.parent = accumulator.transform;
				
				BGPart.transform.position = partPosition;
				BGPart.transform.localEulerAngles = Vector3.zero;
				
				if (maintainPixelPerfectScale)
					PixelPerfectScale (BGPart);
				
				// The step to the next row and column uses the scale of the part just placed.
				depictedScale = BGPart.transform.localScale;
				
				
				// Sampling i / requestedPartsX never reaches 1: with 4 columns the gradient is
				// read at 0, 0.25, 0.5 and 0.75. The two colors are then multiplied channel by
				// channel.
				Color xMultiplierColor = xGradient.Evaluate ((float) i / (float) requestedPartsX);
				Color yMultiplierColor = yGradient.Evaluate ((float) j / (float) requestedPartsY);
				
				BGPart.GetComponent <SpriteRenderer> ().color = new Color (xMultiplierColor.r * yMultiplierColor.r, xMultiplierColor.g * yMultiplierColor.g, xMultiplierColor.b * yMultiplierColor.b, xMultiplierColor.a * yMultiplierColor.a);
				
				partPosition = new Vector3 (partPosition.x, partPosition.y + BGPartSpriteScale.y * depictedScale.y, partPosition.z);
			}
			
			// Next column: y returns to this object's y while x advances one part width.
			partPosition = new Vector3 (partPosition.x + BGPartSpriteScale.x * depictedScale.x, transform.position.y, partPosition.z);
		}
		
		lastRequestedPartsX = requestedPartsX;
		lastRequestedPartsY = requestedPartsY;
	}
	
	private Vector3 PixelPerfectScale (GameObject GO)
	{
		Vector3 scale = Vector3.one;

		// Scale grows with distance from the camera, relative to the camera's distance from z = 0,
		// e.g. camera at z -10 and part at z 5 give 15 / 10 = 1.5.
		float cameraConstant = -Camera.main.transform.position.z;
		float GODistance = GO.transform.position.z - Camera.main.transform.position.z;

		GO.transform.localScale = scale / cameraConstant * GODistance;
		
		return GO.transform.localScale;
	}
}
