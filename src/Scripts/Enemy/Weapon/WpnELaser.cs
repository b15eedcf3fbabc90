/*
 * Drives an enemy laser beam. Each frame, LaserLoop casts forward from this object up to 100 units
 * against the World layer and cuts the beam at the first hit. It then sets the LineRenderer ends,
 * scales the particle effects to the beam length and moves the loop audio along the beam.
 * FixedUpdate reuses the laserLen from the last LaserLoop to sweep a capsule along the beam,
 * damaging and pushing Player- and Enemy-tagged objects other than the owner. OnEnable must set
 * the layer masks before its own LaserLoop call, because the linecast reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Cinemachine;

public class WpnELaser : MonoBehaviour
{
    //Components
    public ParticleSystem laserFX;
    public ParticleSystem impactFX;
    public AudioSource asLoop;
    public AudioSource asHit;

    //Settings
    private float laserWidth = 0.5f;
    private float laserMaxLen = 100f;
    private float damageRate = 0.5f;
    private float psNumParticles = 120f;
    private float pushForce = 400f;

    //Working
    private Vector3 laserStart;
    private Vector3 laserEnd;
    private float laserLen;
    private LineRenderer laserLine;
    private CinemachineImpulseSource pushImpulse;

    //Other
    public GameObject owner;

    private RaycastHit laserBlockHit;       //raycast - enemy laser is blocked by
    private int laserBlockLayerMask;        //raycast - layer mask
    private int laserHitLayerMask;          //overlapsphere - layer mask
    private List<GameObject> laserHitO = new List<GameObject>();
    private Collider[] laserHitC = new Collider[100];   //Enemy colliders

    //Camera - for placing the loop audio along the laser
    public Camera cam;

    /// <summary>
    /// Both components are assumed to be on this same GameObject; LaserLoop and FixedUpdate use
    /// them without null checks.
    /// </summary>
    void Awake()
    {
        laserLine = GetComponent<LineRenderer>();
        pushImpulse = GetComponent<CinemachineImpulseSource>();
    }

    void OnEnable()
    {
        // Reset so that a FixedUpdate running before the first LaserLoop would sweep a zero-length
        // capsule instead of a stale one.
        laserLen = 0.0f;

        laserBlockLayerMask = 1 << LayerMask.NameToLayer("World");
        laserHitLayerMask = ((1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy")));

        laserLine.startWidth = laserWidth;
        laserLine.endWidth = laserWidth;

        impactFX.Stop();

        cam = Camera.main;

        LaserLoop();
    }

    void Update()
    {
        LaserLoop();
    }

    void LaserLoop()
    {
        // Starts at full length each frame; the linecast below may shorten it. laserLen stays
        // below laserMaxLen only when a wall is hit, which the impact FX checks rely on.
        laserLen = laserMaxLen;
        laserStart = transform.position;
        laserEnd = laserStart + (transform.forward * laserLen);

        //Find RAYCAST walls
        if (Physics.Linecast(laserStart, laserEnd, out laserBlockHit, laserBlockLayerMask, QueryTriggerInteraction.Ignore))
        {
            laserEnd = laserBlockHit.point;
            laserLen = laserBlockHit.distance;
        }
        laserLine.SetPosition(0, laserStart);
        laserLine.SetPosition(1, laserEnd);

        //Laser FX
        if (laserFX != null)
        {
            var main = laserFX.main;
            var shape = laserFX.shape;
            // Particle count grows linearly with beam length: a wall at 50 units gives 50/100 ×
            // 120 = 60 particles.
            main.maxParticles = (int)Mathf.Lerp(0f, psNumParticles, laserLen / laserMaxLen);
            shape.position = Vector3.zero;
            shape.length = laserLen - 10f; //minus 10, because impactFX causes overlap
        }

        if (impactFX != null)
        {
            var main = impactFX.main;
            var shape = impactFX.shape;
            shape.position = new Vector3(0, 0, laserLen + 1f);

            // A length under the maximum means the linecast hit a wall, so sparks play at the
            // blocking point. An unblocked beam stops them in the check below.
            if (laserLen < laserMaxLen)
            {
                if (!impactFX.isPlaying)
                {
                    impactFX.Play();
                }

                // Sparks fade in over the first 10 to 20 units: laserLen 15 gives t3 = 0.5 and 8
                // particles, 10 or less gives none, 20 or more gives 16.
                float t3 = Mathf.InverseLerp(10, 20, laserLen);
                main.maxParticles = (int)Mathf.Lerp(0f, 16f, t3);
            }
            if (laserLen >= laserMaxLen)
            {
                if (impactFX.isPlaying)
                {
                    impactFX.Stop();
                }
            }
        }

        //loop - place audio at the point of the laser closest to the camera
        if (cam)
        {
            // Projects the camera offset onto the beam direction and clamps the result to [0,
            // laserLen]. A camera behind the emitter puts the sound at laserStart, and one past a
            // wall puts it at the wall.
            asLoop.transform.position = laserStart + (transform.forward * Mathf.Clamp(Vector3.Dot((cam.transform.position - laserStart), transform.forward), 0, laserLen));
        }
    }

    void FixedUpdate()
    {
        //Find OVERLAPSPHERE enemies
        int numHit = Physics.OverlapCapsuleNonAlloc(transform.position, transform.position + (transform.forward * (laserLen - (laserWidth * 0.5f))), laserWidth, laserHitC, laserHitLayerMask, QueryTriggerInteraction.Ignore);
        laserHitO.Clear();
        for (int a = 0; a < numHit; a++)
        {
            // An object joins laserHitO only after ApplyDmg accepts the hit. Its extra colliders
            // are then skipped for this step, so each object takes at most 0.5 per physics step.
            if (!laserHitO.Contains(laserHitC[a].gameObject))
            {
                if (owner != null && laserHitC[a].gameObject == owner)
                {
                    continue;
                }

                switch (laserHitC[a].gameObject.tag)
                {
                    case ("Player"):
                        // The camera impulse fires for every player collider in the beam, even
                        // when ApplyDmg then refuses the hit.
                        pushImpulse.GenerateImpulse(new Vector3(0f, 0f, 1f));
                        Player ph = laserHitC[a].gameObject.GetComponent<Player>();
                        if (ph.ApplyDmg(damageRate, true, true, 1, transform.position, 3f)) //knockdown time cap = 3f;
                        {
                            // The push follows the beam direction with ForceMode.Force, so it is
                            // applied again on every FixedUpdate the target stays in the beam.
                            ph.rb.AddForce(Vector3.Normalize(laserEnd - laserStart) * pushForce, ForceMode.Force);
                            laserHitO.Add(laserHitC[a].gameObject);
                            asHit.pitch = Random.Range(0.85f, 1.15f);
                            asHit.transform.position = laserHitC[a].gameObject.transform.position;
                            asHit.PlayOneShot(asHit.clip, asHit.volume);
                        }
                        break;

                    case ("Enemy"):
                        EMain ec = laserHitC[a].gameObject.GetComponent<EMain>();
                        if (ec.ApplyDmg(damageRate, true, false, 1, true)) //hitstun true
                        {
                            if (!ec.isSteadfast)
                            {
                                ec.rb.AddForce(Vector3.Normalize(laserEnd - laserStart) * pushForce, ForceMode.Force);
                            }
                            laserHitO.Add(laserHitC[a].gameObject);
                        };
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Sizes the pooled dissipate effect to the beam length from the last LaserLoop, using the same
    /// particle scaling as the live beam but without the 10-unit trim. Nothing is spawned if the
    /// pool returns null.
    /// </summary>
    public void Dissipate()
    {
        //Spawns particle system game object on laser dissiapte
        GameObject newGO = ObjectPooler.SharedInstance.GetPooledObject("FXWpnELaserDissipate");
        if (newGO != null)
        {
            newGO.transform.position = transform.position;
            newGO.transform.rotation = transform.rotation;

            //laser FX
            ParticleSystem ps = newGO.GetComponent<ParticleSystem>();
            var main = ps.main;
            var shape = ps.shape;
            main.maxParticles = (int)Mathf.Lerp(0f, psNumParticles, laserLen / laserMaxLen);
            shape.position = Vector3.zero;
            shape.length = laserLen;

            newGO.SetActive(true);
        }
    }
}
