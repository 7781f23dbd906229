/*
 * Sets or offsets one axis of position, or sets one axis of scale, and each method takes a single
 * float. Despite "Local" in the names, the position methods read and write world position, while
 * the scale methods write localScale.
 */
using UnityEngine;

public class TransformExtensions : MonoBehaviour {

    public void SetLocalPosition_x(float requestedPosition_x){
        // Under a parent the value is a world coordinate, not one relative to the parent.
        transform.position = new Vector3(requestedPosition_x, transform.position.y, transform.position.z);
    }
    public void SetLocalPosition_y(float requestedPosition_y){
        transform.position = new Vector3(transform.position.x, requestedPosition_y, transform.position.z);
    }
    public void SetLocalPosition_z(float requestedPosition_z){
        transform.position = new Vector3(transform.position.x, transform.position.y, requestedPosition_z);
    }


    public void OffsetLocalPosition_x(float requestedOffset_x){
        // Offsets follow the world axes and are not rotated by the object's orientation.
        transform.position = transform.position + new Vector3(requestedOffset_x, 0f, 0f);
    }
    public void OffsetLocalPosition_y(float requestedOffset_y){
        transform.position = transform.position + new Vector3(0f, requestedOffset_y, 0f);
    }
    public void OffsetLocalPosition_z(float requestedOffset_z){
        transform.position = transform.position + new Vector3(0f, 0f, requestedOffset_z);
    }

    /// <summary>
    /// The scale is relative to the parent; a negative value mirrors along that axis.
    /// </summary>
    public void SetLocalScale_x(float requestedScale_x){
        transform.localScale = new Vector3(requestedScale_x, transform.localScale.y, transform.localScale.z);
    }
    public void SetLocalScale_y(float requestedScale_y){
        transform.localScale = new Vector3(transform.localScale.x, requestedScale_y, transform.localScale.z);
    }
    public void SetLocalScale_z(float requestedScale_z){
        transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, requestedScale_z);
    }
}
