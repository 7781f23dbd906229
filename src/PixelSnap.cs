/*
 * Rounds the object's world position to the nearest multiple of unitsPerPixel on every axis. It
 * does this each frame in LateUpdate, after the Update calls have moved it, so the object lands on
 * a fixed grid.
 */
using UnityEngine;

public class PixelSnap : MonoBehaviour
{
    public float unitsPerPixel = 0.05f;

    void Start ()
    {
    }

    void LateUpdate()
    {
        Vector3 currentPos = transform.position;
        Vector3 newPos = transform.position;

        // Example: with the default step of 0.05, x = 1.23 gives 1.23 / 0.05 = 24.6, which rounds
        // to 25, so x becomes 1.25.
        float xRounded = RoundToStep(currentPos.x, unitsPerPixel);
        float yRounded = RoundToStep(currentPos.y, unitsPerPixel);
        float zRounded = RoundToStep(currentPos.z, unitsPerPixel);

        bool needsXSnap = currentPos.x != xRounded;
        bool needsYSnap = currentPos.y != yRounded;
        bool needsZSnap = currentPos.z != zRounded;

        if( needsXSnap ) { newPos = new Vector3( xRounded, newPos.y, newPos.z ); }
        if( needsYSnap ) { newPos = new Vector3( newPos.x, yRounded, newPos.z ); }
        if( needsZSnap ) { newPos = new Vector3( newPos.x, newPos.y, zRounded ); }

        transform.position = newPos;
    }

    /// <summary>
    /// step must be nonzero; zero gives infinity or NaN.
    /// </summary>
    float RoundToStep(float value, float step)
    {
        return Mathf.RoundToInt(value / step) * step;
    }
}
