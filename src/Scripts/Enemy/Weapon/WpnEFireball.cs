using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled like the bullet, but it accelerates and deals area damage when it explodes.
/// </summary>
public class WpnEFireball : MonoBehaviour {
	private float t1;
	Rigidbody rb;
	public GameObject owner;

	float lifetime = 15f;	// NOTE: Can live for so long, without giving it owners.
	float ownerTime = 1f;	// NOTE: How long until we set the fireball's owner as null.

	private float speed = 4f;
	private float speed0 = 4f;
	private float speed1 = 12f;

	private float dmg = 6f;

	// Explosions!
	private float explosionRadius = 10f;
	private float explosionForce = 150f;
	
	// AOE burst!
	private Collider[] aoeHitC = new Collider[100];
	private List<GameObject> aoeHitO = new List<GameObject>();

	private void Awake() {
		rb = GetComponent<Rigidbody>();
	}

	private void OnEnable() {
		if (!SolarController.SharedInstance) { gameObject.SetActive(false); return; }

		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;

		t1 = 0f;

		speed = Mathf.Lerp(speed0, speed1, SolarController.SharedInstance.difficulty);
	}

	private void Update() {
		t1 += Time.deltaTime;
		if (t1 >= lifetime) { Explode(false); }

		// Remove owner ref if timeout is met... In this case, to be able to hit the enemy.
		if (t1 >= ownerTime && owner != null) {
			owner = null;
		}
	}

	private void FixedUpdate() {
		// VelocityChange ignores mass, so forward velocity grows by speed on every physics step.
		rb.AddRelativeForce(0f, 0f, speed, ForceMode.VelocityChange);
	}

	private void OnTriggerEnter(Collider col) {
		switch (col.gameObject.tag) {
			case "Singularity":
				// Harmless: it shows the effect but deals no damage.
				Explode(true);
				break;
			case "Enemy":
				// Might not fully match dude owner ref.
				if (owner != null && col.gameObject == owner) {
					// NOTE: No damage on self-hit.
					return;
				}

				Explode(false);
				break;
			case "Player":
			case "WpnP":
				Explode(false);
				break;
		}
	}

	// NOTE: New explode with AOE!
	public void Explode(bool harmless) {
		if (!harmless) {
			// Check the area for objects within range.
			int aoeHits = Physics.OverlapSphereNonAlloc(transform.position, explosionRadius, aoeHitC, (1 << LayerMask.NameToLayer("Player")) | (1 << LayerMask.NameToLayer("Enemy")), QueryTriggerInteraction.Ignore);

			// Prepare the nasty.
			aoeHitO.Clear();

			for (int i = 0; i < aoeHits; i++) {
				// One object with several colliders is damaged once. It is only listed when
				// ApplyDmg returns true, so another of its colliders may still try.
				if (!aoeHitO.Contains(aoeHitC[i].gameObject)) {
					// Get the distance between this object and the fireball.
					float dmgFactor = Mathf.Clamp01(1f - Vector3.Distance(aoeHitC[i].gameObject.transform.position, transform.position) / explosionRadius);

					// Damage object owner if the object isn't damaging itself.
					Player playerTmp;
					EMain emainTmp;
					switch (aoeHitC[i].gameObject.tag) {
						case "Player":
							playerTmp = aoeHitC[i].gameObject.GetComponent<Player>();
							
							if (playerTmp.ApplyDmg(dmg * dmgFactor, true, false, 2, transform.position, 4f)) {
								// The push uses full force and AddExplosionForce's own falloff.
								// Only the blast impulse is scaled by dmgFactor.
								playerTmp.rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0f, ForceMode.Impulse);
								playerTmp.DoBlastImpulse(transform.position, explosionForce * dmgFactor);

								aoeHitO.Add(aoeHitC[i].gameObject);
							}
							break;

						case "Enemy":
							emainTmp = aoeHitC[i].gameObject.GetComponent<EMain>();

							if (emainTmp.ApplyDmg(dmg * dmgFactor, false, false, 2, true)) {
								// Steadfast enemies take damage but get no knockback.
								if (!emainTmp.isSteadfast) {
									emainTmp.rb.AddExplosionForce(explosionForce, transform.position, explosionRadius, 0f, ForceMode.Impulse);
								}

								aoeHitO.Add(aoeHitC[i].gameObject);
							}
							break;
					}
				}
			}
		}

		// Explosion effects.
		GameObject fx = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEHitL");
		if (fx != null) {
			fx.transform.position = transform.position;
			fx.transform.rotation = transform.rotation;
			fx.SetActive(true);
		}

		// Deactivate! Don't worry about translating dimensions.
		gameObject.SetActive(false);
	}
}
