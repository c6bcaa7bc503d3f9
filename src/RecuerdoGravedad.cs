/*
 * A ball that attaches to a MAGNET zone on trigger enter when the zone's goObjetoAtraido is free,
 * taking that slot and switching to the correct material. Leaving the zone that holds it frees the
 * slot and restores the wrong material. The colocada flag keeps one ball from claiming a second
 * zone.
 */
using UnityEngine;

public class RecuerdoGravedad : MonoBehaviour {

	public bool colocada = false;

	void Start () {
		
	}

	void Update () {

	}

	private void OnTriggerEnter (Collider other)
	{
		if(other.tag == "MAGNET" && colocada == false){
			if(other.GetComponent<ZonaGravedadRecuerdo>() && other.GetComponent<ZonaGravedadRecuerdo>().goObjetoAtraido == null){
				other.GetComponent<ZonaGravedadRecuerdo> ().goObjetoAtraido = this.gameObject;
				GetComponent<Renderer> ().material = CameraPuzzle.instance.materialBolaBien;
				colocada = true;
				SoundManager.PlayEffect (SoundManager.instance.sonidoPulsarTiles);
			}
		}
	}

	private void OnTriggerExit (Collider other)
	{
		if(other.tag == "MAGNET" && colocada == true){
			if(other.GetComponent<ZonaGravedadRecuerdo>() && other.GetComponent<ZonaGravedadRecuerdo>().goObjetoAtraido == this.gameObject){
				other.GetComponent<ZonaGravedadRecuerdo> ().goObjetoAtraido = null;
				GetComponent<Renderer> ().material = CameraPuzzle.instance.materialBolaMal;
				colocada = false;
			}
		}
	}

}
