using UnityEngine;

/// <summary>
/// Pooled shot that deactivates instead of being destroyed, so OnEnable must reset the timer,
/// velocities and speed for each reuse.
/// </summary>
public class WpnEBullet : MonoBehaviour {
	private float t1;
	Rigidbody rb;
	public GameObject owner;

	float lifetime = 2.5f;	// NOTE: It's slowed down due to difficulty.
	float ownerTime = 0.5f;	// NOTE: How long until we set the bullet's owner as null.

	private float speed = 20f;
	private float speed0 = 20f;
	private float speed1 = 60f;

	private float dmg = 2f;

	private void Awake() {
		rb = GetComponent<Rigidbody>();
		rb.maxAngularVelocity = 30f;
	}

	private void OnEnable() {
		// Speed comes from the controller's difficulty, so without a controller the bullet turns
		// itself off at once.
		if (!SolarController.SharedInstance) { gameObject.SetActive(false); return; }

		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;

		t1 = 0f;

		// Lerp clamps difficulty to 0..1: 0 gives 20, 0.5 gives 40, 1 gives 60.
		speed = Mathf.Lerp(speed0, speed1, SolarController.SharedInstance.difficulty);
	}

	private void Update() {
		// Lifetime ticker.
		t1 += Time.deltaTime;
		if (t1 >= lifetime) { Explode(); }

		// Remove owner ref if timeout is met... In this case, to be able to hit the enemy.
		if (t1 >= ownerTime && owner != null) {
			owner = null;
		}
	}

	private void FixedUpdate() {
		// Velocity is overwritten every physics step, so the bullet flies straight along its
		// facing at a constant speed whatever hits it.
		rb.velocity = transform.forward * speed;
	}

	public void Explode() {
		// Explosion effects.
		GameObject fx = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEMissS");
		if (fx != null) {
			fx.transform.position = transform.position;
			fx.transform.rotation = transform.rotation;
				
			var main = fx.GetComponent<ParticleSystem>().main;
			// The burst inherits the difficulty-scaled speed.
			main.startSpeed = speed;
			fx.SetActive(true);
		}
		
		// Deactivate! Don't worry about translating dimensions.
		gameObject.SetActive(false);
	}

	private void OnTriggerEnter(Collider col) {
		GameObject fx;
		switch (col.gameObject.tag) {
			case "Singularity":
				gameObject.SetActive(false);
				break;
			case "Enemy":
				// Might not fully match dude owner ref.
				if (owner != null && col.gameObject == owner) {
					// NOTE: No damage on self-hit.
					return;
				}

				// Reached once ownerTime has cleared the owner, or for any other enemy.
				col.gameObject.GetComponent<EMain>().ApplyDmg(dmg, false, false, 1, true);
				
				// FX.
				fx = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEHitS");
				if (fx != null) {
					fx.transform.position = transform.position;
					fx.transform.rotation = transform.rotation;
					fx.SetActive(true);
				}

				// Deactivate! Don't worry about translating dimensions.
				gameObject.SetActive(false);
				break;
			case "Player":
				col.gameObject.GetComponent<Player>().ApplyDmg(dmg, true, false, 1, transform.position, 2f);

				// FX.
				fx = ObjectPooler.SharedInstance.GetPooledObject("FXWpnEHitS");
				if (fx != null) {
					fx.transform.position = transform.position;
					fx.transform.rotation = transform.rotation;
					fx.SetActive(true);
				}

				// Deactivate! Don't worry about translating dimensions.
				gameObject.SetActive(false);
				break;
			// Terrain never stops the bullet; only lifetime does.
			case "World":
				// World passthru...
				break;
		}
	}
}
