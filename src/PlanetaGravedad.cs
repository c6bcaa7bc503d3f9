/*
 * Each physics step turns off world gravity and pulls every child Rigidbody toward this object;
 * the force is scaled by mass, so each one accelerates at gravitationalPull.
 */
using UnityEngine;

public class PlanetaGravedad : MonoBehaviour {

	public float gravitationalPull = 9.8f;

	void FixedUpdate()
	{
		//disable world's gravity
		Physics.gravity = Vector3.zero;

		foreach (Rigidbody rb in GetComponentsInChildren<Rigidbody>())
		{
			//make objects move towards you
			rb.AddForce( (GetComponent<Transform>().position - rb.GetComponent<Transform>().position).normalized * gravitationalPull * rb.mass );
		}
	}



}
