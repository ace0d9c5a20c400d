/*
 * Holds the player's saved progress and settings, loading and persisting them through PlayerPrefs.
 * Init reads each value in a fixed order: the release version check comes first, since its
 * migration can delete data keys before they are read, and stars are read before
 * FindHighestOpenLevel, which scans them. Per-level stars, scores and play counts are stored as
 * strings of integers joined by 'x', and every star write recomputes group totals, which can
 * unlock the next group. Consent and Europe flags are read separately by CheckConsent, and billing
 * is started from Init only when SKUHelper.HasAds is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System;


public class GameData : MonoBehaviour
{
    /// <summary>
    /// Stored as its int value (unknown 0 through buyFull 4), so reordering members changes the
    /// meaning of saved consent.
    /// </summary>
    public enum Consent { unknown, no, unpersonalized, personalized, buyFull }


    private static GameData _instance;
    public Consent PlayerConsent = Consent.unknown;
    /// <summary>
    /// Set by CheckConsent: -1 when unknown or the geo lookup failed, 1 in a listed European
    /// country, 0 otherwise.
    /// </summary>
    public int InEurope = 0;

    private int[] _playedLevel;
    private int[] _levelScores;
    public string[] debugList;
    private int _plays;
    private int _unlimited = 0;
    private int _highestOpenLevel = 0;

    /// <summary>
    /// Levels per group; group totals, group unlocks and the initially open levels all use it.
    /// </summary>
    public static int groupSize = 6;
    
    private int _groupCount;
    public int topOpenGroup = 0;

    /// <summary>
    /// Sum of positive stars per group, rebuilt by UpdateStarsInGroups.
    /// </summary>
    public int[] starsInGroups;

    private int _useAnalytics;



    /// <summary>
    /// Consent and Europe keys are used without Main.PrefSuffix, unlike the level data keys.
    /// </summary>
    private string _consentKey = "Consent";
    public string _europeKey = "Europe";

    private string _playedLevelKey = "AllPlayedLevel";

    public int[] LevelScores
    {
        get
        {
            return _levelScores;
        }
    }

    private string scoreKey = "Scores";
   
    private int[] _levelStars;
    public int[] LevelStars
    {
        get
        {
            return _levelStars;
        }
    }

    private string starKey = "Stars";

    private int _difficulty;
    public int Difficulty
    {
        get
        {
            return _difficulty;
        }
    }

    private int _rate = -9;
    public int RateState
    {
        get
        {
            return _rate;
        }
        set
        {
            this._rate = value;
        }
    }

    private int _showNextAds = -1; 
    public int ShowNextAds
    {
        get
        {
            return _showNextAds;
        }
        set
        {
            this._showNextAds = value;
        }
    }

    private int _showAds = 1;
    public int ShowAds
    {
        get
        {
            return _showAds;
        }
        set
        {
            this._showAds = value;
        }
    }

  

    private string _coinKey = "Coins";

    private string _playsKey = "PlayCounter";
    public int Plays
    {
        get
        {
            return _plays;
        }
    }

    private string _unlimitedKey = "Unlimited";
    public int Unlimited
    {
        get
        {
            return _unlimited;
        }
    }
    
    public int HighestOpenLevel
    {
        get
        {
            return _highestOpenLevel;
        }
    }

    private string _analyticsKey = "Analytics";
    public int UseAnalytics
    {
        get
        {
            return _useAnalytics;
        }
        set
        {
            _useAnalytics = value;
            WriteAnalytics();
        }
    }

    /// <summary>
    /// Lazily finds the scene's GameData the first time it is needed; returns null if none exists.
    /// </summary>
    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameData)) as GameData;
            }
            return _instance;
        }
    }

	void Awake(){
	  Debug.Log("GameData Awake");
      // Keeps this object across scene loads so the cached Instance stays valid.
      DontDestroyOnLoad(this);
	}

    public void Init()
    {
		Debug.Log("GameData Init");
        // Integer division drops trailing levels: 100 levels give 16 groups of 6, leaving levels
        // 96 to 99 outside any group.
        _groupCount = SettingsManager.Instance.LevelCount / groupSize;
        starsInGroups = new int[_groupCount];

        // Runs first because its migration deletes score, star, played and unlimited keys that the
        // reads below would otherwise load; it returns true only when old stars existed without a
        // release version.
        bool firstTime = ReadReleaseVersion();
        ReadUnlimited();
      
        ReadAnalytics();
        ReadShowAds();
        ReadCoins();

        ReadPlayedLevel();
       
        ReadScores();
        ReadStars();

        // After that migration reset, the first 25 levels are given 2 stars each.
        if (firstTime)
        {
            OpenSomeLevel();
        }

        FindHighestOpenLevel();

        ReadRate();
        ReadPlayCounter();

        
        // Each coroutine sends one analytics event, after 5, 30 and 60 seconds; they stop if this
        // object is destroyed first.
        StartCoroutine(StartLiving5());
        StartCoroutine(StartLiving30());
        StartCoroutine(StartLiving60());

        if (SKUHelper.HasAds())
        {
            GameBillingManager.init();
        }


    }

	 public void CheckConsent()
	{
        ReadConsent();
        ReadInEurope();

        // Only an unknown consent triggers the geo lookup; saved personalized, unpersonalized or
        // buyFull choices are left unchanged.
        if (PlayerConsent == Consent.unknown)
        {
			GeoCountry.Instance.StartRequest();
			Debug.Log("GeoCountry.Instance.CountryCode " + GeoCountry.Instance.CountryCode);

            // A failed lookup leaves consent unknown with InEurope -1, a European country keeps it
            // unknown with InEurope 1, and any other country sets consent to no with InEurope 0.
            if (GeoCountry.Instance.CountryCode == "error")
            {
               
				InEurope = -1;
				PlayerConsent = Consent.unknown;
				
				Debug.Log(" GeoCountry.Instance.CountryCode == error " + GeoCountry.Instance.CountryCode);
            }
            else if (IsInEuropeCountry())
            {
               
                    InEurope = 1;
					Debug.Log(" InEurope = 1; ");
                    PlayerConsent = Consent.unknown;
                
            }
            else
            {
              
                    InEurope = 0;
					Debug.Log(" InEurope = 0; ");
                    PlayerConsent = Consent.no;
                
            }




			
			// Both values are persisted even after a failed lookup, so the next run finds consent
			// still unknown and tries again.
			WriteInEurope();
			WriteConsent();
			

        }

        else if (PlayerConsent == Consent.personalized || PlayerConsent == Consent.unpersonalized)
        {
        }
        else if (PlayerConsent == Consent.buyFull)
        {
        }
    }




    public void ReadConsent()
    {
        // A missing key is stored as 0, which casts to Consent.unknown.
        if (!PlayerPrefs.HasKey(_consentKey))
        {
            PlayerPrefs.SetInt(_consentKey, 0);
            PlayerConsent = Consent.unknown;
			PlayerPrefs.Save ();
        }
        else
        {
            PlayerConsent = (Consent)(PlayerPrefs.GetInt(_consentKey));
        }
    }

	    public void ReadInEurope()
    {
        if (!PlayerPrefs.HasKey(_europeKey))
        {
            PlayerPrefs.SetInt(_europeKey, -1);
			PlayerPrefs.Save ();
            InEurope = -1;
        }
        else
        {
            InEurope = PlayerPrefs.GetInt(_europeKey);
        }
    }

	 public void WriteInEurope()
    {
        PlayerPrefs.SetInt(_europeKey, InEurope);
		PlayerPrefs.Save ();
    }

    public bool IsInEuropeCountry()
    {
        Debug.Log("System.Array.IndexOf(SettingsManager.Instance.EuroCountries, GeoCountry.Instance.CountryCode " + System.Array.IndexOf(SettingsManager.Instance.EuroCountries, GeoCountry.Instance.CountryCode));
        // IndexOf returns -1 when the code is absent, so any index of 0 or more means the country
        // is listed.
        if (System.Array.IndexOf(SettingsManager.Instance.EuroCountries, GeoCountry.Instance.CountryCode) > -1)
        {
            return true;
        }


        return false;
    }

    public void SetConsent(Consent c)
    {
        PlayerConsent = c;
        WriteConsent();

       
    }

    public void WriteConsent()
    {
        PlayerPrefs.SetInt(_consentKey, (int)PlayerConsent);
    }

    public void CheckPlayedLevel(int t_Level)
    {
        // A count of 0 means the level has never been played, which fires the first-play analytics
        // event before the count is incremented.
        int played = _playedLevel[t_Level];
        if (played == 0)
        {
            Analytics.Instance.OnLevelFirstPlay(t_Level.ToString());
        }

        _playedLevel[t_Level]++;
        WritePlayedLevel(false);
    }

    private void ReadPlayedLevel()
    {
        _playedLevel = new int[SettingsManager.Instance.LevelCount];
        // A missing key writes an all-zero list; otherwise each 'x'-separated value fills the
        // matching level, e.g. "3x0x1" sets levels 0 to 2 to 3, 0 and 1.
        if (!PlayerPrefs.HasKey(_playedLevelKey + Main.PrefSuffix))
        {
            WritePlayedLevel(true);
        }
        else
        {
            string tStringValue = PlayerPrefs.GetString((_playedLevelKey + Main.PrefSuffix));
            char[] delimiter = { 'x' };
            string[] values = tStringValue.Split(delimiter);

            int len = values.Length;
            for (int i = 0; i < len; i++)
            {
                string val = values[i];
                _playedLevel[i] = Convert.ToInt32(val);
            }
        }
    }

    /// <summary>
    /// With init true the counts are zeroed before saving; values are joined by 'x' with no
    /// trailing delimiter, so counts 1, 0, 2 are saved as "1x0x2".
    /// </summary>
    private void WritePlayedLevel(bool init)
    {
        string saveString = string.Empty;
        int len = _playedLevel.Length;
        for (int i = 0; i < len; i++)
        {
            if (init)
                _playedLevel[i] = 0;

            saveString += _playedLevel[i].ToString();
            if (i < len - 1)
                saveString += "x";
        }

        PlayerPrefs.SetString((_playedLevelKey + Main.PrefSuffix), saveString);
        PlayerPrefs.Save();
    }


    IEnumerator StartLiving5()
    {
        yield return new WaitForSeconds(5);
        Analytics.gua.sendEventHit("Behavior", "StartUp", string.Empty, -1);
    }
    IEnumerator StartLiving30()
    {
        yield return new WaitForSeconds(30);
        Analytics.gua.sendEventHit("Behavior", "half_Minute", string.Empty, -1);
    }
    IEnumerator StartLiving60()
    {
        yield return new WaitForSeconds(60);
        Analytics.gua.sendEventHit("Behavior", "Minute", string.Empty, -1);
    }


    public bool ReadReleaseVersion()
    {
        bool init = false;

        // With no version key, existing star data is migrated by deleting data keys, and the
        // current release version is then written in both cases.
        if (!PlayerPrefs.HasKey("ReleaseVersion" + Main.PrefSuffix))
        {
            if (PlayerPrefs.HasKey(starKey + Main.PrefSuffix))
            {
                UpdateTo33();
                init = true;
            }

            WriteReleaseVersion();
        }else{
			int v = PlayerPrefs.GetInt("ReleaseVersion");
			// A stored version of 18 or lower sets freeLevel to 99, letting UpdateStarsInGroups
			// unlock levels below index 99.
			if(v <= 18){
			SettingsManager.Instance.freeLevel = 99;
				
				}

		}

        return init;
    }


    public void WriteReleaseVersion()
    {
        Debug.Log("########################### write R V" );
        PlayerPrefs.SetInt("ReleaseVersion" + Main.PrefSuffix, SettingsManager.Instance.releaseVersion);
        PlayerPrefs.Save();
    }



    public void OpenNextLevel(int tCurrentHighest)
    {
        // Does nothing for the last level or when the next level is already open; e.g.
        // tCurrentHighest 4 opens level 5 only if it holds -1.
        if (tCurrentHighest < _levelStars.Length - 1)
        {
            int l = tCurrentHighest + 1;
            if (_levelStars[l] == -1)
            {
                _levelStars[l] = 0;
                // _highestOpenLevel moves only when a level was actually opened.
                _highestOpenLevel = l;
                WriteStars();
            }
        }
    }

    public void OpenHighestLevel()
    {
        OpenNextLevel(_highestOpenLevel);
    }

    public void OpenRequestedLevel()
    {
        // Opens the previewed level without changing _highestOpenLevel.
        int l = GameManager.LevelPreviewed;
        if (_levelStars[l] == -1)
        {
            _levelStars[l] = 0;
            WriteStars();
        }
    }
    public void OpenSomeLevel(){
		for(int i = 0; i<25; i++) 
		{
        // Assumes at least 25 levels; each gets 2 stars, which count toward its group total.
        _levelStars[i] = 2;
        WriteStars();
		}
    }

    private void ReadCoins()
    {

        Debug.Log("Reading coins");
        // A missing coin key takes ScoreManager's starting coins and saves them; otherwise the
        // stored count replaces ScoreManager.Coins.
        if (!PlayerPrefs.HasKey(_coinKey + Main.PrefSuffix))
        {
            ScoreManager.Instance.InitCoins();
            WriteCoins();
        }
        else
        {
            ScoreManager.Instance.Coins = PlayerPrefs.GetInt(_coinKey + Main.PrefSuffix);
        }
    }


    public void WriteCoins()
    {
        Debug.Log("writing coins");
        PlayerPrefs.SetInt(_coinKey + Main.PrefSuffix, ScoreManager.Instance.Coins);
        PlayerPrefs.Save();
    }

    private void ReadUnlimited()
    {
        if (PlayerPrefs.HasKey(_unlimitedKey + Main.PrefSuffix))
        {

            _unlimited = PlayerPrefs.GetInt(_unlimitedKey + Main.PrefSuffix);
            // A stored 1 turns ads off and maxes coins on every load.
            if (_unlimited == 1)
            {
                DisableAds();
                ScoreManager.Instance.MaxCoins();
            }

        }
        else
        {

            _unlimited = 0;
        }
    }

    private void ReadAnalytics()
    {
        if (PlayerPrefs.HasKey(_analyticsKey + Main.PrefSuffix))
        {
            _useAnalytics = PlayerPrefs.GetInt(_analyticsKey + Main.PrefSuffix);
        }
        else
        {
            // Defaults to enabled without writing; the key is stored only when UseAnalytics is
            // assigned.
            _useAnalytics = 1;
        }
    }

    private void WriteAnalytics()
    {
        PlayerPrefs.SetInt(_analyticsKey + Main.PrefSuffix, _useAnalytics);

        bool disable = true;
        // Only 1 keeps analytics on; any other value opts the player out.
        if (_useAnalytics == 1)
            disable = false;
        Analytics.setPlayerPref_disableAnalyticsByUserOptOut(disable);
    }

    public void EnableUnlimited(bool fromPurchase=false)
    {
        PlayerPrefs.SetInt(_unlimitedKey + Main.PrefSuffix, 1);
        _unlimited = 1;
        DisableAds();
        ScoreManager.Instance.MaxCoins();
        Instance.WriteRate(99);
        GUIRoot.Instance.OpenLevelButtons();
        if (fromPurchase)
        {
            Analytics.gua.sendEventHit("Commerce", "Unlimited", GameManager.CurrentLevel.ToString(), -1);
        }

        // When unlimited is enabled while the game is in the Consent state, the game moves on to
        // the title.
        if (GameManager.Instance.CurrentState == GameManager.States.Consent && GameManager.Instance.CurrentState == GameManager.States.Consent)
        {
            GameManager.Instance.OnEvent(GameManager.Events.GoTitle);
        }
    }

    private void ReadShowAds()
    {
		Debug.Log("Reading ShowAds");
        
		// Builds without ads force ShowAds to 0 and ignore the stored value; otherwise it defaults
		// to 1 when no key exists.
		if( !SKUHelper.HasAds())
		{
			_showAds = 0;
			return;
		}
		if (PlayerPrefs.HasKey("ShowAds" + Main.PrefSuffix))
        {
           
			_showAds = PlayerPrefs.GetInt("ShowAds" + Main.PrefSuffix);
        }
        else
        {
            _showAds = 1;
        }
    }


    public void WriteShowAds()
    {
        Debug.Log("writing ShowAds");
		
		        if( !SKUHelper.HasAds())
		{
			return;
		}
        PlayerPrefs.SetInt("ShowAds" + Main.PrefSuffix, _showAds);
        PlayerPrefs.Save();
    }


    public void DisableAds()
    {
        _showAds = 0;
        WriteShowAds();

    }


  
    private void ReadStars()
    {
        readLevelStars();

        // Falls back to a fresh array of LevelCount zeros when the loaded array is empty.
        if (_levelStars.Length == 0 && _levelStars.Length < SettingsManager.Instance.LevelCount)
        {
            _levelStars = new int[SettingsManager.Instance.LevelCount];
            WriteStars();
        }
    }

    /// <summary>
    /// Star values: -1 locked, 0 open with no stars, above 0 stars earned.
    /// </summary>
    private void readLevelStars()
    {

        // With no saved stars, only the first group starts open and the result is saved.
        if (!PlayerPrefs.HasKey(starKey + Main.PrefSuffix))
        {
            _levelStars = new int[SettingsManager.Instance.LevelCount];
            InitStars();

            WriteStars();     
        }
        else
        {
            string tStringValue = PlayerPrefs.GetString(starKey + Main.PrefSuffix);
            char[] delimiter = { 'x' };
            _levelStars = new int[SettingsManager.Instance.LevelCount];
            string[] values = tStringValue.Split(delimiter);
            int len = values.Length;
            for (int i = 0; i < len; i++)
            {
                string val = values[i];
                _levelStars[i] = Convert.ToInt32(val);
            }

            //update to version 3.3
            if (len < _levelStars.Length)
            {
                // Fewer saved values than levels marks old data: a new open first group is
                // inserted and old values shift up by groupSize, e.g. with 18 levels and groupSize
                // 6, levels 0-5 become 0, 6-11 take old 0-5 and 12-17 become -1.
                int[] new_LevelStars = new int[SettingsManager.Instance.LevelCount];
                int grpIdx = groupSize;
                for (int i = 0; i < SettingsManager.Instance.LevelCount; i++)
                {
                    if (i < grpIdx)
                    {
                        new_LevelStars[i] = 0;
                    }
                    else
                    {
                        if (i < SettingsManager.Instance.LevelCount - grpIdx) {
                            new_LevelStars[i] = _levelStars[i - grpIdx];
						}
						else{
								new_LevelStars[i] = -1;
						}
                    }
                }

                _levelStars = new_LevelStars;
                WriteStars();
            }
            else {
                // Data already at full length only needs group totals rebuilt; the migration path
                // gets them through WriteStars.
                UpdateStarsInGroups();
            }

        }
    }

    private void InitStars()
    {
        int len = _levelStars.Length;

        // E.g. with groupSize 6, levels 0-5 get 0 and every later level gets -1.
        for (int i = 0; i < len; i++)
        {
            int newVal = -1;
            if (i < groupSize)
            {
                newVal = 0;
            }
            _levelStars[i] = newVal;
        }

        topOpenGroup = 0;
    }

    public void UpdateStars()
    {
        // Keeps the best result: a lower LevelStatus leaves the stored stars unchanged, but the
        // stars are saved either way.
        if (ScoreManager.Instance.LevelStatus > _levelStars[GameManager.CurrentLevel])
        {
            _levelStars[GameManager.CurrentLevel] = ScoreManager.Instance.LevelStatus;
        }

        WriteStars();
    }
    public void OverrideStars(string t_string)
    {
        // GetStarsString ends with a delimiter and may hold more values than there are levels.
        char[] delimiter = { 'x' };
        // E.g. "2x1x0x" fills levels 0 to 2 with 2, 1 and 0 and leaves later levels untouched.
        string[] values = t_string.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);
        int len = Math.Min(values.Length, _levelStars.Length);
        for (int i = 0; i < len; i++)
        {
            string val = values[i];
            _levelStars[i] = Convert.ToInt32(val);
        }

        WriteStars();
    }

    public void UpdateStarsInGroups()
    {
        //star upadte
        for (int i = 0; i < _groupCount; i++)
        {
            // Group i covers levels i*groupSize up to but not including (i+1)*groupSize; locked -1
            // and open 0 add nothing.
            int startIdx = i * groupSize;
            int endIdx = startIdx + groupSize;
            starsInGroups[i] = 0;
            for (int j = startIdx; j < endIdx; j++)
            {
                if (_levelStars[j] > 0)
                {
                    starsInGroups[i] += _levelStars[j];
                }
            }

            // Reaching groupStarsNeeded in any group but the last opens the next group; e.g. with
            // 10 needed, stars 3,2,2,1,1,1 in levels 0-5 open locked levels 6-11 below freeLevel.
            // Groups are checked in order, so topOpenGroup ends one past the highest qualifying
            // group and keeps its old value if none qualifies.
            if (starsInGroups[i] >= SettingsManager.Instance.groupStarsNeeded && i < _groupCount - 1)
            {
                topOpenGroup = i + 1;

                startIdx = topOpenGroup * groupSize;
                endIdx = startIdx + groupSize;
                for (int j = startIdx; j < endIdx; j++)
                {

                    int val = _levelStars[j];
                    if (j < SettingsManager.Instance.freeLevel && val == -1)
                    {
                        _levelStars[j] = 0;
                    }

                }

            }
        }
    }

    public string GetStarsString()
    {
        string returnString = string.Empty;
        // Leaves out the last BonusCount levels and adds a trailing "0x"; e.g. stars 2,1,-1,0 with
        // BonusCount 1 give "2x1x-1x0x".
        int len = _levelStars.Length - Main.Instance.BonusCount;
        for (int i = 0; i < len; i++)
        {
            returnString += _levelStars[i].ToString();
            returnString += "x";
        }

        returnString += "0" + "x";

        return returnString;


    }

    private void WriteStars()
    {
        // Group totals are recomputed first so any levels they unlock are included in the saved
        // string.
        UpdateStarsInGroups();
        string saveString = string.Empty;
        int len = _levelStars.Length;
        for (int i = 0; i < len; i++)
        {
            saveString += _levelStars[i].ToString();
            if (i < len - 1)
                saveString += "x";
        }

        PlayerPrefs.SetString(starKey + Main.PrefSuffix, saveString);
        PlayerPrefs.Save();
    }
    private void FindHighestOpenLevel()
    {
        // Skipped for unlimited players, leaving _highestOpenLevel as it was; otherwise it takes
        // the last open index, so stars 0,2,-1,0 give 3.
        if (_unlimited == 0)
        {
            int len = SettingsManager.Instance.LevelCount;
            for (int i = 0; i < len; i++)
            {
                if (_levelStars[i] > -1)
                {
                    _highestOpenLevel = i;
                }
            }
            Debug.Log("_highestOpenLevel " + _highestOpenLevel);
        }

        Debug.Log("********************************************* _highestOpenLevel general " + _highestOpenLevel);

    }
    private void ReadRate()
    {
        // A missing key stores the -9 default.
        if (!PlayerPrefs.HasKey("Rate" + Main.PrefSuffix))
        {
            PlayerPrefs.SetInt("Rate" + Main.PrefSuffix, _rate);
        }
        else
        {
            _rate = PlayerPrefs.GetInt("Rate" + Main.PrefSuffix);
        }
    }

    public void WriteRate(int t_val)
    {

        PlayerPrefs.SetInt("Rate" + Main.PrefSuffix, t_val);
        _rate = t_val;

    }

    public void ReadDifficulty()
    {
		Debug.Log("GP ReadDifficulty");
        int t_difficulty;
        // Defaults to 1, and a stored 2 is read as 1.
        if (!PlayerPrefs.HasKey("Difficulty" + Main.PrefSuffix))
        {
            t_difficulty = 1;
            PlayerPrefs.SetInt("Difficulty" + Main.PrefSuffix, t_difficulty);
        }
        else
        {

            t_difficulty = PlayerPrefs.GetInt("Difficulty" + Main.PrefSuffix);

            if (t_difficulty == 2)
            {
                t_difficulty = 1;
            }
        }
        _difficulty = t_difficulty;
        GUIRoot.Instance.SetDifficulty(t_difficulty);
    }

    public void WriteDifficulty()
    {

        // Saves GameManager's difficulty, not the _difficulty field read above.
        PlayerPrefs.SetInt("Difficulty" + Main.PrefSuffix, GameManager.Instance.Difficulty);
    }

    private void ReadScores()
    {
        readLevelScores();



        if (_levelScores.Length == 0 && _levelScores.Length < SettingsManager.Instance.LevelCount)
        {
            _levelScores = new int[SettingsManager.Instance.LevelCount];

            WriteScore();
        }
    }
    private bool readLevelScores()
    {

        if (!PlayerPrefs.HasKey(scoreKey + Main.PrefSuffix))
        {
            _levelScores = new int[SettingsManager.Instance.LevelCount];
            WriteScore();
        }
        else
        {
            string tStringValue = PlayerPrefs.GetString(scoreKey + Main.PrefSuffix);
            char[] delimiter = { 'x' };
            string[] values = tStringValue.Split(delimiter);

            _levelScores = new int[SettingsManager.Instance.LevelCount];

            int len = values.Length;
            for (int i = 0; i < len; i++)
            {
                string val = values[i];
                _levelScores[i] = Convert.ToInt32(val);
            }

            // Older, shorter score lists are padded with 0 and saved back at full length.
            if (values.Length < SettingsManager.Instance.LevelCount)
            {
                for (int i = values.Length; i < SettingsManager.Instance.LevelCount; i++)
                {
                    _levelScores[i] = 0;
                }
                WriteScore();
            }
        }


        // Returns true in every path.
        return true;
    }

    private void WriteScore()
    {
        string saveString = string.Empty;
        int len = _levelScores.Length;
        for (int i = 0; i < len; i++)
        {
            saveString += _levelScores[i].ToString();
            if (i < len - 1)
                saveString += "x";
        }

        PlayerPrefs.SetString(scoreKey + Main.PrefSuffix, saveString);
        PlayerPrefs.Save();
    }

    private void ReadPlayCounter()
    {
        if (!PlayerPrefs.HasKey(_playsKey + Main.PrefSuffix))
        {
            _plays = 1;

        }
        else
        {
            // Each call counts one more play; the first ever gives 1.
            _plays = PlayerPrefs.GetInt(_playsKey + Main.PrefSuffix) + 1;
        }

        PlayerPrefs.SetInt(_playsKey + Main.PrefSuffix, _plays);
    }
    public void UpdateScore()
    {
        // 0 means no score recorded; otherwise only a lower TotalScore replaces the stored one,
        // and scores are saved either way.
        if (_levelScores[GameManager.CurrentLevel] == 0 ||
        ScoreManager.Instance.TotalScore < _levelScores[GameManager.CurrentLevel])
        {
            _levelScores[GameManager.CurrentLevel] = ScoreManager.Instance.TotalScore;
        }
        WriteScore();
    }



    public void ClearScores()
    {

        // Init runs again in full after deleting, so level data restarts from defaults and the
        // timed analytics coroutines start again.
        DeleteKeys();
        Init();

    }

    /// <summary>
    /// Consent, Europe, analytics and rate keys are kept.
    /// </summary>
    public void DeleteKeys()
    {
        PlayerPrefs.DeleteKey(scoreKey + Main.PrefSuffix);
        PlayerPrefs.DeleteKey(starKey + Main.PrefSuffix);
        PlayerPrefs.DeleteKey(_playedLevelKey + Main.PrefSuffix);


        PlayerPrefs.DeleteKey("Difficulty" + Main.PrefSuffix);
        PlayerPrefs.DeleteKey(_coinKey + Main.PrefSuffix);


        PlayerPrefs.DeleteKey(_playsKey + Main.PrefSuffix);
        PlayerPrefs.DeleteKey(_unlimitedKey+ Main.PrefSuffix);


        PlayerPrefs.DeleteKey("ShowAds" + Main.PrefSuffix);
  		PlayerPrefs.DeleteKey("ReleaseVersion" + Main.PrefSuffix);
    }


    public void UpdateTo33()
    {

        DeleteDataKeys();

    }

    /// <summary>
    /// Removes scores, stars, played counts and the unlimited flag, keeping coins, difficulty and
    /// ads settings.
    /// </summary>
    public void DeleteDataKeys()
    {
        PlayerPrefs.DeleteKey(scoreKey + Main.PrefSuffix);
        PlayerPrefs.DeleteKey(starKey + Main.PrefSuffix);

        PlayerPrefs.DeleteKey(_playedLevelKey + Main.PrefSuffix);

        PlayerPrefs.DeleteKey(_unlimitedKey + Main.PrefSuffix);

    }
}
