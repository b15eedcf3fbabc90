/*
 * Drives the player's camera. Each frame it widens the field of view near singularities and while
 * boosting, and picks a Cinemachine virtual camera from the player's grounded state. It also
 * applies game settings for ground damping and screen shake. FOV is copied to the camera and every
 * virtual camera so they stay in step. In mode 2 the Cinemachine brain is switched off, and
 * FixedUpdate flies the camera's own rigidbody in an orbit around the player.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Cinemachine;
using System.Collections.Generic;

public class PlayerCam : MonoBehaviour
{
    private Camera cam;
    private Rigidbody rb;

    public GameSettings GSData;

    private float defaultFOV = 75f;
    private float boostFOV = 82.5f;
    private float singularityFOV = 175f;
    public Player playerScriptRef;

    public ParticleSystem psSpeedFX;
    private float FOV;
    private float fovDampVel = 0f;

    public int camMode = 0;
    public CinemachineVirtualCamera[] cams;

    private float screenshakeGain = -1f;
    private float groundCamSmooth = 1f;

    private float camOrbitMoveSpeed = 0f;
    private float camOrbitMoveSpeedMax = 25f;
    private float camOrbitRotSpeed = 1.3f;

    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
        cam = GetComponent<Camera>();
        FOV = defaultFOV;
        // Overrides the 82.5 initializer: 75 times 1.1333 is about 85.
        boostFOV = defaultFOV * 1.1333f;
    }

    public void Reset()
    {
        FOV = defaultFOV;
        cam.fieldOfView = FOV;

        foreach (CinemachineVirtualCamera vcam in cams)
        {
            vcam.m_Lens.FieldOfView = FOV;
        }

        SetCamMode(0);
        camOrbitMoveSpeed = 0f;
    }

    private void Update()
    {
        // d is 0 within 10 units of a singularity and 1 at 25 or beyond, including when none exist
        // (infinite distance). Example: at 17.5 units d is 0.5, so a non-boosting target is
        // halfway between 175 and 75, giving 125.
        float d = Mathf.InverseLerp(10f, 25f, GetClosestSingularityDistance());

        float targetFOV = Mathf.Lerp(singularityFOV, playerScriptRef.isBoosting ? boostFOV : defaultFOV, d);
        if (FOV != targetFOV)
        {
            // Smoothing time drops from 0.3 to 0.15 seconds as a singularity gets closer, so the
            // zoom reacts faster.
            FOV = Mathf.SmoothDamp(FOV, targetFOV, ref fovDampVel, Mathf.Lerp(0.15f, 0.3f, d));
            cam.fieldOfView = FOV;

            foreach (CinemachineVirtualCamera vcam in cams)
            {
                vcam.m_Lens.FieldOfView = FOV;
            }
        }

        if (camMode != 2)
        {
            // Mode 2 is left only through an explicit SetCamMode call; otherwise being grounded
            // selects camera 1 and being airborne selects camera 0.
            SetCamMode(playerScriptRef.gravBody.isGrounded ? 1 : 0);
        }

        if (GSData)
        {
            // Runs every frame; both setters return early when the value is unchanged.
            SetGroundCamSmooth(GSData.mGCamSmooth);
            SetScreenshakeGain(GSData.mScreenshakeGain);
        }
    }

    private void FixedUpdate()
    {
        if (camMode == 2)
        {
            if (camOrbitMoveSpeed < camOrbitMoveSpeedMax)
            {
                // Orbit speed ramps up by 5 per second until it reaches the 25 cap; Reset sets it
                // back to 0.
                camOrbitMoveSpeed += Time.fixedDeltaTime * 5f;
            }

            Vector3 targetDir = playerScriptRef.transform.position - transform.position;
            // The orbit radius is the player's distance from the world origin plus 10, never less
            // than solarSize.
            float orbitRadius = Vector3.Distance(Vector3.zero, playerScriptRef.transform.position) + 10f;
            if (orbitRadius < SolarController.SharedInstance.solarSize)
            {
                orbitRadius = SolarController.SharedInstance.solarSize;
            }

            // The torque axis turns forward toward the player, scaled by the angle between them,
            // so a larger misalignment turns harder.
            rb.AddTorque(Vector3.Cross(transform.forward, targetDir).normalized * Vector3.Angle(transform.forward, targetDir) * camOrbitRotSpeed);
            // A constant local x push circles the player; along local z the camera is pushed
            // forward when at or beyond the orbit radius from the origin, and backward when inside
            // it.
            rb.AddRelativeForce(camOrbitMoveSpeed, 0f, Vector3.Distance(Vector3.zero, transform.position) >= orbitRadius ? camOrbitMoveSpeed / 3f : -camOrbitMoveSpeed / 3.3f);
        }
    }

    public void SetCamMode(int mode)
    {
        // Returns before clamping, so repeated calls with the current mode leave priorities and
        // the brain untouched.
        if (mode == camMode)
        {
            return;
        }

        camMode = Mathf.Clamp(mode, 0, 2);

        for (int i = 0; i < cams.Length; i++)
        {
            // The virtual camera at index camMode gets priority 10 and the rest 0, so Cinemachine
            // switches to it.
            cams[i].Priority = (i == camMode) ? 10 : 0;
        }

        // Mode 2 disables the brain so the rigidbody motion in FixedUpdate, not Cinemachine,
        // positions the camera.
        GetComponent<CinemachineBrain>().enabled = camMode != 2;
    }

    private void SetGroundCamSmooth(float smooth)
    {
        // groundCamSmooth starts at 1, so a setting of exactly 1 never reaches the damping
        // assignments below.
        if (groundCamSmooth == smooth)
        {
            return;
        }

        groundCamSmooth = smooth;

        CinemachineTransposer transp = cams[1].GetCinemachineComponent<CinemachineTransposer>();
        // Only the grounded camera is tuned: smooth 0 gives pitch and roll damping 0.65 and
        // horizontal 0.2, while smooth 1 gives 1.3, 2 and 0.6.
        transp.m_PitchDamping = Mathf.Lerp(0.65f, 1.3f, smooth);
        transp.m_YawDamping = 0.65f;
        transp.m_RollDamping = Mathf.Lerp(0.65f, 2f, smooth);

        CinemachineComposer comp = cams[1].GetCinemachineComponent<CinemachineComposer>();
        comp.m_HorizontalDamping = Mathf.Lerp(0.2f, 0.6f, smooth);
        comp.m_VerticalDamping = 0.2f;
    }

    public void SetScreenshakeGain(float gain)
    {
        // The initial -1 makes sure the first real gain is applied.
        if (screenshakeGain == gain)
        {
            return;
        }

        screenshakeGain = gain;

        for (int i = 0; i < cams.Length; i++)
        {
            CinemachineImpulseListener listener = cams[i].GetComponent<CinemachineImpulseListener>();
            if (listener)
            {
                listener.m_Gain = gain;
            }
        }
    }

    private float GetClosestSingularityDistance()
    {
        float distance = float.PositiveInfinity;
        if (SolarController.SharedInstance == null)
        {
            return distance;
        }

        List<GameObject> gravHookList = SolarController.SharedInstance.GetCachedGravHooks();
        foreach (GameObject gHook in gravHookList)
        {
            // Only grav hooks whose parent carries the Singularity tag count.
            if (gHook.transform.parent.CompareTag("Singularity"))
            {
                float dist = Vector3.Distance(gHook.transform.position, transform.position);
                if (dist < distance)
                {
                    distance = dist;
                }
            }
        }

        return distance;
    }

    public void PlaySpeedFX(bool play)
    {
        if (play)
        {
            // Play and Stop are called only on a state change, so a running effect isn't restarted
            // every frame.
            if (!psSpeedFX.isPlaying)
            {
                psSpeedFX.Play();
            }
        }
        else
        {
            if (psSpeedFX.isPlaying)
            {
                psSpeedFX.Stop();
            }
        }
    }

}
