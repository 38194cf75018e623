/*
 * Bullet variant that plays a "Grow" animation and spins at a random angle and speed before
 * running the base lifecycle; ReUse zeroes the spin.
 */
using UnityEngine;
using System.Collections;

public class GiftBullet : Bullet {
	[SerializeField] Animator _animator;

	IEnumerator Start () {
		yield return null;
		_animator.SetTrigger ("Grow");
		transform.localEulerAngles = new Vector3 (0f, 0f, Random.Range (0f, 360f));
		GetComponent<Rigidbody2D> ().angularVelocity = Random.Range (-500f, 500f);
		yield return base.Start ();
	}

	public override void ReUse() {
		base.ReUse(); 
		GetComponent<Rigidbody2D>().angularVelocity = 0; 
		StartCoroutine(Start()); 
	}
}
