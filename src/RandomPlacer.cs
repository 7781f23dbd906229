/*
 * Generates a set of prefab instances inside a box or circle area, then sets their sorting order
 * and colours from their z positions. The public booleans work as Inspector buttons:
 * ExecuteInEditMode lets Update run in the editor, where each flag that is set triggers its step
 * once and is then cleared, and Start clears them all so none fires on load.
 * generate_allOfTheAbove_ sets the other three flags, which then run in the order create, sort,
 * colour within the same Update, so the later steps see the new positions.
 */
using System;
using UnityEngine;

using System.Collections.Generic;

[ExecuteInEditMode]
public class RandomPlacer : MonoBehaviour
{
    public List<GameObject> instancePrefabs = new List<GameObject>();
    [SerializeField, HideInInspector] List<GameObject> generatedInstances = new List<GameObject>();
    public int instancesNumber;

    public bool createAndPosition;
    public AnimationCurve zAxisDistributionCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public bool setSortingOrder;
    public bool setColors;
    public bool generate_allOfTheAbove_;

    public bool pickRandomColor;
    public Gradient gradient;
    public float maxColorImprecision;

    GameObject accumulator;

    public BoxCollider boxCollider;
    public CircleCollider2D circleCollider;
    public CircleCollider2D exclusive_circleCollider;

    public string background_sortingLayerName;
    public string foreground_sortingLayerName;

    float colorDistance;

    /// <summary>
    /// A value of -1 means the box collider's z size is used as the colour distance. With no box
    /// collider, the value -1 itself is used.
    /// </summary>
    public float requestedColorDistance = -1f;

    void Start ()
    {
        generate_allOfTheAbove_ = false;
        createAndPosition = false;
        setSortingOrder = false;
        setColors = false;
    }

	void Update ()
	{
        if(generate_allOfTheAbove_)
        {
            generate_allOfTheAbove_ = false;
            createAndPosition = true;
            setSortingOrder = true;
            setColors = true;
        }

		if(createAndPosition)
        {
            // The same resolution runs before each step, but only SetColors reads colorDistance.
            if (requestedColorDistance == -1f)
            {
                if (boxCollider)
                {
                    colorDistance = boxCollider.size.z;
                }
                else
                {
                    colorDistance = requestedColorDistance;
                }
            }
            else
            {
                colorDistance = requestedColorDistance;
            }
            CreateAndPositionInstances();

            createAndPosition = false;
        }

        if(setSortingOrder)
        {
            if (requestedColorDistance == -1f)
            {
                if (boxCollider)
                {
                    colorDistance = boxCollider.size.z;
                }
                else
                {
                    colorDistance = requestedColorDistance;
                }
            }
            else
            {
                colorDistance = requestedColorDistance;
            }
            SetSortingOrder();

            setSortingOrder = false;
        }

        if(setColors)
        {
            if (requestedColorDistance == -1f)
            {
                if (boxCollider)
                {
                    colorDistance = boxCollider.size.z;
                }
                else
                {
                    colorDistance = requestedColorDistance;
                }
            }
            else
            {
                colorDistance = requestedColorDistance;
            }
            SetColors();

            setColors = false;
        }
	}

    void CreateAndPositionInstances()
    {
        // used to remove pre-existing children
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }

        generatedInstances.Clear();

        // Instance positions are set in world space after parenting, so the accumulator only
        // groups them and does not shift where they land.
        accumulator = new GameObject(name + " Accumulator");
        accumulator.transform.parent = gameObject.transform;
        accumulator.transform.localPosition = Vector3.zero;
        accumulator.transform.localEulerAngles = Vector3.zero;
        accumulator.transform.localScale = Vector3.one;

        // Prefabs are used in turn: with three prefabs A, B and C and seven instances, the order
        // is A B C A B C A.
        int instancePrefabsIndex = 0;

