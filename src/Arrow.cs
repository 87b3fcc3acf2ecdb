/*
 * A hand-simulated projectile with its own physics. Each physics step, FixedUpdate adds scaled
 * gravity and linear drag to Velocity, then Ray casts along that step's travel to find a hit
 * before moving. A hit either ricochets or calls ArrowStuck, which clears the flying flag and
 * parents the arrow to the struck rigidbody, dealing damage and force. When ExplodeOnHit is set,
 * any hit also calls Explode, which damages bodies and ignites flammables within two units. The
 * flying flag ends the simulation, but the lifetime timer keeps running either way.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arrow : MonoBehaviour {
	/// <summary>
	/// Used both by the per-step raycast and by the explosion's overlap sphere.
	/// </summary>
	public LayerMask CollisionLayers;
	public LayerMask FlammableLayer;

	public GameObject ExplosionFX;



	/// <summary>
	/// Linear deceleration applied through MoveTowards: at a 0.02 step, 0.1 removes 0.002 speed per
	/// step.
	/// </summary>
	public float Drag = 0.1f;
	public float Gravity = 0.69f;

	public Vector3 Velocity;
	private float timer;
	private float lifetime;
	public AudioSource StuckSound;
	public AudioSource PingSound;
	public Transform Spin;
	/// <summary>
	/// The raycast passes through this collider only for the first 0.2 seconds after spawn.
	/// </summary>
	public Collider IgnoreThisColli;
	public TrailRenderer Trail;
	public bool ExplodeOnHit;
	private bool flying = true;

	// Start is called before the first frame update
	void Start() {
		// Needs an object tagged TempDad in the scene, or reading .transform throws.
		transform.parent = GameObject.FindWithTag("TempDad").transform;
		lifetime = Random.Range(6f, 10f);
		Trail.time = Random.Range(0.15f, 0.25f);
	}

	private void FixedUpdate() {
		timer += Time.deltaTime;
		if (timer > 0.2f)
			IgnoreThisColli = null;

		// Also counts while stuck, so every arrow goes between 6 and 10 seconds after spawning;
		// Destroy takes effect at frame end, so the rest of this step still runs.
		if (timer > lifetime) {
			Destroy(gameObject);
		}
		if (!flying)
			return;

		if (Spin != null) {
			// Degrees per step equal the squared speed: a speed of 10 turns it 100 degrees.
			Spin.Rotate(Vector3.forward * Velocity.sqrMagnitude, Space.Self);
		}
		Velocity += Physics.gravity * Gravity * Time.fixedDeltaTime;
		Velocity = Vector3.MoveTowards(Velocity, Vector3.zero, Drag * Time.fixedDeltaTime);
		Vector3 oldPos = transform.position;
		Vector3 newPos =(oldPos + Velocity * Time.fixedDeltaTime);
		// The ray covers exactly this step's travel, so a surface beyond newPos is found on a
		// later step.
		float rayLenght = Velocity.magnitude * Time.fixedDeltaTime;
        

		Ray(oldPos, newPos, rayLenght);

		// Guarded because a zero velocity would give a zero forward vector.
		if (Velocity.sqrMagnitude > 0) {
			transform.forward = Velocity.normalized;
		}
	}

	private void Ray(Vector3 oldPos, Vector3 newPos, float rayLenght) {
		Vector3 rayLine = newPos - oldPos;
		RaycastHit hit;
		if (Physics.Raycast(oldPos, rayLine.normalized, out hit, rayLenght, CollisionLayers, QueryTriggerInteraction.Ignore)) {
			// The ignored collider is passed through for the whole step, even if something lies
			// behind it.
			if (hit.collider == IgnoreThisColli) {
				transform.position = newPos;
				return;
			}
			// Ricochets only on glancing hits: an approach within 30 degrees of the surface gives
			// a normal-to-velocity angle under 120, while a head-on hit gives 180 and sticks. The
			// surface must not be on layer 9, and the speed must be above the square root of 5,
			// about 2.24.
			if (Vector3.Angle(hit.normal, Velocity.normalized) < 120 && hit.collider.gameObject.layer != 9 && Velocity.sqrMagnitude > 5) {
				transform.position = hit.point;
				Velocity = Vector3.Reflect(Velocity, hit.normal);
				if (PingSound != null)
					PingSound.Play();
			} else
				ArrowStuck(hit.collider, hit.point);
			// Fires after both a bounce and a stick; Explode clears the flag so it happens once.
			if (ExplodeOnHit)
				Explode();
			return;
		} else {
			transform.position = newPos;
		}
	}

	/// <summary>
	/// Reflects the velocity about the given direction; an arrow that is already stuck is destroyed
	/// instead.
	/// </summary>
	public void BounceArrow(Vector3 dir) {
		if (!flying) {
			Destroy(gameObject);
			return;
		}
		Velocity = Vector3.Reflect(Velocity, dir);
		if (PingSound != null)
			PingSound.Play();
	}

	/// <summary>
	/// Removes this script and the child mesh renderer at once, then the GameObject after 2
	/// seconds.
	/// </summary>
	private void DestroySelf() {
		Destroy(this);
		Destroy(GetComponentInChildren<MeshRenderer>());
		Destroy(gameObject, 2);
	}

	private void ArrowStuck(Collider colli, Vector3 hitpoint) {
		transform.position = hitpoint;
		if (StuckSound != null)
		StuckSound.Play();
		flying = false;
		Trail.emitting = false;
		// Looks on the collider first, then up its parents.
		Rigidbody body = colli.GetComponent<Rigidbody>();

		if (body == null)
			body = colli.GetComponentInParent<Rigidbody>();
		if (body != null) {
			Transform newTrans = body.transform;
			WitchMovement witch = body.GetComponent<WitchMovement>();
			if (witch != null) {
				// For a witch, the arrow follows its HeadBob transform rather than the body; the
				// witch object must have a Health component.
				newTrans = witch.HeadBob;
				witch.GetComponent<Health>().RecieveDamage(0.25f);
				if (witch.DummyWitch != null) {
					witch.DummyWitch.GotSworded(hitpoint);
				}
			}
			Strawdummy straw = colli.GetComponentInParent<Strawdummy>();
			if (straw != null) {
				straw.StrawHit(Velocity.normalized);
			}
			
			transform.parent = newTrans;
			// A mass-scaled impulse of half the velocity plus a mass-independent change of 5
			// percent: at speed 20 that is an impulse of 10 plus 1 unit/s.
			body.AddForce(this.Velocity * 0.5f, ForceMode.Impulse);
			body.AddForce(this.Velocity * 0.05f, ForceMode.VelocityChange);
		}
	}

	private void Explode() {
		ExplodeOnHit = false;
		GameObject boom = Instantiate(ExplosionFX, transform.position, transform.rotation);
		Destroy(boom, 2);
		float explosionRadius = 2;

		Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadius, CollisionLayers);
		// Collects bodies already handled, so a body with several colliders in range is hit only
		// once.
		List<Rigidbody> hitBodies = new List<Rigidbody>();
		foreach (Collider col in cols) {
			Rigidbody body = col.GetComponent<Rigidbody>();

			if (body == null)
				body = col.GetComponentInParent<Rigidbody>();

			if (body != null && !hitBodies.Contains(body)) {
				hitBodies.Add(body);
				WitchMovement witch = body.GetComponent<WitchMovement>();
				if (witch != null) {
					Health witchHealth = witch.GetComponent<Health>();
					float difference = Vector3.Distance(transform.position, witch.transform.position);
					// Falls linearly from 1 at the centre to 0 at 2 units (0.5 units gives 0.75).
					// The distance is to the witch's transform, which can lie outside the sphere,
					// so the clamp keeps the damage from going negative.
					float dam = 1 - (difference * 0.5f);
					dam = Mathf.Clamp(dam, 0, 2);
					witchHealth.RecieveDamage(dam);
					if (witch.DummyWitch != null) {
						witch.DummyWitch.GotSworded(transform.position);
					}
				}
				Strawdummy straw = col.GetComponentInParent<Strawdummy>();
				if (straw != null) {
					straw.StrawHit(Velocity.normalized);
				}
				body.AddExplosionForce(666, transform.position, 6, 1, ForceMode.Impulse);
			}
		}
		// A separate query on FlammableLayer, with the same radius.
		Collider[] fires = Physics.OverlapSphere(transform.position, explosionRadius, FlammableLayer);
		foreach (Collider fire in fires) {
			Flammable flame = fire.GetComponent<Flammable>();
			if (flame != null)
				flame.StartBurn();
		}
	}
}
