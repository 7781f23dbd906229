/*
 * Moves a 2D rigidbody from the Horizontal and Vertical axes. Update samples the input, and
 * FixedUpdate applies it with MovePosition at the speed chosen by SwitchToShootingON or
 * SwitchToShootingOFF.
 */
using UnityEngine;

public class MovementModule : MonoBehaviour
{
    [Header("Dependencies")]
    Rigidbody2D selfRigidbody;
   

    [Header("Movement Settings")]
    public float movementSpeed_shooting_OFF = 5;
    public float movementSpeed_shooting_ON = 2.5f;
    float movementSpeed;
    Vector2 movementInterpolationVector;
    float horizontalAxis;
    float verticalAxis;
    

    void Start()
    {
        selfRigidbody = GetComponent<Rigidbody2D>();

        SwitchToShootingOFF();
    }

    void Update()
    {
        horizontalAxis = Input.GetAxis("Horizontal");
        verticalAxis = Input.GetAxis("Vertical");
        
        movementInterpolationVector = new Vector2(horizontalAxis, verticalAxis);
        if(movementInterpolationVector.magnitude > 1) //Clamp speed so the diagonal movement is not faster than the orogonal movement
        {
            // Full diagonal input (1,1) has length about 1.41 and becomes about (0.71,0.71).
            // Smaller analog input is kept as it is.
            movementInterpolationVector.Normalize();
        }
    }
    
    void FixedUpdate()
    {
        // With speed 5 and a 0.02 s step, full input moves 0.1 units per step.
        Vector2 movement = movementInterpolationVector * movementSpeed * Time.fixedDeltaTime;
        selfRigidbody.MovePosition(selfRigidbody.position + movement);
    }

    public float GetHorizontalAxis()
    {
        return horizontalAxis;
    }



    public void SwitchToShootingOFF()
    {
        movementSpeed = movementSpeed_shooting_OFF;
    }

    public void SwitchToShootingON()
    {
        movementSpeed = movementSpeed_shooting_ON;
    }
}
