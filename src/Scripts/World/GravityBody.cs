/*
 * Pulls a rigidbody toward the strongest of the gravity hooks supplied by SolarController and
 * tilts it upright near the surface. Every t1Interval, Update picks the hook with the strongest
 * pull. Every t2Interval, it raycasts against that hook's collider to find the surface normal and
 * distance. FixedUpdate smooths that direction into gravityVec and applies it as a velocity
 * change. Trigger contact with World objects sets isGrounded and makes both checks run on the next
 * Update, while negative timer values hold the checks off until the timers count back up.
 */
using System.Collections.Generic;
using UnityEngine;

public class GravityBody : MonoBehaviour
{
    #region Custom Structs
    private struct gravHookData
    {
        public Vector3 pos;
        public float mass;
        public Collider col;

        public gravHookData(Vector3 p, float m, Collider c)
        {
            pos = p;
            mass = m;
            col = c;
        }
    }
    #endregion

    #region Global Variables
    /// <summary>
    /// Negative, so pull values come out negative and the strongest hook is the most negative one.
    /// </summary>
    private float gravitationalConstant = -10f;
    public float mass = 1f;
    public bool gravOnlyFromSingularity;
    public bool suspendGravTillCol;

    /// <summary>
    /// Maximum length for both surface raycasts.
    /// </summary>
    public float gravAttractDist = float.PositiveInfinity;
    public float gravLevelDist = 8f;
    public float gravLevelStrength = 0.1f;
    public float gravityVecSmoothTime = 0.07f;
    // Final combined gravity vector after smoothing
    public Vector3 gravityVec { get; private set; } = Vector3.zero;
    // Newest gravity vector
    private Vector3 pullVec = Vector3.zero;
    /// <summary>
    /// Velocity state that SmoothDamp carries from one physics step to the next.
    /// </summary>
    private Vector3 gravityVel = Vector3.zero;
    // Distance to ground
    public float distToSurface { get; private set; } = float.PositiveInfinity;
    // Pull strength
    public float pullForce { get; private set; }
    public bool isGrounded { get; private set; } // is grounded is detected as trigger

    private Vector3 myPos = Vector3.zero;
    private Rigidbody rb;
    private List<gravHookData> gravHooks = new List<gravHookData>();
    private RaycastHit hit1;
    private RaycastHit hit2;
    private Ray ray;

    public float t1Interval = 0.1f; // Every x seconds, run through SelectGravHook
    public float t2Interval = 0.04f; // Every x seconds, run through UpdatePullVec
    private gravHookData curGravHook;
    /// <summary>
    /// Time accumulated toward each check; a negative value delays the first check by that many
    /// seconds.
    /// </summary>
    private float t1, t2;
    #endregion

