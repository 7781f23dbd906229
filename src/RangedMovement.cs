/*
 * Moves the object onto its target while the target is within movementRadius of the object's
 * parent. Otherwise it holds the object on that radius in the target's direction, running in
 * LateUpdate after other scripts have moved the target.
 */
using UnityEngine;


public class RangedMovement : MonoBehaviour
{
    public GameObject target;
    public string targetName = string.Empty;

    public float movementRadius;

    void Start ()
    {
        if (!target && targetName.Length != 0)
        {
            target = GameObject.Find(targetName);
        }
    }
		
	void LateUpdate ()
    {
        if(target)
        {
            // The distance uses x and y only, but the follow branch copies the target's full
            // position, z included.
            if (Vector2.Distance(transform.parent.position, target.transform.position) <= movementRadius)
            {
                transform.position = target.transform.position;
            }

            else
            {
                float angle = Mathf.Atan2(target.transform.position.y - transform.parent.position.y, target.transform.position.x - transform.parent.position.x);
                // Example: with the parent at the origin, a radius of 2 and the target at (3, 4),
                // the distance of 5 exceeds 2, so the object sits at local (1.2, 1.6). The offset
                // is local, so the parent's rotation and scale apply to it.
                transform.localPosition = (movementRadius * (new Vector3(Mathf.Cos(angle), Mathf.Sin(angle))));
            }
        }
    }
}
