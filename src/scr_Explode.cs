/*
 * After delay seconds from Start, adds a Rigidbody and pushes the object with an explosion
 * centered at its position plus the offset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_Explode : MonoBehaviour
{
	public Vector3 offset;
	/// <summary>
	/// The delay is in scaled seconds, since WaitForSeconds follows Time.timeScale.
	/// </summary>
	public float delay;
	public float force = 250f;
	public float radius = 2f;

	void Start ()
	{
		StartCoroutine(Explode());
	}

	IEnumerator Explode()
	{
		yield return new WaitForSeconds(delay);

		Rigidbody rb = gameObject.AddComponent<Rigidbody>();
		rb.isKinematic = false;
		rb.velocity = new Vector3();
		rb.drag = 0f;

		Vector3 blowPos = transform.position + offset;
		rb.AddExplosionForce(force, blowPos, radius);
	}

}
