using System.Collections;
using UnityEngine;

public class SceneManager : MonoBehaviour {

	private static SceneManager _instance;

	public static SceneManager Instance{
		
		// get instance  once
		get {

			if( _instance == null )
				
				_instance = new GameObject("SceneManager").AddComponent<SceneManager>();
			return _instance;
		}
		
	}

	string myName = "SceneManager";
	string guiName = "Gui";
	
	void Awake() {
		
		DontDestroyOnLoad(this);

	}
	

	public void Init() {	

	}

	public void LoadFromLevel (GameManager.LevelTestModes currentTestMode) {

		GameManager.LevelName = Application.loadedLevelName;
		GameManager.CurrentLevelTestMode = currentTestMode;

		// open main level next, persistents already loaded - gui test mode
		if (currentTestMode == GameManager.LevelTestModes.LevelTestNoGui)
			Application.LoadLevelAdditive ("Main");

		// open Main level - full gui mode
		// if Main is loaded normally the character is spawned at the default spawn point
		if (currentTestMode == GameManager.LevelTestModes.StartFullGame) {
		
			GameManager.LoadedFromLevel = false;
			Application.LoadLevel ("Main");

		}
		
		// full gui mode but skip main level - character is spawned to the position in the level
		if (currentTestMode == GameManager.LevelTestModes.FullGuiJumpToLevel)
				Application.LoadLevel ("Main");
		
	}
	
	
	// normally called from main menu or other persistent 
	public void LoadFromGui () {
		
		GameManager.LoadedFromLevel = false;
		Application.LoadLevel ("Main");
	}	
	
	
	public void LoadNewLevel(string tLevelScene){

		Application.LoadLevel(tLevelScene);

	}

	public void LoadLevelBackGround(){
		
		StartCoroutine (LoadASyncLevelBackground ());
	}
	
	IEnumerator LoadASyncLevelBackground() {

		AsyncOperation async = Application.LoadLevelAdditiveAsync(GameManager.EnvironmentScene);
		yield return async;
		
		GameManager.Instance.OnEvent (GameManager.Events.BackgroundLevelLoaded);
		
	}
	
	
	void OnLevelWasLoaded(){
		
		if (Application.loadedLevelName == GameManager.LevelName) {
			#if UNITY_EDITOR
			Debug.Log("Level Loaded " + Application.loadedLevelName); 
			#endif
			
			GameManager.Instance.OnEvent (GameManager.Events.LevelLoaded);
			
			
		}
	}
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	// is called every correctAmount frame call on fixed time tick
	void FixedUpdate () {
		
	}

}
