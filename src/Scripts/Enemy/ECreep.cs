/*
 * Pushes a creep enemy forward at constant acceleration and shapes its path by movementPattern.
 * Pattern 0 and any unlisted value fly straight, 1 and 2 weave with a mirrored sine yaw torque,
 * and 3 and 4 zigzag with mirrored 90-degree turns. An instance that overlaps World geometry when
 * enabled switches itself off.
 */
using UnityEngine;

public class ECreep : MonoBehaviour
{
    private EMain eMain;
    private float movementSpeed= 70;

    public SphereCollider worldCol;
    public int movementPattern;
    private int movementState;
    private float moveTimer;
    
    private Quaternion fromRot;
    private Quaternion toRot;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        movementState = 0;
        moveTimer = 0;

        if (Physics.CheckSphere(transform.position, worldCol.radius, 1 << LayerMask.NameToLayer("World")))
        {
            gameObject.SetActive(false);
        }
    }

    private void FixedUpdate()
    {
        switch (movementPattern)
        {
            case 0:
            default:
                //straight forwards at x speed
                eMain.rb.AddRelativeForce(0,0,movementSpeed, ForceMode.Acceleration);
                break;
            case 1:
            case 2:
                //sinusoidal rotation
                float sinSpeed = movementPattern == 1 ? 2 : -2;
                float sinConst = 2;
                
                moveTimer += Time.fixedDeltaTime;

                eMain.rb.AddRelativeForce(0,0,movementSpeed, ForceMode.Acceleration);
                eMain.rb.AddRelativeTorque(0 , Mathf.Sin(moveTimer * sinSpeed) * sinConst, 0, ForceMode.Acceleration);
                
                break;
            case 3:
            case 4:
                //zigzag turns
                
                eMain.rb.AddRelativeForce(0,0,movementSpeed, ForceMode.Acceleration);

                switch (movementState)
                {
                    // States 0 and 2 fly straight for 1 s, then capture a target rotation that
                    // turns forward onto local right or left. Pattern 3 turns right first and
                    // pattern 4 turns left first.
                    case 0:
                    case 2:
                        if (moveTimer >= 1)
                        {
                            fromRot = eMain.rb.rotation;
                            toRot = Quaternion.FromToRotation (eMain.rb.transform.forward, movementState == 0 ? 
                                (movementPattern == 3 ? transform.right :  -transform.right) : 
                                (movementPattern == 3 ? -transform.right : transform.right)) * eMain.rb.rotation;
                            moveTimer = 0;
                            movementState++;
                        }
                        break;
                    case 1:
                    case 3:
                        
                        // States 1 and 3 slerp to the target and reach it after 0.2 s (timer × 5 =
                        // 1). They hold until 0.25 s, then move on, wrapping from state 3 back to
                        // 0.
                        eMain.rb.MoveRotation(Quaternion.Slerp(fromRot, toRot, moveTimer * 5));

                        if (moveTimer >= 0.25f)
                        {
                            moveTimer=0;
                            movementState++;

                            if (movementState > 3)
                            {
                                movementState = 0;
                            }
                        }
                        break;
                }
                
                // The timer advances after the state checks, so a freshly reset timer already
                // holds one physics step on the next call.
                moveTimer += Time.fixedDeltaTime;
                break;

        }
    }
}
