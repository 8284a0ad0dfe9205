/*
 * A mine that explodes once, on the first non-trigger collider that enters it, then pushes or
 * otherwise affects each rigidbody within 10 units.
 */
using System.Collections.Generic;
using Assets;
using UnityEngine;

public class MineExplode : MonoBehaviour {

	private bool exploded = false;

	public int Force = 1000000;

	private void OnTriggerEnter(Collider collider)
	{
		if (exploded)
		{
			return;
		}
		if (collider.isTrigger) {
			return;
		}
		exploded = true;
		GetComponentInChildren<Detonator> ().Explode ();
		transform.Find ("MineObject").gameObject.SetActive (false);
		List<Rigidbody> list = new List<Rigidbody> ();
		foreach (Collider c in Physics.OverlapSphere (transform.position, 10.0f)) {
			if (c.attachedRigidbody == null) {
				continue;
			}
			// A body with several colliders shows up once per collider, so the list ensures each
			// body is handled only once.
			if (list.Contains (c.attachedRigidbody))
				continue;
			list.Add (c.attachedRigidbody);
			if (c.attachedRigidbody.gameObject.CompareTag ("Player")) {
				GameStatus.Instance.ShowHelp = ShowHelpType.Mine;
				// An active shield absorbs the blast and is used up: its particles and sound stop,
				// and no force is applied.
				if (!GameStatus.Instance.IsShieldActive) {
					c.attachedRigidbody.AddExplosionForce (Force, transform.position, 100);
					GameStatus.Instance.IsCarDamaged = true;
				} else {
					GameObject.Find ("Shield").GetComponent<ParticleSystem> ().Stop ();
					GameObject.Find ("Shield").GetComponent<AudioSource> ().Stop ();
					GameStatus.Instance.IsShieldActive = false;
				}
			} else if (c.gameObject.name == "Gorilla") {
				c.gameObject.GetComponent<AnimateGorilla> ().Explode ();
			} else {
				c.attachedRigidbody.AddExplosionForce(Force, transform.position, 100);
			}
		}
	}
}
