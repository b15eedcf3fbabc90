/*
 * Flies a pooled comet forward and turns it into an enemy when it arrives. OnEnable needs
 * SolarController.SharedInstance, or the comet switches itself off. FixedUpdate pushes the comet
 * along its forward axis. It starts SpawnSeq when the lifetime runs out, when an air comet gets
 * close enough to the world origin, when the forward sphere cast hits, or when a trigger is
 * entered. SpawnSeq freezes the comet, knocks back nearby players and enemies, places a pooled
 * enemyType object at the spawner and then deactivates the comet. isSpawning stops the sequence
 * from starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Comet : MonoBehaviour
{
    private float t1;
    private float speed= 50;
    public float lifetime = 3;

    private float spawnCenterDist;
    
    public bool isAirEnemy;
    public GameObject airEnemyTrigger;
    
    private float pushbackRad;
    private float pushbackForce = 150f;
    
    public bool isSpawning;
    private Rigidbody rb;

    private float speedMin = 40, speedMax = 80;

    public float scale = 1;
    public Transform spawner;
    public string enemyType;
    private RaycastHit spawnHit;
    
    public GameObject cometModel;
    public GameObject trailFX;
    public GameObject spawnFX;
    public AudioSource asEngine;
    
    private void Awake()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        #region Prevent spawn if not in-game
            if (!SolarController.SharedInstance)
            {
                gameObject.SetActive(false);
                return;
            }

        #endregion
        
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
       
        t1 = 0;
        isSpawning = false;

        speed = Random.Range(speedMin, speedMax);
        // Air comets spawn their enemy once they are within this distance of the world origin, so
        // the distance is picked between 70 and the solar size.
        spawnCenterDist = Random.Range(70, SolarController.SharedInstance.solarSize);
        
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
        pushbackRad = GetComponent<CapsuleCollider>().radius * scale;
        
        cometModel.SetActive(true);
        trailFX.SetActive(true);
        spawnFX.SetActive(false);
        
        // Spawn sound volume grows with size: scale 1 or below gives 0.5, scale 3 gives 0.75, and
        // scale 5 or above gives 1.
        spawnFX.GetComponentInChildren<AudioSource>().volume = Mathf.Lerp(0.5f, 1, Mathf.InverseLerp(1, 5, scale));
        asEngine.Play();
        airEnemyTrigger.SetActive(isAirEnemy);
    }

    private void FixedUpdate()
    {
        if (isSpawning)
        {
            //stop off-screen comets that still have momentum / rotation
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            return;
        }
        
        t1 += Time.fixedDeltaTime;

        if (t1 >= lifetime)
        {
            StartCoroutine(SpawnSeq());
            return;
        }
        
        if (t1 < 1)
        {
            // Grows from zero to full scale over the first second, so t1 = 0.5 gives half size.
            float scaleMod = Mathf.Lerp(0, scale, t1);
            gameObject.transform.localScale = new Vector3(scaleMod, scaleMod, scaleMod);
        }
        
        // VelocityChange adds speed to the velocity on every physics step, whatever the mass.
        rb.AddRelativeForce(0, 0, speed, ForceMode.VelocityChange);

        if (!isSpawning && isAirEnemy && Vector3.Distance(Vector3.zero, transform.position) <= spawnCenterDist)
        {
            StartCoroutine(SpawnSeq());
            return;
        }

        if (!isSpawning && CheckIfBlocked())
        {
            StartCoroutine(SpawnSeq());
            return;
        }
    }

    private RaycastHit blockHit;
    private bool CheckIfBlocked()
    {
        // Looks ahead with a sphere of radius 5 × scale. The cast reaches 50 + 2.5 × scale units
        // for air comets and 4 + 2.5 × scale otherwise, so a ground comet of scale 2 checks 9
        // units. It hits the World, Player, Enemy and Comet layers but ignores triggers.
        return (Physics.SphereCast(transform.position, 5 * scale, transform.forward, out blockHit, (isAirEnemy? 50 : 4) + 2.5f*scale, 1 << LayerMask.NameToLayer("World") | 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy") | 1 << LayerMask.NameToLayer("Comet"), QueryTriggerInteraction.Ignore));
    }

    private void OnTriggerEnter(Collider col)
    {
        if (!isSpawning)
        {
            StartCoroutine(SpawnSeq());
        }
    }

    /// <summary>
    /// Reused buffers: up to 100 overlap hits per shockwave, plus a list of objects already pushed
    /// so that an object with several colliders is handled once.
    /// </summary>
    private Collider[] aoeHitC = new Collider[100];
    private List<GameObject> aoeHitO = new List<GameObject>();
    
    private IEnumerator SpawnSeq()
    {
        isSpawning = true;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;
        gameObject.transform.localScale = new Vector3(scale, scale, scale);
        
        //brief wait to ensure no trigger colliders are inside comet collider before shockwave
        yield return new WaitForFixedUpdate();
        
        int hitC = Physics.OverlapSphereNonAlloc(spawner.position, pushbackRad, aoeHitC, 1 << LayerMask.NameToLayer("Player") | 1 << LayerMask.NameToLayer("Enemy"), QueryTriggerInteraction.Ignore);
        aoeHitO.Clear();

        for (int i = 0; i < hitC; i++)
        {
            if (!aoeHitO.Contains(aoeHitC[i].gameObject))
            {
                float powerScale = Mathf.Clamp01(1-(Vector3.Distance(aoeHitC[i].gameObject.transform.position, spawner.position)/pushbackRad));
                
                // Only Player- and Enemy-tagged objects react. Enemies with isSteadfast get no
                // force but are still recorded as handled.
                switch(aoeHitC[i].gameObject.tag)
                {
                    case "Player": 
                        Player pMain = aoeHitC[i].gameObject.GetComponent<Player>();
                        pMain.rb.AddExplosionForce(pushbackForce, spawner.position, pushbackRad, 0, ForceMode.Impulse);
                        pMain.DoBlastImpulse(transform.position, pushbackForce);
                        
                        aoeHitO.Add(aoeHitC[i].gameObject);
                        break;
                    case "Enemy":
                        EMain eMain = aoeHitC[i].gameObject.GetComponent<EMain>();
                        if (!eMain.isSteadfast)
                        {
                            eMain.rb.AddExplosionForce(pushbackForce, spawner.position, pushbackRad, 0, ForceMode.Impulse);
                        }
                        
                        aoeHitO.Add(aoeHitC[i].gameObject);
                        break;
                }
            }
        }
        
        spawnFX.SetActive(true);
        
        // Timeline after the shockwave: 0.3 s later the model disappears and the enemy appears,
        // 0.4 s after that the trail stops, and after another 0.6 s the comet is deactivated.
        yield return new WaitForSeconds(.3f);

        cometModel.SetActive(false);
        asEngine.Stop();
        
        // If the pool returns null, no enemy is spawned, but the comet still finishes its
        // sequence.
        GameObject enemyObj = ObjectPooler.SharedInstance.GetPooledObject(enemyType);

        if (enemyObj != null)
        {
            EMain enemy = enemyObj.GetComponent<EMain>();
            enemyObj.transform.position = spawner.position;
            enemyObj.transform.rotation = spawner.rotation;
            enemy.RegisterEnemySpawn();
            enemyObj.SetActive(true);
        }
        
        yield return new WaitForSeconds(.4f);
        
        trailFX.SetActive(false);

        yield return new WaitForSeconds(.6f);
        
        gameObject.SetActive(false);
    }
}
