/*
 * Tracks the level score, star status and coins. LevelWin sets status 1, Multiply raises it from
 * the current level's time borders, and changes are written through GameData.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour {
	
	private static ScoreManager _instance;	
	public  bool ShowCoin = true;
	
	public int CurrentScore{
		get{ return _currentScore; }
		set{ _currentScore = value; }
	}
	
	public int TotalScore{
		get { return _currentScore; }
	}

	public int LevelStatus{
		get{ return _levelStatus; }
		set{ _levelStatus = value; }
	}

	public int Coins{
		get { return _coins; }
		// Any assignment lower than the old value counts as one use, whatever the amount: going
		// from 5 to 2 adds one to CoinsUsed.
		set{
			int coinsBefore = _coins;
			_coins = value;
			if (_coins < coinsBefore) {
				_coinsUsed ++;
			}
		}
	}

	public int CoinsUsed{
		get { return _coinsUsed; }
	}
	
	int _currentScore;
	int _multipliedScore;
	int _levelStatus; // status of the last completed or failed level, 0 = locked/unset, 1 = normal, 2 = good, 3 = excellent
	int _coins;
	int _coinsUsed;
	
	public static ScoreManager Instance{
		// get instance  once
		get {
			if( _instance == null ) {
				_instance = FindObjectOfType(typeof(ScoreManager)) as ScoreManager;
			}
			
			return _instance;
		}
	}
	
	void Awake() {
		
		DontDestroyOnLoad(this);
	}
	
	TextMesh tempTries;
	TextMesh tempScore;
	
	
	public void Init() {
		
		Debug.Log ("ScoreManager Init" );
	}
	
	public void InitCoins(){
			_coins = SettingsManager.Instance.DefaultCoins;
	}
	
	public void IncreaseCoins(int num){

		// Coins at 999 or more are left alone; otherwise the amount is added, saved and shown.
		if (_coins >= 999) {
			return;
		}

		_coins += num;
		GameData.Instance.WriteCoins ();
		GUIRoot.Instance.UpdateCoins ();
	}

	public void MaxCoins(){
		_coins = 999;
		GameData.Instance.WriteCoins ();
	}
	
	public void Reset(){

		_currentScore = 0;
		_levelStatus = 0;
		_coinsUsed = 0;
		
		ShowCoin = true;
		_multipliedScore = 0;
		UpdateStatus();
		UpdateStars ();

	}

	void UpdateStatus(){
		if (_levelStatus == -1) {
			_levelStatus = 0;
		}		
		UpdateStars ();
	}	
	
	
	// based on current and max score calculate the star amount
	public void Multiply(){

		List<int> times = SettingsManager.Instance.GetStarBorder();
		int firstStarTime = times[0];
		int secondStarTime = times[1];

		// Lower scores are better: with seconds {30,20}, a score of 18 gives status 3, 25 gives 2,
		// and 35 keeps the 1 set by LevelWin.
		if (TotalScore <= secondStarTime)
		{			
			_levelStatus = 3;

			// The bonus coin is granted only when the level didn't already have three stars
			// stored.
			if (GameData.Instance.LevelStars[GameManager.CurrentLevel] != 3){					
				IncreaseCoins(1);
				ShowCoin = true;
			}else{
				ShowCoin = false;
			}					


		}
		else if (TotalScore <= firstStarTime)
		{			
			_levelStatus = 2;
		}
		UpdateStatus();
	}
	

	
	
	public void FailScore(){
		_currentScore = 0;
		_multipliedScore = 0;
		GameData.Instance.UpdateScore ();
	}
	
	
	//called on level complete
	public void LevelWin(){

		_levelStatus = 1;
		
		// Status is set to 1 before Multiply because Multiply only overwrites it for scores inside
		// a border.
		Multiply();

		UpdateScore ();
	}	
	
	public void UpdateScore(){
		GameData.Instance.UpdateScore();
	}
	
	public void UpdateStars(){		
		GameData.Instance.UpdateStars();	
	}
}
