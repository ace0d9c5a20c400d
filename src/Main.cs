/*
 * Persistent bootstrap object: Awake keeps it across scene loads, stops the screen sleeping, sets
 * 60 fps and a 0.02 s physics step, then initializes the singleton managers in a fixed order. Two
 * coroutines fetch remote text lists, one for the new-games link and image and one for the store
 * links, and the button handlers open those links. It also pauses time when the app goes to the
 * background and forwards joystick events to LevelMain.
 */
using UnityEngine;
using System.Collections;
 

using System.Collections.Generic;


public class Main : MonoBehaviour {

	public bool Outside;

	public bool slowDevice;

	public static string PrefSuffix = string.Empty;


	public int BonusCount{
		get{
			return _bonusCount;
		}
	}
	private int _bonusCount = 2;
	#region get datafiles


	public SoundManager _soundManager;

	//these are objects that are created once and hold data
	[HideInInspector]
	public GameData gameData;
	[HideInInspector]
	public GameManager gameManager;
	[HideInInspector]
	public GUIRoot guiRoot;
	[HideInInspector]
	public ScoreManager scoreManager;
	[HideInInspector]
	public SettingsManager settingsManager;
	[HideInInspector]
	public SceneManager sceneManager;

	private bool timePausedStore;


	[HideInInspector]
	public Dictionary<string, string> StoreLinks{
		get { return _storeLinks; }
	}
	private Dictionary<string, string> _storeLinks;

	[HideInInspector]
	public string NewGamesPath{
		get { return _newGamesPath; }
	}
	private string _newGamesPath = "none";

	[HideInInspector]
	public string NewGamesImagePath{
		get { return _newGamesImagePath; }
	}
	private string _newGamesImagePath = "none";

	private string _debugParam = "wait";

	public Texture2D NewGamesTexture{
		get{
			return _newGamesTexture;
		}
	}
	Texture2D _newGamesTexture;
	
	#endregion



	#region init

