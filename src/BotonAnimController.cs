using UnityEngine;

public class BotonAnimController : MonoBehaviour {

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void Pulsar()
    {
        // Restarts the state each call, so repeated presses replay from the start.
        GetComponent<Animator>().Play("anim_pulsarBoton");
    }
}
