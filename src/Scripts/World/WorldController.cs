using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A singularity only pulses its core. Other worlds run infection, decay and contact damage.
/// </summary>
public class WorldController : MonoBehaviour {
	public GameObject playerRef;
	public Player playerScriptRef;
	public int radius;

	public float enemySpawnWeight = 1f;

	public Renderer rend;

	// Infection clear.
	private bool infected = false;
	private bool playerContact = false;
	private float infectLevel = 0f, infectTimeout = 0f;
	private float infectPulseLevel = 0f;

	public AudioSource asInfectPulse;
	public AudioClip acInfectDmg;

	// Infect override for context correct materials, etc.
	public bool infectOverride = false;

	// Player damage on contact with infection.
	private float worldPlayerDmg = 2f;
	private float worldPlayerForce = 90f;

	// Singularity.
	[Header("SINGULARITY")]
	public bool isSingularity = false;
	public bool isPortal = false;
	public GameObject singCore;

	public bool corePulse = true;

	// Pulsating sphere...
	private float noiseOffs;

	// Portal transition anim thingo.
	public Animator portalAnim;

	private void Start() {
		// Infected set off, infect levels set off. Player not in contact. Not a portal traveller.
		infected = false;
		isPortal = false;
		infectLevel = 0f;
		infectTimeout = 0f;
		playerContact = false;

		// Singularity.
		if (isSingularity) {
			// Reset the color interp.
			rend.material.SetFloat("_ColorTLerp", 0f);

			// Core: pulsating.
			noiseOffs = Random.Range(0f, 5f);

			// Not a portal.
			portalAnim.enabled = false;

			corePulse = true;
		} else {
			// Infect pulse 3D sound settings.
			asInfectPulse.maxDistance = radius * 3.5f;

			// Reset infect shader variables.
			for (int i = 0; i < 2; i++) {
				rend.materials[i].SetFloat("_Infect", 0f);
			}
			rend.materials[1].SetFloat("_InfectPulse", 0f);

			// Start the heal/damage loop.
			StartCoroutine(InfectLoop());

			// Override if it's a thing.
			if (infectOverride) {
				infected = true;
				infectLevel = 1f;
				// Overridden worlds stay infected until an InfectPulse sets a short timeout again.
				infectTimeout = float.PositiveInfinity;

				for (int i = 0; i < 2; i++) {
					rend.materials[i].SetFloat("_Infect", 1f);
				}
			}
		}
	}

	private void Update() {
		// JUST SINGULARITY THINGS!
		if (isSingularity) {
			if (corePulse) {
				// The noise is stretched by 1.25 and Lerp clamps, so the scale stays within 14..16
				// and holds at 16 near the top of the noise. Portals pulse 32 times slower.
				float scale = Mathf.Lerp(14f, 16f, 1.25f * Mathf.PerlinNoise(Time.time * (isPortal ? 0.5f : 16f), noiseOffs));
				singCore.transform.localScale = new Vector3(scale, scale, scale);
			}
			return;
		}

		// Handle natural infection decay.
		if (infected) {
			infectTimeout -= Time.deltaTime;
			// Each InfectPulse holds infection for 0.3 s, so the pulses must keep coming to keep
			// the world infected.
			if (infectTimeout <= 0f) { infected = false; }
		}

		if (infected && infectLevel < 1f) {
			// A full rise or fall between 0 and 1 takes 3 seconds.
			infectLevel = Mathf.Clamp01(infectLevel + Time.deltaTime / 3f);
			for (int i = 0; i < 2; i++) {
				rend.materials[i].SetFloat("_Infect", infectLevel);
			}
		} else if (!infected && infectLevel > 0f) {
			infectLevel = Mathf.Clamp01(infectLevel - Time.deltaTime / 3f);
			for (int i = 0; i < 2; i++) {
				rend.materials[i].SetFloat("_Infect", infectLevel);
			}
		}

		// Infect pulse.
		if (infectPulseLevel > 0f) {
			// The pulse glow fades out over one second.
			infectPulseLevel = Mathf.Clamp01(infectPulseLevel - Time.deltaTime);
			rend.materials[1].SetFloat("_InfectPulse", infectPulseLevel);
		}
	}

	public void InfectPulse(bool on) {
		// Don't infect!
		if (isSingularity) return;

		infectTimeout = 0.3f;
		infected = true;
	}

	public void PortalTransitionStart() {
		if (!isSingularity) return;

		isPortal = true;
		portalAnim.enabled = true;
		portalAnim.Play("SingularityPortalTransition", 0, 0f);
	}

	public void PortalTransitionEnd() {
		portalAnim.enabled = false;
	}

	/// <summary>
	/// Ticks every 2 s but does nothing until the world is fully infected.
	/// </summary>
	IEnumerator InfectLoop() {
		while (true) {
			// World is fully infected... So damage the player!
			if (infectLevel >= 1f) {
				infectPulseLevel = 1f;
				rend.materials[1].SetFloat("_InfectPulse", infectPulseLevel);
				asInfectPulse.PlayOneShot(asInfectPulse.clip, asInfectPulse.volume);

				// Hit the player... Make sure they're here first!
				if (playerRef != null && playerScriptRef != null && playerContact && playerRef.activeSelf) {
					if (playerScriptRef.ApplyDmg(worldPlayerDmg, true, false, 1, playerRef.transform.position, 3f)) {
						// Knockback on hit...
						if (!playerScriptRef.invulPowOn) {
							Vector2 pos = Random.insideUnitCircle;
							Vector3 dir = new Vector3(pos.x, 0f, pos.y);
							dir = (playerRef.transform.rotation * dir).normalized;

							// ... For fun...
							playerScriptRef.rb.AddExplosionForce(worldPlayerForce, playerRef.transform.position + dir, 0f, 0f, ForceMode.Impulse);
							playerScriptRef.DoBlastImpulse(playerRef.transform.position + dir, worldPlayerForce / 2f);

							playerScriptRef.asCrash.pitch = Random.Range(0.9f, 1.2f);
							playerScriptRef.asCrash.PlayOneShot(acInfectDmg, 1f);
						}
					}
				}
			}

			yield return new WaitForSeconds(2f);
		}
	}

	// Radius debugger.
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(transform.position, radius);
	}

	void OnCollisionEnter(Collision col) {
		if (col.gameObject.tag.Equals("Player")) {
			playerContact = true;
		}
	}

	void OnCollisionExit(Collision col) {
		if (col.gameObject.tag.Equals("Player")) {
			playerContact = false;
		}
	}
}