	/// <summary>
	/// Looks up the Main in the scene on first use and caches it; it stays null if none exists.
	/// </summary>
	public static Main Instance{
		// get instance  once
		get{
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(Main)) as Main;
			}
			return _instance;
		}
	}
	
	private static Main _instance;	
	
	void Awake() {

		Debug.Log ("Main Awake ");
		DontDestroyOnLoad(this);
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// Set up managers
		guiRoot = GUIRoot.Instance;
		
		// Set Framerate
		Framerates();

		// Timer fixed
		Time.fixedDeltaTime = 0.02f;
		
		// Create persistent objects

		StartPersistenObjects();
	}
	


	void Framerates() {
		
		Application.targetFrameRate = 60;		
	}
	
	
	//sets up all necessary managers which can be used any time
	void StartPersistenObjects() {
		
		settingsManager = SettingsManager.Instance;
		settingsManager.Init();
		
		gameManager = GameManager.Instance;

		gameData = GameData.Instance;
		gameData.Init ();

		// gameData.Init runs first because this check reads its Unlimited value; consent is only
		// checked when that value is 0.
		if (gameData.Unlimited == 0) {
			gameData.CheckConsent();
		}

		// Both requests run in the background, so NewGamesPath stays "none" and StoreLinks stays
		// null until their replies arrive.
		StartCoroutine (LoadNewGamesLink ());
		StartCoroutine (LoadStorePaths ());
		
		_soundManager.Init ();
		
		sceneManager = SceneManager.Instance;

		sceneManager.Init();

		scoreManager = ScoreManager.Instance;
		scoreManager.Init();

		guiRoot.Init();

		gameManager.Init();
	}

	/// <summary>
	/// Expects the reply as "pageLink,imageLink": the first part becomes the new-games link and the
	/// second the image path. On a request error the link is "none" and no image is fetched.
	/// </summary>
	IEnumerator LoadNewGamesLink() {
		
		Debug.Log ("LoadNewGamesLink");
		string url = "http://www.raltenex.example/newgames/newgames_ltwo.txt";
		WWW Request = new WWW(url);
		yield return Request;
		
		string pathes = Request.text;

		if (Request.error != null)
		{
			Debug.Log("Request " + Request.error);
			_newGamesPath = "none";

		} else {

			string [] links = pathes.Split (',');

			_newGamesPath = links [0];
			Debug.Log (_newGamesPath);

			_newGamesImagePath = links [1];
			Debug.Log (_newGamesImagePath);

		}

		if (_newGamesPath != "none") {

			Debug.Log ("loading new image");
		
		StartCoroutine(LoadNewGamesImage());

		}
	}

	/// <summary>
	/// A failed image download also sets the link to "none", so the new-games link counts as
	/// missing, just as when the link request fails.
	/// </summary>
	IEnumerator LoadNewGamesImage() {

		Debug.Log ("load new games image");
		string  url = _newGamesImagePath;
		WWW Request = new WWW(url);
		yield return Request;
		
		if (Request.error != null)
		{
			Debug.Log(" no new image loaded");
			_newGamesPath = "none";
		} else {
			Debug.Log ("Result. " + Request.texture);
			_newGamesTexture = Request.texture;
		}

	
	}

	public void MoreGames(){
		Application.OpenURL ("market://search?q=pub:Meltano");
	}

	/// <summary>
	/// Passes the stars string as a query parameter and navigates the top browser page through
	/// JavaScript.
	/// </summary>
	public void MoreLevels(){
		
		string stars = GameData.Instance.GetStarsString();

		
		string url = "http://www.meltano.example/classic-labyrinth/?stars=" + stars + "&referrer=labyrinth";
		Application.ExternalEval ("top.location.href='" + url + "'");
	}

	public void MobileGames(string t_Name){


		string store = string.Empty;
		switch (t_Name) {
		case ("Btn_Appstore"):				
			store = "apple";
			break;
		case("Btn_Playstore"):
			store = "google";
			break;
		case ("Btn_Win"):
			store = "win";
			break;
		case ("Btn_Amazon"):
			store = "amazon";
			break;
		default:
			break;	
		}

		string link = Instance.StoreLinks [store];
		// Backslashes are doubled before quotes are escaped, so the link stays inside the
		// single-quoted JavaScript string; escaping quotes first would double their new
		// backslashes. For example, it's becomes it\'s.
		link = link.Replace ("\\", "\\\\").Replace ("'", "\\'");

		Application.ExternalEval ("top.location.href='" + link + "'");

	}

	public void NewGames(){

		GoogleUniversalAnalytics.Instance.sendEventHit ("Advertising","New Games",NewGamesPath,-1);

		Application.OpenURL (NewGamesPath);		
	}

	#endregion
	
	#region game functions
	
	
	void OnApplicationPause(bool paused) {
		// timePausedStore is true only while the game is paused by going to the background, so a
		// game paused by the player or the store stays paused on resume.
		if (paused) {
			Debug.Log ("AppPause");

			if (!TimeManager.TimeIsPaused) {
				TimeManager.TimePaused(true);
				timePausedStore = true;
			}
			
		}else {
			Debug.Log ("App Un Pause");
			if (timePausedStore) {
				// On resume, time stays paused when the GUI shows the in-game pause screen, but
				// the flag is cleared either way.
				if (GUIRoot.Instance.state != "ingamepause") {
					TimeManager.TimePaused(false);
				}
				timePausedStore = false;
			}
		}
	}

	/// <summary>
	/// Expects "key|url" pairs separated by commas; for example, "apple|u1,google|none" gives only
	/// an apple entry. The dictionary is rebuilt only on success, and a repeated key makes Add
	/// throw.
	/// </summary>
	IEnumerator LoadStorePaths() {
		
		Debug.Log ("LoadStorePaths ");
		string url = "http://www.raltenex.example/storepaths/labyrinthtwo.txt";
		WWW Request = new WWW(url);
		yield return Request;
		
		string pathes = Request.text;

		if (Request.error != null)
		{
			Debug.Log("Request " + Request.error);

		} else {
			
			_storeLinks = new Dictionary<string,string> ();

			string[] allStores = pathes.Split (',');

			foreach (string snglPath in allStores) {

				string [] t_path = snglPath.Split('|');

				if (t_path[1] != "none"){

					_storeLinks.Add (t_path[0],t_path[1]);

				}

				Debug.Log (t_path[0] + " " + t_path[1]);			
			}
		}
	}
	#endregion
	
	// Communication with the LevelMain

	void On_JoystickMove (MovingJoystick move){

		// Joystick events received here are passed on to the current level's LevelMain.
		LevelMain.Instance.JoystickMove (move);
				
	}
	
	void On_JoystickMoveEnd (){			

		LevelMain.Instance.JoystickMoveEnd ();
	}

}
