/*
 * Enemy that sweeps a set of lasers and infects world objects it overlaps. FixedUpdate starts the
 * fire sequence when the player is seen within 80 units after two seconds of world time. The
 * sequence charges for two seconds, turns the lasers on while the rotator spins up, dissipates
 * them after 5 to 15 seconds and then waits a 2 to 5 second cooldown before it can run again.
 * Trigger callbacks track one overlapped World object, which a coroutine pulses every 0.15 seconds
 * while the infect particles play.
 */
using UnityEngine;
using System.Collections;

public class EVir : MonoBehaviour
{
    private EMain eMain;

    /// <summary>
    /// Stays true from the start of the charge until the cooldown ends, which stops FixedUpdate
    /// from starting a second sequence on top of the first.
    /// </summary>
    private bool virFireSeq;
    private bool virRotate;
    private bool virFireRotDir;
    /// <summary>
    /// Ramps between 0 and 1 over 2.5 s and feeds SmoothStep, so the rotator eases in when the
    /// lasers start and eases out after they stop.
    /// </summary>
    private float virRotatorTimer;
    private float virRotatorSpeed = 30f;
    private float virChargeTime = 2f;
    private float virFireDurationMin = 5f;
    private float virFireDurationMax = 15f;
    private float virCooldownMin = 2f;
    private float virCooldownMax = 5f;

    private GameObject infectedWorld;
    private float fireDist = 80f;

    public GameObject[] laser;
    public ParticleSystem chargeFX;
    public AudioSource asChargeSFX;
    public ParticleSystem puffFX;
    public AudioSource asPuffSFX;
    public GameObject rotator;

    public ParticleSystem infectFX;
    public AudioSource asInfectSFX;
    /// <summary>
    /// Particle count from the previous frame; a rise means new particles were emitted and plays
    /// the infect sound once.
    /// </summary>
    private int numinfectFXsaved;

    private void Awake()
    {
        eMain = GetComponent<EMain>();
    }

    private void OnEnable()
    {
        for (int i = 0; i < laser.Length; i++)
        {
            laser[i].SetActive(false);
            // Each laser gets this enemy as owner on every enable, before any of them is turned
            // on.
            laser[i].GetComponent<WpnELaser>().owner = this.gameObject;
        }
        chargeFX.Stop();
        puffFX.Stop();
        infectFX.Stop();
        virFireSeq = false;
        virRotate = false;
        virFireRotDir = false;
        virRotatorTimer = 0f;

        infectedWorld = null;
        rotator.transform.rotation = this.transform.rotation;
        numinfectFXsaved = 0;
        StartCoroutine(InfectWorld());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        // Lasers are dissipated only when the object is disabled with no shield left; the loop
        // below turns all lasers off in either case.
        if (eMain.shield <= 0f)
        {
            KillEnemySub();
        }
        chargeFX.Stop();
        puffFX.Stop();
        infectFX.Stop();
        for (int i = 0; i < laser.Length; i++)
        {
            laser[i].SetActive(false);
        }
    }

    private void Update()
    {
        // The rotator keeps turning after the lasers stop, until the timer has eased back to zero.
        if (virFireSeq && (virRotate || virRotatorTimer > 0f))
        {
            if (virRotate && virRotatorTimer < 1f)
            {
                virRotatorTimer += Time.deltaTime / 2.5f;
            }
            else if (!virRotate && virRotatorTimer > 0f)
            {
                virRotatorTimer -= Time.deltaTime / 2.5f;
            }
            virRotatorTimer = Mathf.Clamp(virRotatorTimer, 0f, 1f);
            // For example, a timer of 0.5 gives SmoothStep(0, 30, 0.5) = 15 degrees per second,
            // and the sign comes from virFireRotDir.
            rotator.transform.RotateAround(rotator.transform.position, rotator.transform.up,
                Mathf.SmoothStep(0f, virFireRotDir ? virRotatorSpeed : -virRotatorSpeed, virRotatorTimer) * Time.deltaTime);
        }

        if (infectedWorld != null)
        {
            if (infectFX.isPlaying)
            {
                if (numinfectFXsaved < infectFX.particleCount)
                {
                    asInfectSFX.PlayOneShot(asInfectSFX.clip, asInfectSFX.volume);
                }
                numinfectFXsaved = infectFX.particleCount;
            }
            else
            {
                numinfectFXsaved = 0;
            }
        }
    }

    private void FixedUpdate()
    {
        if (eMain.seePlayer && !virFireSeq && eMain.GetWorldTime() > 2f && Vector3.Distance(eMain.playerRef.transform.position, transform.position) <= fireDist)
        {
            StartCoroutine(VirFireSeq());
        }
    }

    private IEnumerator InfectWorld()
    {
        while (true)
        {
            if (infectedWorld != null)
            {
                // While an overlapped World object is held, its WorldController receives an
                // InfectPulse every 0.15 s.
                infectedWorld.GetComponent<WorldController>().InfectPulse(true);
                if (!infectFX.isPlaying)
                {
                    infectFX.Play();
                }
            }
            else
            {
                if (infectFX.isPlaying)
                {
                    infectFX.Stop();
                }
            }
            yield return new WaitForSeconds(0.15f);
        }
    }

    private IEnumerator VirFireSeq()
    {
        virFireSeq = true;
        virFireRotDir = Random.value > 0.5f;
        chargeFX.Play();
        asChargeSFX.PlayOneShot(asChargeSFX.clip, asChargeSFX.volume);
        yield return new WaitForSeconds(virChargeTime);
        virRotate = true;
        for (int i = 0; i < laser.Length; i++)
        {
            laser[i].SetActive(true);
        }
        yield return new WaitForSeconds(Random.Range(virFireDurationMin, virFireDurationMax));
        for (int i = 0; i < laser.Length; i++)
        {
            laser[i].GetComponent<WpnELaser>().Dissipate();
            laser[i].SetActive(false);
        }
        puffFX.Play();
        asPuffSFX.PlayOneShot(asPuffSFX.clip, asPuffSFX.volume);
        virRotate = false;
        yield return new WaitForSeconds(Random.Range(virCooldownMin, virCooldownMax));
        virFireSeq = false;
    }

    private void KillEnemySub()
    {
        for (int i = 0; i < laser.Length; i++)
        {
            // Only lasers that are still active while a sequence is running get dissipated.
            if (laser[i].activeSelf && virFireSeq)
            {
                laser[i].GetComponent<WpnELaser>().Dissipate();
                laser[i].SetActive(false);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.CompareTag("World"))
        {
            // Only the most recently entered World object is held, and leaving any World object
            // clears it even if another is still overlapped.
            infectedWorld = col.gameObject;
            if (!infectFX.isPlaying)
            {
                infectFX.Play();
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.CompareTag("World"))
        {
            infectedWorld = null;
            if (infectFX.isPlaying)
            {
                infectFX.Stop();
            }
        }
    }
}