    #region Unity Method
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        GetGravhooks();
    }

    private void OnEnable()
    {
        myPos = transform.position;
        gravityVec = Vector3.zero;
        pullVec = Vector3.zero;
        gravityVel = Vector3.zero;
        isGrounded = false;
        distToSurface = float.PositiveInfinity;

        if (suspendGravTillCol)
        {
            // Negative infinity never reaches the interval, so gravity stays off until a World
            // trigger resets the timers.
            t1 = float.NegativeInfinity;
            t2 = float.NegativeInfinity;
        }
        else
        {
            // Starting at the interval makes both checks run on the first Update.
            t1 = t1Interval;
            t2 = t2Interval;
        }

        GetGravhooks();
    }

    private void Update()
    {
        myPos = transform.position;
        // Find the highest gravhook
        t1 += Time.deltaTime;
        if (t1 >= t1Interval)
        {
            SelectGravHook();
            t1 -= t1Interval;
        }

        // Find the next vector
        t2 += Time.deltaTime;
        if (t2 >= t2Interval)
        {
            UpdatePullVec();
            t2 -= t2Interval;
        }
    }

    private void FixedUpdate()
    {
        ApplyGravity();
    }
    #endregion

    public void GetGravhooks()
    {
        gravHooks.Clear();
        if (SolarController.SharedInstance)
        {
            List<GameObject> tempList = SolarController.SharedInstance.GetCachedGravHooks();
            foreach (GameObject g in tempList)
            {
                if (gravOnlyFromSingularity)
                {
                    // With gravOnlyFromSingularity set, only hooks whose parent is tagged
                    // Singularity are kept.
                    if (g.transform.parent.CompareTag("Singularity"))
                    {
                        // The hook position is stored as a value at fetch time, so a hook that
                        // moves is not followed until GetGravhooks runs again.
                        gravHooks.Add(new gravHookData(g.transform.position, 
                                                       g.GetComponent<GravityHook>().mass, 
                                                       g.GetComponentInParent<Collider>()));
                    }
                }
                else
                {
                    gravHooks.Add(new gravHookData(g.transform.position, 
                                                   g.GetComponent<GravityHook>().mass, 
                                                   g.GetComponentInParent<Collider>()));
                }
            }
        }
        // Initialize hookdata
        curGravHook.pos = Vector3.zero;
        curGravHook.mass = 0f;
        curGravHook.col = null;
    }

    // Get highest pull from list of gravhooks
    private void SelectGravHook()
    {
        curGravHook.pos = Vector3.zero;
        curGravHook.mass = 0f;
        curGravHook.col = null;
        // Starting at positive infinity lets the first hook win; with no hooks, the selection
        // stays empty and UpdatePullVec leaves pullVec at zero.
        pullForce = float.PositiveInfinity;
        float tempPull = 0f;

        for (int i = 0; i < gravHooks.Count; i++)
        {
            // Check each gravhook. Save the collider/pos with the highest pull
            tempPull = gravitationalConstant * ((gravHooks[i].mass * this.mass) / Mathf.Pow(Vector3.Distance(gravHooks[i].pos, myPos), 1.25f));
            // On a tie, the earlier hook is kept.
            if (tempPull < pullForce)
            {
                pullForce = tempPull;
                curGravHook = gravHooks[i];
            }
        }
    }

    private void UpdatePullVec()
    {
        distToSurface = float.PositiveInfinity;
        pullVec = Vector3.zero;
        // With no selected hook or a massless one, pullVec stays zero and ApplyGravity does
        // nothing.
        if (curGravHook.col == null)
        {
            return;
        }
        else if (curGravHook.mass == 0f)
        {
            return;
        }

        ray.origin = myPos;
        // Points from this body toward the hook's centre.
        ray.direction = -(myPos - curGravHook.pos);

        // First detect collision point using ray to gravhook. Second detect collision and normal from the collider
        if (curGravHook.col.Raycast(ray, out hit1, gravAttractDist))
        {
            // The stored direction points away from the hook; the negative pullForce in
            // ApplyGravity turns it back into a pull toward it.
            pullVec = -ray.direction;
            distToSurface = hit1.distance;

            if (isGrounded)
            {
                pullVec = hit1.normal;
            }
            else
            {
                // Second raycast; This time go against the normal dir
                ray.direction = -hit1.normal;
                if (curGravHook.col.Raycast(ray, out hit2, gravAttractDist))
                {
                    pullVec = hit2.normal;
                    distToSurface = hit2.distance;
                }
            }
        }
    }

    private void ApplyGravity()
    {
        // pullVec is zero while gravity is suspended or no hook is selected.
        if (pullVec.sqrMagnitude == 0f)
        {
            return;
        }

        if (gravityVecSmoothTime <= 0f)
        {
            gravityVec = pullVec;
        }
        else
        {
            // Add smoothing to it, and that is final gravity vector
            gravityVec = Vector3.SmoothDamp(gravityVec, 
                                            pullVec, 
                                            ref gravityVel, 
                                            gravityVecSmoothTime, 
                                            25f / Mathf.Clamp(distToSurface, 1f, 100f), 
                                            Time.fixedDeltaTime);
        }

        // Apply gravity force
        rb.AddForce(gravityVec * pullForce, ForceMode.VelocityChange);
        // Apply gravity 'leveling out' on gameobject to pull it back up
        if (distToSurface <= gravLevelDist)
        {
            Vector3 newUp = transform.InverseTransformDirection(gravityVec.normalized);
            // When the body is more than 90 degrees off, the target up loses its local forward
            // part, so the correction below rolls about the body's forward axis.
            if (Vector3.Angle(rb.transform.up, gravityVec.normalized) > 90f)
            {
                newUp.z = 0f;
            }
            // Rotation that takes the current up onto the target up, applied on top of the current
            // rotation.
            Quaternion lookFromPullVec = Quaternion.FromToRotation(rb.transform.up, transform.TransformDirection(newUp)) * rb.rotation;

            if (gravLevelStrength < 1f)
            {
                // This is the lerp fraction applied on each physics step, and it is doubled when
                // grounded, so 0.1 becomes 0.2.
                rb.MoveRotation(Quaternion.Lerp(rb.rotation, 
                                                lookFromPullVec, 
                                                isGrounded ? gravLevelStrength * 2f : gravLevelStrength));
            }
            else
            {
                rb.MoveRotation(lookFromPullVec);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("World"))
        {
            // The timers are reset only when the grounded state actually changes.
            if (!isGrounded)
            {
                t1 = t1Interval;
                t2 = t2Interval;
            }
            isGrounded = true;
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("World"))
        {
            if (isGrounded)
            {
                t1 = t1Interval;
                t2 = t2Interval;
            }
            isGrounded = false;
        }
    }

    public void SuspendGravity(float duration)
    {
        // Negative timers make both checks wait the given seconds, and clearing pullVec stops the
        // force at once.
        t1 = -duration;
        t2 = -duration;
        pullVec = Vector3.zero;
        distToSurface = float.PositiveInfinity;
    }

    public void ReduceGravity(float maxPullForce)
    {
        // Clamp(value, maxPullForce, 0) caps pulls more negative than the limit, so -300 with a
        // limit of -50 becomes -50, until the next SelectGravHook overwrites it.
        pullForce = Mathf.Clamp(pullForce, maxPullForce, 0f);
    }
}
