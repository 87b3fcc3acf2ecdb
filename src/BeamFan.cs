/*
 * A timed hazard. It shows its warning beams until the timer passes delayLenght, then swaps them
 * for the hurt beams, and destroys itself once the timer passes lifeTime. ResetThings turns every
 * beam off and restarts the cycle; ReturnToPool resets and then hands the object to its
 * PooledObject.
 */
using UnityEngine;

public class BeamFan : MonoBehaviour {
	public LayerMask layer;
	public PooledObject po;
	public float delayLenght = 0.5f;
	private bool delaying = true;
	private float timer;
	private bool canWarn = true;
	public float lifeTime = 5f;
	public GameObject[] warningBeams;
	public GameObject[] hurtBeams;
	// Start is called before the first frame update
	void Start() {
		ResetThings();
	}

	// Update is called once per frame
	void Update() {
		if (delaying) {
			// canWarn makes the warning beams switch on only once per cycle.
			if (canWarn) {
				canWarn = false;
				foreach (var warner in warningBeams) {
					RaycastHit info;
					if (Physics.Raycast(warner.transform.position, warner.transform.forward, out info, 100f, layer)) {
						float fanLength = info.distance;
					}
					warner.SetActive(true);
				}
			}
			// The timer is advanced later in the frame, so this swap is checked against the
			// previous frame's total.
			if (timer > delayLenght) {
				delaying = false;
				foreach (var warner in warningBeams) {
					warner.SetActive(false);
				}
				foreach (var beam in hurtBeams) {
					RaycastHit info;
					if (Physics.Raycast(beam.transform.position, beam.transform.forward, out info, 100f, layer)) {
						float fanLength = info.distance;
					}
					beam.SetActive(true);
				}
			}
		}
		// bossJustDied is a countdown kept by GameControl; while it is positive, the timer jumps
		// past lifeTime and the fan is destroyed this frame.
		if (GameControl.control.bossJustDied > 0) {
			timer = lifeTime * 2;
		}
		timer += Time.deltaTime;
		if (timer > lifeTime) {
			Destroy(gameObject);
		}
	}

	private void ReturnToPool() {
		ResetThings();
		po.ReturnToPool();
	}

	private void ResetThings() {
		foreach (var warner in warningBeams) {
			warner.SetActive(false);
		}
		foreach (var beam in hurtBeams) {
			beam.SetActive(false);
		}
		timer = 0;
		delaying = true;
		canWarn = true;
	}
}
