/*
 * Runs the game's top-level state machine as a singleton that survives scene loads. UI, trigger
 * scripts and level code send Events to OnEvent, which moves _currentState through SetState and
 * calls into the GUI, level, score, sound and ad systems. Start-up goes through Init, which picks
 * the consent or title screen from the stored consent. A level is loaded with LoadNewLevel and
 * becomes playable when LevelLoaded arrives. A win puts the manager in WaitToShowResult, and
 * Update counts down to the result screen and the unload of the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public enum States
    {
        Initialising,
        Consent,
        Title,
        LoadingLevelScene,
        LoadingLevelBackground,
        Start,
        ModeSelect,
        LevelSelect,
        Briefing,
        Ingame,
        IngameMenu,
        WaitToShowResult,
        Result,
        Paused,
        Privacy,
        Legal
    }

    public enum Events
    {
        Unlimited,
        ConsentBuy,
        ConsentPersonalized,
        ConsentUnpersonalized,
        GoTitle,
        GoConsent,
        Init,
        LevelLoaded,
        LevelRunFromCheckpoint,
        LevelRunFromCheckpointDirectly,
        LevelRun,
        HoleHit,
        BackgroundLevelLoaded,
        Pause,
        UnPause,
        ResultWin,
        IngameFail,
        IngameWin,
        GoPrivacy,
        GoLegal,
        GoSelect,
        GoModeSelect,
        ReloadLevel,
        UnloadLevel,
        LevelContinue,
        BoltHit
    }

    public enum LevelTestModes
    {
        StartFullGame,
        LevelTestNoGui,
        FullGuiJumpToLevel,
        None
    }

    private States _currentState;

    //store the prepause state
    private States _storedState; 

    public States CurrentState
    {
        get { return _currentState; }
    }

    //the scene in which the environment is
    public static string EnvironmentScene = "LevelEnvironment";

    /// <summary>
    /// -1 until LoadNewLevel sets it; it then indexes the settings' level data and is passed to
    /// GameData and analytics as the level id. Being static, it outlives this object.
    /// </summary>
    private static int _currentLevel = -1;

    public static int CurrentLevel
    {
        get { return _currentLevel; }
        set { _currentLevel = value; }
    }

    private static int _levelPreviewed = -1;

    public static int LevelPreviewed
    {
        get { return _levelPreviewed; }
        set { _levelPreviewed = value; }
    }

    private static string _levelName;

    public static string LevelName
    {
        get { return _levelName; }
        set { _levelName = value; }
    }

    private string myName = "GameManager";

    public LevelMain _levelMain; 

    public static LevelTestModes CurrentLevelTestMode = LevelTestModes.None;

    public string result;

    public bool flashLight = false;
    public bool keys = false;
    public bool bolts = false;
    public bool gems = false;

    public static bool LoadedFromLevel = false;

    /// <summary>
    /// Countdown used only in WaitToShowResult: wait adds up frame time until it reaches waitTime,
    /// which IngameWin sets to 4 s and ShowInterstitial may lower to 2.7 s.
    /// </summary>
    private float waitTime = 0f;
    private float wait = 0f;

    /// <summary>
    /// Level clock: elapsed play time is Time.time minus this start. _gameTimeSpent keeps the
    /// elapsed value captured at the last fail, so a restart can move the start back by it.
    /// </summary>
    private float _gameStartTime = 0.0f;

    public float GameStartTime
    {
        get { return _gameStartTime; }
    }

    private float _gameTimeSpent = 0.0f;

    public float GameTimeSpent
    {
        get { return _gameTimeSpent; }
    }

    private static GameManager _instance;

    public int _difficulty = 0;
    public int Difficulty
    {
        
        get { return _difficulty; }
        // While a level is loaded, a new difficulty is pushed to it at once; with no level the
        // value is only stored.
        set
        {
            _difficulty = value;

            if (_levelMain != null)
            {
                _levelMain.UpdateDifficulty();
            }      
        }
    }

    //Properties
    public static GameManager Instance
    {
        // Lazily finds the scene's GameManager on first use; if none exists this returns null and
        // searches again on the next call.
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GameManager)) as GameManager;
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unlimited (value 1) or an already given answer of no, personalized or unpersonalized goes
    /// straight to the title, starting ads only when not unlimited. Unknown or buyFull shows the
    /// consent screen again, so a player who chose to buy is asked again on the next start.
    /// </summary>
    public void Init()
    {
        Debug.Log(myName + " Init");
        OnEvent(Events.Init);
        bool unlimited = GameData.Instance.Unlimited == 1;

        if (unlimited || GameData.Instance.PlayerConsent == GameData.Consent.no || GameData.Instance.PlayerConsent == GameData.Consent.personalized || GameData.Instance.PlayerConsent == GameData.Consent.unpersonalized)
        {
            if (!unlimited)
            {
                Advertisements.Instance.Initialize();
            }

            OnEvent(Events.GoTitle);
        }
        else if(GameData.Instance.PlayerConsent == GameData.Consent.unknown || GameData.Instance.PlayerConsent == GameData.Consent.buyFull)
        {
            OnEvent(Events.GoConsent);
        }
    }

    void Awake()
    {
        Debug.Log(myName + " Awake");
        // Keeps this manager and its state alive across the scene loads it requests.
        DontDestroyOnLoad(this);
    }

    void Update()
    {
        // Counts the delay between the win and the result screen; with waitTime 4 and frames of
        // 0.02 s the threshold is reached after 200 frames.
        if (_currentState == States.WaitToShowResult)
        {
            wait += Time.deltaTime;

            if (wait >= waitTime)
            {
                // Set directly so later frames no longer match this branch; ShowResult then sets
                // the same state again.
                _currentState = States.Result;
                GUIRoot.Instance.ShowCoins(false);
                ScoreManager.Instance.LevelWin();
                ShowResult();
            }
        }
    }

    IEnumerator HideLoader()
    {
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// In the no-GUI test mode the level counts as loaded straight away.
    /// </summary>
    private void LevelCheck()
    {
        if (CurrentLevelTestMode == LevelTestModes.LevelTestNoGui)
        { 
            OnEvent(Events.LevelLoaded);
        }

        if (CurrentLevelTestMode == LevelTestModes.FullGuiJumpToLevel)
        { 
        }
    }

    /// <summary>
    /// Time stays paused from here until LevelLoaded resumes it. tID must be a valid index into
    /// SettingsManager's LevelData, because the fields below are read from that entry without a
    /// bounds check. Passing the current id loads the same level again.
    /// </summary>
    public void LoadNewLevel(int tID)
    {
        TimeManager.TimePaused(true);
        _levelPreviewed = -1;
        result = string.Empty;

        if (_currentLevel != tID)
        {
            _currentLevel = tID;
        }
        else
        {
            Debug.Log(myName + " trying to load the same Level again. This works");
        }
		
        //Unload previous level
        if (_levelMain != null)
        {
            // The old level is killed before the new scene is asked for; here the reference is
            // only dropped, while UnloadLevel also destroys the object.
            _levelMain.Kill();
            _levelMain = null;
        }

        _levelName = SettingsManager.Instance.LevelData[_currentLevel].levelName;
        bolts = SettingsManager.Instance.LevelData[_currentLevel].bolts;
        flashLight = SettingsManager.Instance.LevelData[_currentLevel].flashLight;
        keys = SettingsManager.Instance.LevelData[_currentLevel].keys;
        gems = SettingsManager.Instance.LevelData[_currentLevel].gems;
		
        SetState(States.LoadingLevelScene);

        SceneManager.Instance.LoadNewLevel(_levelName);
    }

    private void UnloadLevel()
    {
        if (_levelMain != null)
        {
            _levelMain.Kill();
            Destroy(_levelMain.gameObject);
            _levelMain = null;
        }
    }

    private void ReloadLevel()
    {
        LoadNewLevel(_currentLevel);
    }

    private void OpenNextLevel()
    {
        GameData.Instance.OpenNextLevel(_currentLevel);
    }

    /// <summary>
    /// Takes the level already present in the scene and resets the score before the background load
    /// is requested.
    /// </summary>
    public void LoadLevelBackground()
    {
        _levelMain = FindObjectOfType(typeof(LevelMain)) as LevelMain; 
        ScoreManager.Instance.Reset();
        SceneManager.Instance.LoadLevelBackGround();
    }

    /// <summary>
    /// Reached from Update when the post-win countdown ends; the level is unloaded while the result
    /// GUI shows.
    /// </summary>
    private void ShowResult()
    {
        SetState(States.Result);
        GUIRoot.Instance.TriggerEvent("Level_Win");
        OnEvent(Events.UnloadLevel);
    }

    IEnumerator KillLevel()
    {
        yield return new WaitForSeconds(0.7f);

        if (_levelMain != null)
        {
            _levelMain.Kill();
            Destroy(_levelMain.gameObject);
            _levelMain = null;
        }
    }

    IEnumerator CameraWait()
    {
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Several cases call OnEvent again to chain into another case: consent choices end in GoTitle
    /// and GoSelect ends in UnloadLevel. Events with no case here, such as HoleHit, ResultWin and
    /// BackgroundLevelLoaded, do nothing.
    /// </summary>
    public void OnEvent(Events e)
    {
        switch (e)
        {
            case Events.Init:
                SetState(States.Initialising);
                break;

            case Events.Unlimited:
                // Honoured only on the consent screen; in any other state the event is ignored.
                if (_currentState == States.Consent)
                {
                    GameData.Instance.SetConsent(GameData.Consent.no);
                    OnEvent(GameManager.Events.GoTitle);
                }
                break;

            case Events.GoTitle:
                SetState(States.Title);
                GUIRoot.Instance.SetGUIState("Title");
                break;

            case Events.GoConsent:
                SetState(States.Consent);
                GUIRoot.Instance.TriggerEvent("consent");
                break;

            case Events.ConsentBuy:
                // The purchase call is skipped while the GUI is locked, but buyFull is recorded
                // either way and the state stays Consent.
                if (!GUIRoot.Instance.Locked)
                {
                    GameBillingManager.purchase("coins_unlimited");
                }

                GameData.Instance.SetConsent(GameData.Consent.buyFull);
                break;

            case Events.ConsentPersonalized:
                // Ads are initialised only when the stored consent actually changes; repeating the
                // same choice just returns to the title.
                if (GameData.Instance.PlayerConsent != GameData.Consent.personalized)
                {
                    GameData.Instance.SetConsent(GameData.Consent.personalized);
                    Advertisements.Instance.Initialize();
                }

                OnEvent(Events.GoTitle);
                break;

            case Events.ConsentUnpersonalized:
                if (GameData.Instance.PlayerConsent != GameData.Consent.unpersonalized)
                {
                    GameData.Instance.SetConsent(GameData.Consent.unpersonalized);
                    Advertisements.Instance.Initialize();
                }

                OnEvent(Events.GoTitle);
                break;

            case Events.LevelLoaded:
                // Expects a LevelMain in the loaded scene; it is initialised before time is
                // unpaused.
                _levelMain = FindObjectOfType(typeof(LevelMain)) as LevelMain;
                ScoreManager.Instance.Reset();
                _levelMain.LevelInit();
                TimeManager.TimePaused(false);
                SetState(States.Ingame);
                GUIRoot.Instance.TriggerEvent("ingame");
                break;

            case Events.Pause:
                // A second Pause while already Paused stores Paused itself, which is the case the
                // UnPause branch handles.
                _storedState = _currentState;
                SetState(States.Paused);

                TimeManager.TimePaused(true);
                break;

            case Events.UnPause:
                // Back to the stored state: Paused (the store closed over the pause screen) keeps
                // the time paused, and the pause screen, reached only from the game, then returns
                // to Ingame.
                _currentState = _storedState;
                _storedState = States.Ingame;
                TimeManager.TimePaused(_currentState == States.Paused);
                break;

            case Events.ReloadLevel:
                ReloadLevel();
                break;

            case Events.GoSelect:
                GUIRoot.Instance.TriggerEvent("goSelect");
                SetState(States.LevelSelect);
                OnEvent(Events.UnloadLevel);
                break;

            case Events.GoPrivacy:
                GUIRoot.Instance.TriggerEvent("goPrivacy");
                SetState(States.Privacy);
                break;

            case Events.GoLegal:
                GUIRoot.Instance.TriggerEvent("goLegal");
                SetState(States.Legal);
                break;

            case Events.GoModeSelect:
                GUIRoot.Instance.TriggerEvent("goModeSelect");
                SetState(States.ModeSelect);
                break;

            case Events.UnloadLevel:
                UnloadLevel();
                SoundManager.Instance.Reset();
                SoundManager.Instance.ClearPaused();
                break;

            case Events.LevelRun:
                Debug.Log("LevelRun");
                // A fresh run: the clock starts now and any earlier time spent is dropped.
                _gameStartTime = Time.time;
                _gameTimeSpent = 0;
                LevelMain.Instance.LevelRun(false);
                SetState(States.Ingame);
                GUIRoot.Instance.TriggerEvent("Level_Run");
                break;
                // Resumes the clock from the fail: with 12 s spent and Time.time at 100, the start
                // becomes 88, so Time.time minus start carries on from 12.
                case Events.LevelRunFromCheckpoint:
                    // Outside unlimited mode a checkpoint restart costs one coin, which is saved
                    // at once; the count is lowered here without a check.
                    if (GameData.Instance.Unlimited == 0)
                    {
                        ScoreManager.Instance.Coins--;
                        GameData.Instance.WriteCoins();
                        GUIRoot.Instance.AnimateCoin();
                    }

                //simple reset of timer
                _gameStartTime = Time.time -_gameTimeSpent;
                LevelMain.Instance.LevelRun(true);
                SetState(States.Ingame);
                GUIRoot.Instance.TriggerEvent("Level_Run");
                break;

      		// Same clock resume and level run as above, without the coin charge.
      		case Events.LevelRunFromCheckpointDirectly:
                //simple reset of timer
                _gameStartTime = Time.time -_gameTimeSpent;
                LevelMain.Instance.LevelRun(true);
                SetState(States.Ingame);
                GUIRoot.Instance.TriggerEvent("Level_Run");
                break;

            // Unpauses time and returns to Ingame without restarting the level or touching the
            // clock.
            case Events.LevelContinue:
                SetState(States.Ingame);
                TimeManager.TimePaused(false);
                GUIRoot.Instance.TriggerEvent("Level_Run");
                break;

            case Events.IngameFail:
                // Ignored once a win is pending, so a fail reported during the result countdown
                // cannot override it. Otherwise the play time so far is stored for a checkpoint
                // restart to resume from.
                if (_currentState != States.WaitToShowResult)
                {
                    _gameTimeSpent = Time.time - _gameStartTime;
                    LevelMain.Instance.Fail();
                    GUIRoot.Instance.TriggerEvent("ingameFail");
                }
                break;

            case Events.BoltHit:
                break;

            case Events.IngameWin:
                // Guarded the same way, so a second win report during the countdown does not
                // restart it.
                if (_currentState != States.WaitToShowResult)
                {
                    result = "win";

                    GUIRoot.Instance.DisableIngameGUI();

                    if(SKUHelper.HasAds())
                    {
                        StartCoroutine(ShowInterstitial());
                    }
                        
                    Analytics.Instance.OnCoinsUsed(_currentLevel.ToString(), ScoreManager.Instance.CoinsUsed);

                    LevelMain.Instance.Win();
                    SoundManager.Instance.EventCall("winResult");

                    SetState(States.WaitToShowResult);
                    waitTime = 4f;
                    wait = 0;
                }
                break;
            }
    }

    //Mechanics

    public void boltHit(Vector3 pos, Collider collider)
    {
        LevelMain.Instance.BoltHit(pos, collider);
    }

    //Mechanics

    public void HoleHit(Collider collider)
    {
        LevelMain.Instance.DeactivateGround(collider);
    }

    public void FellDownHit(Collider collider)
    {
        LevelMain.Instance.FellDown(collider);
    }

    public void WinHoleHit(Collider collider, Transform root)
    {
        LevelMain.Instance.WinHoleHit(collider, root);
    }

    public void WinTargetHit(Collider collider)
    {
        // Without the win condition the hit only plays a sound; the ball is disabled in both
        // cases.
        if (LevelMain.Instance.WinCondition())
        {
            OnEvent(Events.IngameWin);
        }
        else
        {
            SoundManager.Instance.EventCall("winTarget");
        }

        LevelMain.Instance.DisableBall(collider);
    }

    /// <summary>
    /// Moves the start so elapsed time continues from _gameTimeSpent, using the same formula as the
    /// checkpoint restarts.
    /// </summary>
    public void DelayStartTime()
    {
       _gameStartTime = Time.time -_gameTimeSpent;
    }

    /// <summary>
    /// If the GUI agrees to show an interstitial, this waits 2.5 s and then lowers the result
    /// countdown to 2.7 s. wait is about 2.5 s by then, so the result follows roughly 0.2 s later
    /// instead of at 4 s.
    /// </summary>
    IEnumerator ShowInterstitial()
    {
        if (GUIRoot.Instance.CheckShowInterStitial())
        {
            yield return new WaitForSeconds(2.5f);
            waitTime = 2.7f;
            GUIRoot.Instance.ShowInterstitial(GUIRoot.Instance.state);   
        }
    }

    /// <summary>
    /// Only the states listed below are stored. Any other state (Privacy, Legal, ModeSelect and the
    /// rest) leaves _currentState unchanged, so GoPrivacy, GoLegal and GoModeSelect change only the
    /// GUI.
    /// </summary>
    private void SetState(States s)
    {
        switch (s)
        {
            case States.Initialising:
                _currentState = s;
                break;

            case States.Consent:
                _currentState = s;
                break;

            case States.Paused:
                _currentState = s;
                break;

            case States.Ingame:
                _currentState = s;
                break;

            case States.LoadingLevelScene:
                _currentState = s;
                break;

            case States.LoadingLevelBackground:
                _currentState = s;
                break;

            case States.WaitToShowResult:
                _currentState = s;
                break;

            case States.LevelSelect:
                _currentState = s;
                break;

            case States.Result:
                _currentState = s;
                break;

            case States.Title:
                _currentState = s;
                break;
        }
    }
}
