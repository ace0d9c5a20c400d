/*
 * Holds inspector-set game configuration and level data as a persistent singleton. Awake picks the
 * UI language and caches the localized promo, policy and legal texts. GetStarBorder gives the
 * current level's time borders to ScoreManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsManager : MonoBehaviour {
	
	private static SettingsManager _instance;
	
	[System.Serializable]
	public class StarborderData{
		public string levelName = "level";
		public int[] seconds = new int[2];
	}

	[System.Serializable]
	public class LevelDescription{
		[HideInInspector]
		public int number;
		public string levelName; // e.g. Level0
		/// <summary>
		/// Index 0 is the first-star border and index 1 the second, as read by
		/// ScoreManager.Multiply.
		/// </summary>
		public int[] seconds = new int[]{20,30};
		[HideInInspector]
		public bool flashLight;
		[HideInInspector]
		public bool keys;
		[HideInInspector]
		public bool bolts;
		[HideInInspector]
		public bool gems;
	}

	public GameObject electricBall;
	public GameObject groundAura;
	public GameObject magicPoof;
	public GameObject softStar;

	public int groupStarsNeeded = 13;

	public int DefaultCoins;
	public int CoinsCap;
	public LevelDescription[] LevelData;
	public int _levelCount;
	public int LevelCount{
		get{ return _levelCount; }
	}
	public int[] LevelBests{
		get{ return _levelBests; }
	}
	string[] _promoText;

	public int freeLevel;
	
	public int[] _levelBests;
	
	public int _cubeStartPoints;
	public int CubeStartPoints{
		get{ return _cubeStartPoints; }
	}
	
	public float _scoreMultiFactor = 1f;
	public float ScoreMultiFactor{
		get{ return _scoreMultiFactor; }
	}
	
	public int version;
	
	public int releaseVersion;
	
	public string Language;

	public string InterstitialNetwork;
	
	public Color[] colors;
	public Color neutralColor = new Color(0.7f,0.7f,0.7f);
	
	
	public string[] languages;
	public int languageIndex;

	public string[] EuroCountries;
	
	public string PolicyText = string.Empty;
	public string LegalText = string.Empty;
	
	
	/// <summary>
	/// Position of the system language in languages, or -1 when it isn't listed.
	/// </summary>
	public int OsLanguageIndex{
		get{
			return System.Array.IndexOf(languages,Application.systemLanguage.ToString ());
		}
	}

	/// <summary>
	/// When none is in the scene, falls back to instantiating the SettingsManager prefab from
	/// Resources, then searches again to get its component.
	/// </summary>
	public static SettingsManager Instance{
		
		// get instance  once
		get{
			
			if(_instance == null) {
				_instance = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
				
				if (_instance == null) {
					
					Object asset = Resources.Load ("SettingsManager",typeof(GameObject));
					
					Instantiate(asset);
					_instance = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
				}
			}
			return _instance;
		}
	}
	
	
	void Awake() {
		
		DontDestroyOnLoad(this);
		
		Language = Application.systemLanguage.ToString ();
		
		Debug.Log (Language);
		
		// Unlisted system languages fall back to English.
		if (System.Array.IndexOf(languages,Language) == -1) {
			
			Language = "English";
			
		}
		
		// Localization.language is set before the Get calls below, so the cached texts come from
		// the chosen language.
		Localization.language = Language;
		_promoText = new string[3];
		_promoText[0] = Localization.Get ("promo0");
		_promoText[1] = Localization.Get ("promo1");
		_promoText[2] = Localization.Get ("promo2");
		PolicyText = Localization.Get ("policytext");
		LegalText = Localization.Get ("legaltext");

 
	}
	 
	
	public void Init() {
		
		
	}
	
	/// <summary>
	/// Copies the current level's seconds into a new list, so callers can't change LevelData
	/// through it.
	/// </summary>
	public List<int> GetStarBorder(){
		List <int> borders = new List<int>(LevelData[GameManager.CurrentLevel].seconds);
		return borders;
	}
	
	
	public string GetPromoText(){
		// Integer Random.Range excludes the maximum, so x runs from 0 to 2.
		int x = Random.Range (0,_promoText.Length);
		return _promoText[x];
	}
}
