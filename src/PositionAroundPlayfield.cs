/*
 * Places the object once, on Awake, at a distance of radius from the world origin, in a direction
 * taken from the target's position plus a random angle offset.
 */
using UnityEngine;


public class PositionAroundPlayfield : MonoBehaviour
{
	public GameObject target;
	public string targetName;

	public float angleOffset_min = 0f;
	public float angleOffset_max = 0f;
    public float radius = 1f;

    void Awake ()
    {
        // A target assigned in the Inspector takes precedence, and the name lookup runs only when
        // none is set and a name is given.
        if (!target && targetName.Length != 0)
        {
            target = GameObject.Find(targetName);
        }

        float refAngle = 0f;
        if (target)
        {
         // Negating the target's normalized position gives the direction from the target toward
         // the world origin. Without a target, the reference angle stays 0.
         refAngle = HelperFunctions.GetAngle(-(target.transform.position.normalized));
        }

        transform.position = HelperFunctions.GetVector(HelperFunctions.UnifyAngle(refAngle + Random.Range(angleOffset_min, angleOffset_max))) * radius;
    }
}