        for (int i = 0; i < instancesNumber; i++)
        {
            generatedInstances.Add(Instantiate(instancePrefabs[instancePrefabsIndex]));
            generatedInstances[generatedInstances.Count - 1].transform.parent = accumulator.transform;

            float weightedRand = HelperFunctions.WeightedRand(zAxisDistributionCurve);
            if (boxCollider)
            {
                float posZ_minmax = boxCollider.size.z / 2f;
                // Depth maps the curve-weighted value from 0..1 onto minus to plus half of the
                // box's z size, then truncates it to a whole number: a z size of 20 and a value of
                // 0.25 give -5. x and y are truncated toward zero in the same way, so -4.7 becomes
                // -4.
                float posZ = (int)HelperFunctions.ImageOf(weightedRand, new Vector2(0f, -posZ_minmax), new Vector2(1f, posZ_minmax), true, posZ_minmax, true, -posZ_minmax);

                Vector3 newPos = gameObject.transform.position + boxCollider.center + new Vector3((int)UnityEngine.Random.Range(-boxCollider.size.x / 2f, boxCollider.size.x / 2f), (int)UnityEngine.Random.Range(-boxCollider.size.y / 2f, boxCollider.size.y / 2f), posZ);
                generatedInstances[generatedInstances.Count - 1].transform.position = newPos;
            }

            // When both colliders are set, the circle placement replaces the box one, z included,
            // since z then comes from this object.
            if (circleCollider)
            {
                if (exclusive_circleCollider)
                {
                    Vector2 randomInsideUnitCircle2 = UnityEngine.Random.insideUnitCircle;
                    // Places the point in the ring between the two radii. The distance is the
                    // inner radius plus the random vector's length times weightedRand times the
                    // ring width: radii of 10 and 4, length 0.5 and weight 1 give 4 + 0.5 × 6 = 7.
                    Vector2 exclusionZone = randomInsideUnitCircle2 * (weightedRand * (circleCollider.radius - exclusive_circleCollider.radius)) + randomInsideUnitCircle2.normalized * exclusive_circleCollider.radius;
                    Vector3 newPos = gameObject.transform.position + new Vector3(circleCollider.offset.x, circleCollider.offset.y, 0f) + new Vector3(exclusionZone.x, exclusionZone.y, 0);
                    generatedInstances[generatedInstances.Count - 1].transform.position = newPos;
                }
                else
                {
                    // Without an exclusion circle, the distance from the centre is the random
                    // length times weightedRand times the radius, anywhere in the disc.
                    Vector2 randomInsideUnitCircle = UnityEngine.Random.insideUnitCircle * (weightedRand * circleCollider.radius);
                    Vector3 newPos = gameObject.transform.position + new Vector3(circleCollider.offset.x, circleCollider.offset.y, 0f) + new Vector3(randomInsideUnitCircle.x, randomInsideUnitCircle.y, 0);
                    generatedInstances[generatedInstances.Count - 1].transform.position = newPos;
                }
            }

            instancePrefabsIndex++;
            if(instancePrefabsIndex >= instancePrefabs.Count)
            {
                instancePrefabsIndex = 0;
            }
        }
    }

    /// <summary>
    /// This walks the generated instances, which are saved with the scene, so it also works after a
    /// reload or after instancesNumber has changed since the last generation.
    /// </summary>
    void SetSortingOrder()
    {
        for (int i = 0; i < generatedInstances.Count; i++)
        {
            SpriteRenderer sr = generatedInstances[i].GetComponent<SpriteRenderer>();
            // Lower z gives a higher order, so nearer objects draw on top. z -3 gives order 3 and
            // the foreground layer, and z 5 gives -5 and the background. Order 0, which includes
            // any z between -1 and 1 after truncation, counts as foreground.
            sr.sortingOrder = -(int)generatedInstances[i].transform.position.z;

            if(sr.sortingOrder >= 0)
            {
                sr.sortingLayerName = foreground_sortingLayerName;
            }

            else
            {
                sr.sortingLayerName = background_sortingLayerName;
            }
        }
    }

    void SetColors()
    {
        for (int i = 0; i < generatedInstances.Count; i++)
        {
            if (pickRandomColor)
            {
                // Each instance needs a SpriteRenderer, and here it gets a colour from a uniformly
                // random point on the gradient.
                generatedInstances[i].GetComponent<SpriteRenderer>().color = gradient.Evaluate(UnityEngine.Random.Range(0f, 1f));
            }
            else
            {
                // The gradient is sampled at the absolute value of z / colorDistance plus a random
                // jitter of up to maxColorImprecision either way: z 5 and a colorDistance of 20
                // give about 0.25.
                generatedInstances[i].GetComponent<SpriteRenderer>().color = gradient.Evaluate(Mathf.Abs(generatedInstances[i].transform.position.z / (colorDistance) + UnityEngine.Random.Range(-maxColorImprecision, maxColorImprecision)));
            }
        }
    }
}
