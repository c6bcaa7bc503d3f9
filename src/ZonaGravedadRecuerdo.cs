/*
 * While goObjetoAtraido is set, each frame halves its velocity and angular velocity and lerps its
 * Rigidbody position toward this zone, so it settles at the centre.
 */
using UnityEngine;

public class ZonaGravedadRecuerdo : MonoBehaviour {

	public GameObject goObjetoAtraido;

	void Start () {
		
	}

	void Update () {
		
		if (goObjetoAtraido != null) {
			goObjetoAtraido.GetComponent<Rigidbody> ().velocity *= 0.5f;
			goObjetoAtraido.GetComponent<Rigidbody> ().angularVelocity *= 0.5f;

			goObjetoAtraido.GetComponent<Rigidbody> ().position = Vector3.Lerp (goObjetoAtraido.GetComponent<Rigidbody> ().position, GetComponent<Transform>().position, Time.deltaTime * 5);

		}
	}
}
