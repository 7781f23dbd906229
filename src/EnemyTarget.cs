/*
 * Marker that a targeter enemy travels to, optionally following another object, the targeted.
 * SetTargeter, and usually SetTargeted and UseStickToTarget, must be called before Start runs.
 * Start reads the targeter to rename the marker, point the targeter's GoToTarget at it, and
 * register it with the targeter's EnemyDestroyer so both are destroyed together.
 */
using UnityEngine;

public class EnemyTarget : MonoBehaviour
{
    private GameObject targeted;
    private GameObject targeter;

    private EnemyDestroyer targeter_enemyDestroyer;
    private bool usesStickToTarget;
    private bool targeterHasEntered;
    private StickToTarget stickToTarget;

    private void Start()
    {
        name = targeter.name + "_Target";
        targeter.GetComponent<GoToTarget>().target = gameObject;

        stickToTarget = GetComponent<StickToTarget>();

        targeter_enemyDestroyer = targeter.GetComponent<EnemyDestroyer>();

        if(targeter_enemyDestroyer)
        {
            targeter_enemyDestroyer.attachedGameObjects.Add(gameObject);
        }

        // A marker already put under the targeted object's accumulator by UseStickToTarget(false)
        // stays there, so it keeps following its target.
        if(!targeted || transform.parent != targeted.transform.FindChild("EnemiesTargetsAccumulator_" + targeted.name))
        {
            transform.parent = GameObject.Find("EnemiesTargetsAccumulator_World").transform;
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if(collider.gameObject == targeter)
        {
            targeterHasEntered = true;
        }
    }

    /// <summary>
    /// Clearing after each frame's updates makes TargeterHasEnteredTarget true only in the frame
    /// the targeter's trigger entry happened, not while it stays inside.
    /// </summary>
    private void LateUpdate()
    {
        targeterHasEntered = false;
    }

    public void SetTargeted(GameObject requestedGO)
    {
        targeted = requestedGO;
    }

    public void SetTargeter(GameObject requestedGO)
    {
        targeter = requestedGO;
    }

    public void UseStickToTarget(bool requestedBool)
    {
        if(targeted)
        {
            // Assigns requestedBool to usesStickToTarget and branches on it.
            if(usesStickToTarget = requestedBool)
            {
                if(!stickToTarget)
                {
                    stickToTarget = gameObject.AddComponent<StickToTarget>();
                }

                GetComponent<StickToTarget>().SetTarget(targeted);
                transform.parent = GameObject.Find("EnemiesTargetsAccumulator_World").transform;
            }
            else
            {
                if (stickToTarget)
                {
                    Destroy(gameObject.GetComponent<StickToTarget>());
                }

                // Under the targeted object's "EnemiesTargetsAccumulator_<name>" child, the marker
                // moves with the target through the hierarchy instead of through StickToTarget.
                transform.parent = targeted.transform.FindChild("EnemiesTargetsAccumulator_" + targeted.name).transform;
            }

            // Reparenting keeps world scale by changing localScale, so it is reset to 1 here.
            transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The flags apply in order and later ones overwrite earlier ones. Because localToWorld
    /// defaults to true, SetPosition(p, true) ends at p itself unless localToWorld is passed as
    /// false. With localToWorld, z becomes 0 from the Vector2 conversion.
    /// </summary>
    public void SetPosition(Vector2 requestedPosition, bool localToTargeted = false, bool localToTargeter = false, bool localToWorld = true)
    {
        if(localToTargeted)
        {
            transform.position = targeted.transform.position + new Vector3(requestedPosition.x, requestedPosition.y, transform.position.z);
        }

        if (localToTargeter)
        {
            transform.position = targeter.transform.position + new Vector3(requestedPosition.x, requestedPosition.y, transform.position.z);
        }

        if (localToWorld)
        {
            transform.position = requestedPosition;
        }
    }

    public bool TargeterHasEnteredTarget()
    {
        return targeterHasEntered;
    }
}
