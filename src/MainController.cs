/*
 * Boots the game by setting the frame rate and cursor, creating the save folder and loading or
 * creating the settings file. It then applies the language, master volume and screen resolution,
 * and initialises the scenery, and optionally the menu, behind a loader overlay that fades out
 * when they are ready. Settings and progress are stored as JSON through DGCookie under
 * DATA_PATH/data/. A version mismatch in the settings sets forceClean, which makes
 * LoadUserGameData start from new data. Reset and SoftResetAndReload fade the loader in, reset the
 * scene and UI, and replay the same Init chain; only Reset deletes the progress files.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI; 
using UnityEngine.Events;
using TMPro; 

using DG.Tweening; 

using BrireTec.Textos;
using BrireTec.Cookies; 

using System.IO; 

public class MainController : MonoBehaviour {

	/// <summary>
	/// Empty until Start fills it, and every load and save path is built from it, so those calls
	/// must not run before Start.
	/// </summary>
	public static string DATA_PATH = string.Empty;
	/// <summary>
	/// Written into the settings on every save; a loaded settings file that holds a different value
	/// triggers forceClean.
	/// </summary>
	public const string VERSION = "0.9.2";

	/// <summary>
	/// Within this class only LoadUserSettingsData sets it, on a version mismatch; while it is
	/// true, LoadUserGameData ignores an existing progress file and writes fresh defaults.
	/// </summary>
	public bool forceClean = false;

	public static MainController instance; 

	public MenuPrincipal menuPrincipal; 
	public IntefaceJuego interfaceJuego; 
	public Escenario escenario;

	public GameObject prefabSoundManager;

	// LOADER
	public GameObject loader;
	// END OVERLAY
	public GameObject overlayEnd; 
	public TMP_Text textEnd; 
	public GameObject goCreditosEnd; 
	public GameObject goImgMnemosyne; 

	// DATA
	public UserData userSettingsData; 
	public UserGameData userGameData; 

	public RectTransform cursor; 

	//TEST
	public bool empezar_con_menu = false; 

	/*
	 * All code that needs to be called at the start of the game goes here
	 */
	void Awake(){
		// Runs in Awake so the sound manager prefab exists before Start calls SoundManager in
		// StartAll.
		Instantiate (prefabSoundManager); 
	}

	void Start(){

		// vSync is turned off so that the 60 fps target set on the next line takes effect.
		QualitySettings.vSyncCount = 0; 
		Application.targetFrameRate = 60; 

		// Init PlatformManager
		// usefull to change behaviour depending on platform and manual changes the size of the UI canvas object
		PlatformManager.StartPlatform (); 

		// Reset Sounds
		SoundManager.SetEffectsAndVoicesVolume (0, 0);




		// Ocultamos el cursor del sistema
		Cursor.visible = false; 
		this.cursor.gameObject.SetActive(false); 

		// Instance
		MainController.instance = this; 

		// Persistent Path (Dependent of platform)
		MainController.DATA_PATH = Application.dataPath + "/../Saved"; 

		// Creamos el directorio donde se guardará la info del juego
		if (!Directory.Exists (DATA_PATH)) {
			Directory.CreateDirectory (DATA_PATH);
		}

		StartAll ();

	}

	public void StartAll(){

		// Load Settings
		LoadUserSettingsData (); 

		// Get Si es la primera vez que se arranca, asignamos un lenguaje por defecto
		if (userSettingsData.lang == "none") {
			// "none" marks settings with no chosen language; the detected language is saved at
			// once, so later starts skip this step.
			userSettingsData.lang = CheckLang ();
			SaveUserSettingsData (); 
		}

		UpdateTextos (); 

		// Change Volume
		if (userSettingsData.volume < 10) {
			SoundManager.instance.masterMixer.SetFloat ("MasterVolume", -80);
		} else {
			float volumeFraction = (userSettingsData.volume) / 100.0f; 
			float volumeDb = (1 - volumeFraction) * -40; 
			SoundManager.instance.masterMixer.SetFloat ("MasterVolume", volumeDb);
		}

		// SET SCREEN

		Resolution r = Screen.resolutions [0]; 
		for (int i = 0; i < Screen.resolutions.Length; i++){
			if (Screen.resolutions [i].height > r.height) {
				r = Screen.resolutions[i];
			}
		}

		bool equalResFound = false; 
		// A width of 0 means no mode was saved; otherwise the saved width, height and refresh rate
		// must all match one available mode.
		if (userSettingsData.screenWidth != 0) {
			for (int i = 0; i < Screen.resolutions.Length; i++){
				if (Screen.resolutions [i].width == userSettingsData.screenWidth && 
					Screen.resolutions [i].height == userSettingsData.screenHeight && 
					Screen.resolutions [i].refreshRate == userSettingsData.refresh) {

					equalResFound = true;
					break; 
				}
			}
		}

		// A mode that was never saved or is no longer offered falls back to the tallest one, which
		// is written back to the settings.
		if (!equalResFound) {
			this.userSettingsData.screenHeight = r.height; 
			this.userSettingsData.screenWidth = r.width; 
			this.userSettingsData.refresh = r.refreshRate; 
			SaveUserSettingsData (); 

		} else {
			r.height = userSettingsData.screenHeight; 
			r.width = userSettingsData.screenWidth; 
			r.refreshRate = userSettingsData.refresh; 
		}

		Screen.SetResolution (r.width, r.height, true, r.refreshRate);

		// INIT ALL

		this.loader.gameObject.SetActive (true);
		loader.GetComponent<CanvasGroup> ().alpha = 1; 

		this.menuPrincipal.gameObject.SetActive (false); 
		this.interfaceJuego.gameObject.SetActive (false); 
		this.escenario.gameObject.SetActive (false); 

		// With the menu, the scenery initialises first, then the menu, then the music starts;
		// without it, the game is enabled straight after the fade.
		if (empezar_con_menu) {
			escenario.Init (() => {

				menuPrincipal.Init (() => {



					SoundManager.SetMenuMusic (true); 

					loader.GetComponent<CanvasGroup> ().DOFade (0, 1.5f).OnComplete (() => {
						
						loader.SetActive(false); 

						menuPrincipal.StartMenu (); 

					});



				});
			});

		} else {
			escenario.Init (() => {

				loader.GetComponent<CanvasGroup> ().DOFade (0, 1.5f).OnComplete (() => {

					loader.SetActive(false); 

					escenario.EnableGame(); 
				}); 


			}); 
		}

	}

	public void UpdateTextos(){
		// Loads the text resource for the current language, e.g. "en" gives "Textos/textos-en",
		// then applies the texts under this object.
		Textos.init(this.userSettingsData.lang, "Textos/textos-" + userSettingsData.lang);
		Textos.UpdateTextos (this.gameObject); 
	}

	public void Reset(){

		// A CurrentTutorial of 0 is treated as no tutorial showing.
		if (this.interfaceJuego.tutoriales.CurrentTutorial > 0) {
			this.interfaceJuego.tutoriales.HideTuto (); 
		}


		loader.gameObject.SetActive (true);

		// Everything below runs only once the loader is opaque, so the file deletion and scene
		// rebuild happen behind it.
		loader.GetComponent<CanvasGroup> ().DOFade (1, 0.5f).OnComplete (() => {



			// DELETE GAME FILES

			// Reseteamos el archivo que guardas los datos de juego
			string dataPath = MainController.DATA_PATH + "/data/"; 

			// Only the three progress files are deleted; the settings file datau.json is kept, so
			// language, volume and resolution survive a reset.
			if (File.Exists (dataPath + "dataf.json")) {
				File.Delete (dataPath + "dataf.json"); 
			}

			if (File.Exists (dataPath + "datap.json")) {
				File.Delete (dataPath + "datap.json"); 
			}

			if (File.Exists (dataPath + "dataugd.json")) {
				File.Delete (dataPath + "dataugd.json"); 
			}

			this.userGameData.ResetGame ();

			// RESETEAMOS LOS PARAMETROS DEL JUEGO
			this.escenario.personaja.z = 0.2f; 
			escenario.GetComponent<Transform> ().localRotation = Quaternion.Euler (0, 0, 0);

			this.interfaceJuego.Reset (); 




			// SaveUserGameData Reseteado
			SaveUserGameData ();

			Escenario.instance.Reset (); 

			// Same chain as the menu branch of StartAll: scenery Init, then menu Reset and Init,
			// then the fade out and menu start.
			Escenario.instance.Init (() => {
				menuPrincipal.Reset (); 
				menuPrincipal.Init (() => {

					// La música debería estar preparada, así que podemos quitar el loader. 
					SoundManager.SetMenuMusic (true); 
					loader.GetComponent<CanvasGroup> ().DOFade (0, 1.5f).OnComplete (() => {

						loader.SetActive(false); 

						menuPrincipal.StartMenu (); 

						escenario.UnPause (false); 

					});

				});

			}); 


		});

	}

	/// <summary>
	/// Same sequence as Reset, but the saved files and userGameData are left untouched, and
	/// onComplete is called after the menu has started; a null onComplete would throw at that
	/// point.
	/// </summary>
	public void SoftResetAndReload(UnityAction onComplete){

		if (this.interfaceJuego.tutoriales.CurrentTutorial > 0) {
			this.interfaceJuego.tutoriales.HideTuto (); 
		}


		loader.gameObject.SetActive (true);
		loader.GetComponent<CanvasGroup> ().DOFade (1, 0.5f).OnComplete (() => {

			// RESETEAMOS LOS PARAMETROS DEL JUEGO
			this.escenario.personaja.z = 0.2f; 
			escenario.GetComponent<Transform> ().localRotation = Quaternion.Euler (0, 0, 0);

			this.interfaceJuego.Reset (); 


			Escenario.instance.Reset (); 

			Escenario.instance.Init (() => {
				menuPrincipal.Reset (); 
				menuPrincipal.Init (() => {

					// La música debería estar preparada, así que podemos quitar el loader. 
					SoundManager.SetMenuMusic (true); 
					loader.GetComponent<CanvasGroup> ().DOFade (0, 1.5f).OnComplete (() => {

						loader.SetActive(false); 

						menuPrincipal.StartMenu (); 

						escenario.UnPause (false);

						onComplete.Invoke(); 
					});

				});

			}); 


		});

	}

	public void StartInterfaceJuego(){
		this.interfaceJuego.gameObject.SetActive (true); 
		interfaceJuego.Init (); 
	}

	void Update () {
	}

	// Lenguaje del sistema
	public static string CheckLang(){
		// Every case assigns a code, so "null" is never returned; languages that are not listed
		// fall through default to "en".
		string lang = "null"; 
		var systemLanguage = Application.systemLanguage;

		switch (systemLanguage){

		case SystemLanguage.Japanese:
			lang = "ja"; 
			break; 

		case SystemLanguage.German:
			lang = "de"; 
			break; 

		case SystemLanguage.Italian:
			lang = "it"; 
			break;

		case SystemLanguage.French:
			lang = "fr"; 
			break;

		case SystemLanguage.ChineseSimplified:
			lang = "zh"; 
			break; 

		case SystemLanguage.Russian:
			lang = "ru"; 
			break; 

		case SystemLanguage.Spanish:
			lang = "es"; 
			break; 

		default:
		case SystemLanguage.English:
			lang = "en"; 
			break;

		}

		return lang; 
	}

	public void LoadUserSettingsData(){

		string dataPath = MainController.DATA_PATH + "/data/"; 

		// Replaces the settings with defaults stamped with the current VERSION and writes them,
		// creating the data folder if needed.
		UnityAction newDatau = delegate {
			userSettingsData = null; 
			userSettingsData = new UserData(); 
			userSettingsData.version = VERSION; 

			string data = JsonUtility.ToJson (userSettingsData); 
			if (!Directory.Exists (dataPath)) {
				Directory.CreateDirectory (dataPath); 
			}
			DGCookie.SaveCookieToFile (dataPath + "datau.json", data, true, true, "YOUR_COOKIE_KEY"); 
		}; 

		// A missing file, a load exception or a null result all end with default settings; on an
		// exception the method returns straight after.
		if (!File.Exists (dataPath + "datau.json")) {

			newDatau.Invoke (); 


		} else {

			string data = string.Empty; 
			try{
				data = DGCookie.LoadCookieFromFile (dataPath + "datau.json", true, true, "YOUR_COOKIE_KEY"); 
			}catch(System.Exception e){
				Debug.Log ("Exception : " + e);
				newDatau.Invoke (); 
				return; 
			}

			if (data == null) {
				newDatau.Invoke (); 
			} else {

				userSettingsData = JsonUtility.FromJson<UserData>(data); 

				// The file is re-saved, which stamps the current VERSION, so the clean applies
				// only on the first start after a version change.
				if (VERSION != userSettingsData.version) {
					Debug.LogError("FORCE_CLEAN ON!!! " + VERSION  + "  != " +userSettingsData.version); 
					this.forceClean = true; 
					SaveUserSettingsData(); 
				}

			}

		}
	}

	public void LoadUserGameData(){

		string dataPath = MainController.DATA_PATH + "/data/"; 

		// Besides writing default progress, this moves the character to the default lastZ when the
		// scenery and character exist, so the scene matches the new data.
		UnityAction newDataugd = delegate {

			userGameData = null; 

			userGameData = new UserGameData(); 

			if (Escenario.instance && Escenario.instance.personaja) {
				Escenario.instance.personaja.z = userGameData.lastZ;
			}

			string data = JsonUtility.ToJson (userGameData); 

			if (!Directory.Exists (dataPath)) {
				Directory.CreateDirectory (dataPath); 
			}
			DGCookie.SaveCookieToFile (dataPath + "dataugd.json", data, true, true, "YOUR_COOKIE_KEY"); 
		}; 

		if (!File.Exists (dataPath + "dataugd.json")) {

			newDataugd.Invoke (); 

		} else {

			// forceClean overrides an existing file, which the defaults then replace on disk.
			if (forceClean) {
				newDataugd.Invoke (); 
				return; 
			}

			string data = string.Empty; 
			try{
				data = DGCookie.LoadCookieFromFile (dataPath + "dataugd.json", true, true, "YOUR_COOKIE_KEY"); 
			}catch(System.Exception e){
				Debug.Log ("Exception : " + e);
				newDataugd.Invoke (); 
				return; 
			}

			if (data == null) {
				newDataugd.Invoke (); 
			} else {

				userGameData = JsonUtility.FromJson<UserGameData>(data); 

				if (Escenario.instance && Escenario.instance.personaja) {
					Escenario.instance.personaja.z = userGameData.lastZ;
				}


			}

		}
	}

	public void SaveUserSettingsData(){

		string dataPath = MainController.DATA_PATH + "/data/"; 
		if (!Directory.Exists (dataPath)) {
			Directory.CreateDirectory (dataPath); 
		}

		this.userSettingsData.version = VERSION; 

		string data = JsonUtility.ToJson (userSettingsData); 
		DGCookie.SaveCookieToFile (dataPath + "datau.json", data, true, true, "YOUR_COOKIE_KEY"); 
	}


	public void SaveUserGameData(){

		string dataPath = MainController.DATA_PATH + "/data/"; 
		if (!Directory.Exists (dataPath)) {
			Directory.CreateDirectory (dataPath); 
		}


		// Copies the character's current z into lastZ before serialising; without a scenery or
		// character, the previous lastZ is kept.
		if (Escenario.instance && Escenario.instance.personaja) {
			this.userGameData.lastZ = Escenario.instance.personaja.z;
		}

		// Without a scenery instance, the saved rotation is 0.
		float z = 0; 

		if (Escenario.instance) {
			z = Escenario.instance.GetComponent<Transform> ().localRotation.eulerAngles.z;

			// Snaps the scenery's z rotation to a quarter turn: 100 gives 90, 200 gives 180, 300
			// gives 270, and 30 or 350 give 0; boundaries go to the lower step, e.g. 45 gives 0
			// and 135 gives 90.
			if (z > 0 && z <= 45) {
				z = 0;
			} else if (z > 45 && z <= 135) {
				z = 90; 
			} else if (z > 135 && z <= 225) {
				z = 180;
			} else if (z > 225 && z <= 315) {
				z = 270;
			} else {
				z = 0;
			}

		}

		this.userGameData.rotation = z;

		string data = JsonUtility.ToJson (userGameData); 
		DGCookie.SaveCookieToFile (dataPath + "dataugd.json", data, true, true, "YOUR_COOKIE_KEY"); 
	}

	/// <summary>
	/// Shows the custom cursor image; the system cursor stays hidden from Start onward.
	/// </summary>
	public void EnableCursor(){
		this.cursor.gameObject.SetActive (true); 
	}

	public void DisableCursor(){
		this.cursor.gameObject.SetActive (false); 
	}

}
