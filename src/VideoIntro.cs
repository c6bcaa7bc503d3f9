/*
 * Plays an intro video full screen at the tallest available resolution, then loads the scene
 * "escena". A loader overlay fades out over one second before playback and fades back in over one
 * second afterwards, so the scene switch happens behind it.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement; 

using DG.Tweening; 

public class VideoIntro : MonoBehaviour {

	VideoPlayer vp; 
	public GameObject loader;

	void Start () {

		Resolution r = Screen.resolutions [0]; 
		for (int i = 0; i < Screen.resolutions.Length; i++){
			if (Screen.resolutions [i].height > r.height) {
				r = Screen.resolutions[i];
			}
		}

		Screen.SetResolution (r.width, r.height, true, r.refreshRate);

		vp = GetComponent<VideoPlayer> ();
		vp.loopPointReached += OnCompleteVideo;


		loader.GetComponent<CanvasGroup> ().DOFade (0, 1).OnComplete (() => {
			vp.Play();
		});
	}

	private void OnCompleteVideo(VideoPlayer source){

		source.Stop(); 

		loader.GetComponent<CanvasGroup> ().DOFade (1, 1).OnComplete (() => {
			SceneManager.LoadScene ("escena");	
		});

	}

}
