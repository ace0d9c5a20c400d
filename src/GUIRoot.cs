/*
 * A single persistent MonoBehaviour drives the NGUI menu layer and its links to the game, score,
 * save data and ad services. Init looks up each named panel once into the guiStates dictionary.
 * SetGUIState then switches screens by name: it hides everything through ResetGuiState, turns on
 * the requested panel's children under per-button rules, records the previous and current state,
 * and broadcasts UpdateGUI. TriggerEvent turns button event strings into state changes or game
 * actions, and Update polls the back key, ad readiness, pause input, the level clock and the
 * delayed level load that NewLevel schedules. Rewarded-video results use rewardedTarget to choose
 * what to grant and which overlay to close, so Init must run before any state change.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIRoot : MonoBehaviour

{
    /// <summary>
    /// Tweens that are reset and played forward each time the Title, Level_Win (ads builds only)
    /// and Level_Preview states open.
    /// </summary>
    public TweenPosition cta_title;
    public TweenPosition cta_levelwin;
    public TweenPosition cta_levelpreview;
    /// <summary>
    /// Set at the end of the first Init, so later Init calls skip every lookup and only reapply the
    /// background scale.
    /// </summary>
    public bool initialised = false;

    private static GUIRoot _instance;
    /// <summary>
    /// Cleared at the end of every Update. A true value therefore suppresses only the Level_Run
    /// pause check of the next Update that runs after it was set.
    /// </summary>
    private bool _nguiPressed = false;
    public bool NGUIPressed
    {
        get
        {
            return _nguiPressed;
        }
        set
        {
            _nguiPressed = value;
        }
    }

    private string myName = "GUIRoot";

    public Transform _levelBackgroundTransform;
    private Vector3 _bgscale = new Vector3(1f, 1f, 1f);


    //DifficultyButton
    public UIToggle[] _difficulty;

    //analytics button
    public UIToggle _analytics;


    private UILabel _ingameTime;
    private UILabel _targetsToWin;
    private UILabel _levelNum;
    /// <summary>
    /// Number of FixedUpdate steps the level-number label stays up after Level_Run opens on a
    /// freshly loaded level. The working counter below uses -1 to mean idle.
    /// </summary>
    private int _levelNumCntDwnStart = 90;
    private int _levelNumCntDwn = -1;
    /// <summary>
    /// Number of FixedUpdate steps the Interstitial screen waits before sending GoTitle by itself.
    /// The working counter is -1 when idle, and ResetGuiState sets it back to -1, so leaving the
    /// Interstitial screen cancels it.
    /// </summary>
    private int _timerForTitleStart = 40;
    private int _timerForTitle = -1;
    private UILabel _coins;
    /// <summary>
    /// The last mm:ss string written. Update rewrites the label and the score only when the
    /// formatted time changes, which is at most once per second.
    /// </summary>
    private string storedTime;

    public GameObject info;
    /// <summary>
    /// The current GUI state name. It is written only at the end of SetGUIState, so each case still
    /// sees the old value while its code runs.
    /// </summary>
    private string _state;
    /// <summary>
    /// The state before the current one. DoCloseStore and DoClosePreview return to it.
    /// </summary>
    private string _lastState = string.Empty;
    private string _lastAdState = string.Empty;

    /// <summary>
    /// Panels keyed by name. Init fills the values with GameObject.Find results, which are null for
    /// objects it could not find. ResetGuiState and the Init positioning loop test each value, but
    /// the individual SetGUIState cases index the dictionary directly.
    /// </summary>
    private Dictionary<string, GameObject> guiStates;


    /// <summary>
    /// Pages of level buttons. Only the page at _currentBtnGroup is meant to be visible, and both
    /// Level_Select and GroupChange deactivate all the others.
    /// </summary>
    public GameObject[] levelBtnGroups;
    private int _currentBtnGroup = 0;

    /// <summary>
    /// The Txt_Stars_Needed label, cached while Level_Select or GroupChange walks the Level_Select
    /// panel and then written with the stars-to-unlock text.
    /// </summary>
    private UILabel starsLabel;

    private bool oncePlayed = false;

    private bool _cbInterstitialCached = false;

    private bool _waitingForVideo = false;

    /// <summary>
    /// Count of rewarded videos watched to completion, reported to Analytics.OnQuit when the back
    /// key quits from Title.
    /// </summary>
    private int rewardFinished = 0;
    /// <summary>
    /// Expected to be "coins", "level" or "continue" when a rewarded video finishes. It decides
    /// what is granted and which overlay closes, and is emptied after every result.
    /// </summary>
    public string rewardedTarget;
    /// <summary>
    /// These three buttons are looked up only when SKUHelper.HasAds() is true. Update enables them
    /// while a rewarded video is available and disables them otherwise.
    /// </summary>
    private UIButton _btn_Rewarded_Video;
    private UIButton _watchMovie;
    private UIButton _btn_Rewarded_VideoPreview;

    /// <summary>
    /// A realtimeSinceStartup deadline for the pending level load, or -1 when none is pending.
    /// nextLevel holds the level index that Update passes to openLevel when the deadline passes.
    /// </summary>
    private float loadLevelTime = -1f;
    public int nextLevel = -1;


    public string state
    {
        get
        {
            return _state;
        }
    }

    private GameObject _newGameButton;
    /// <summary>
    /// Flipped each time ingameFail opens with ads on, and in ingamepause when a button is
    /// registered, so the registered new-game button alternates between shown and hidden.
    /// </summary>
    private bool _showNewGameButton;
    /// <summary>
    /// When true, the next Level_Select fades in GetFull_Panel and locks the back key. Opening
    /// Title clears it.
    /// </summary>
    private bool _showGetFull = false;

    /// <summary>
    /// While true, Update ignores the Android back key. Level_Select sets it when it shows the
    /// get-full panel, and EndShowGetFull clears it.
    /// </summary>
    private bool _locked;
    public bool Locked
    {
        get
        {
            return _locked;
        }
        set
        {
            _locked = value;
        }
    }

    public EasyJoystick _joy1;
    /// <summary>
    /// Read when Level_Run opens to show or hide the joystick, and in Update so that a left click
    /// does not pause while the joystick is in use.
    /// </summary>
    public bool joyEnabled = false;
    public bool joyLeft = false;
    public UIToggle joyState;
    /// <summary>
    /// Local y of the joystick toggle, recorded once in Init.
    /// </summary>
    private float _joyToggleY;

    public UIToggle joyLeftState;

    public UIToggle audioState;
    /// <summary>
    /// Mirrors audioState and is pushed to SoundManager.Mute by AudioMute.
    /// </summary>
    public bool audioMute = false;

    private BallMagazin _ballMagazin;
    public BallMagazin BallMagazin
    {
        get { return _ballMagazin; }
    }

    /// <summary>
    /// Lazily finds the first GUIRoot in the loaded scenes and caches it. It stays null if none
    /// exists.
    /// </summary>
    public static GUIRoot Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(GUIRoot)) as GUIRoot;
            }

            return _instance;
        }
    }

    public void Awake()
    {
        // Keeps this GUI object, and all the state held in its fields, alive across scene loads.
        DontDestroyOnLoad(this);

        Debug.Log(myName + " Awake");

    }

    public void Init()
    {
        // The lookups below run only once. Every call still reaches ChangeBackGroundScale at the
        // end.
        if (!initialised)
        {
            Debug.Log(myName + " Init");

            guiStates = new Dictionary<string, GameObject>();

            // NGUI Panels
            guiStates["Checkboxes"] = GameObject.Find("Checkboxes");
            // Each key matches the object name, except Privacy, Legal and Consent, which map to
            // their *_Window objects.
            guiStates["Level_Select"] = GameObject.Find("Level_Select");
            guiStates["Level_Start"] = GameObject.Find("Level_Start");
            guiStates["Level_ModeSelect"] = GameObject.Find("Level_ModeSelect");
            guiStates["Level_Restart"] = GameObject.Find("Level_Restart");
            guiStates["Level_Run"] = GameObject.Find("Level_Run");
            guiStates["Level_Win"] = GameObject.Find("Level_Win");
            guiStates["PopUp"] = GameObject.Find("PopUp");
            guiStates["RestartMethod"] = GameObject.Find("RestartMethod");
            guiStates["Title"] = GameObject.Find("Title");
            guiStates["Interstitial"] = GameObject.Find("Interstitial");
            guiStates["Store"] = GameObject.Find("Store");
            guiStates["Level_Preview"] = GameObject.Find("Level_Preview");

            guiStates["Privacy"] = GameObject.Find("Privacy_Window");
            guiStates["Legal"] = GameObject.Find("Legal_Window");
            guiStates["Consent"] = GameObject.Find("Consent_Window");

            guiStates["BG_Stripes"] = GameObject.Find("BG_Stripes");

            // Find labels for ingame texts
            _ingameTime = GameObject.Find("LevelTime").GetComponent<UILabel>();
            _targetsToWin = GameObject.Find("TargetsToWin").GetComponent<UILabel>();
            _levelNum = GameObject.Find("LevelNum").GetComponent<UILabel>();
            // The joystick stays hidden until Level_Run turns it on when joyEnabled is set.
            _joy1.visible = false;

            //for animation only
            _joyToggleY = joyState.transform.localPosition.y;

            // Set all panels to x=0 (to allow floating in from side)
            foreach (KeyValuePair<string, GameObject> pair in guiStates)
            {
                if (pair.Value)
                    pair.Value.transform.localPosition = new Vector3(0f, pair.Value.transform.localPosition.y, pair.Value.transform.localPosition.z);
            }


            // Move nGUI panels to the right side
            guiStates["Coins"] = GameObject.Find("Coins");
            _coins = GameObject.Find("Coins").GetComponent<UILabel>();

            //Move nGUI-Sprites.. 
            guiStates["Coins"].transform.MoveLocalx(-150);
            guiStates["Level_Run"].transform.MoveLocalx(110);


            

            // Load the saved player settings, and set the GameManager accordingly
            GameData.Instance.ReadDifficulty();
            GameManager.Instance.Difficulty = GameData.Instance.Difficulty;
            


            if (SKUHelper.HasAds())
            {
                _btn_Rewarded_Video = GameObject.Find("Btn_Rewarded_Video").GetComponent<UIButton>();
                _watchMovie = GameObject.Find("WatchMovie").GetComponent<UIButton>();
                _btn_Rewarded_VideoPreview = GameObject.Find("Btn_Rewarded_VideoPreview").GetComponent<UIButton>();
            }

            initialised = true;

        }


        // Runs on every Init call, including repeat calls after the first.
        ChangeBackGroundScale(0.7f);

    }

    /// <summary>
    /// Stretches x by 1.6 relative to y and z. For example, 0.7 gives the scale (1.12, 0.7, 0.7).
    /// </summary>
    public void ChangeBackGroundScale(float scale)
    {
        _levelBackgroundTransform.SetLocalScale(new Vector3(scale*1.6f, scale, scale));
    }

    public void SetNewGameButton(GameObject go)
    {
        // The registered button is shown on the ingameFail and ingamepause screens and alternates
        // between shown and hidden there.
        _newGameButton = go;
        _showNewGameButton = true;
    }
    // Update is called once per frame
    void Update()
    {
        if (Application.platform == RuntimePlatform.Android && !_locked)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {

                // Back-key map: Title reports the reward count and quits, Level_Select goes to the
                // title, and the in-game states and Level_Win go to level select. Any other state
                // ignores the key.
                switch (_state)
                {
                    case "Title":
                        Analytics.Instance.OnQuit(rewardFinished);

                        Application.Quit();
                        break;
                    case "Level_Select":
                        TriggerEvent("goTitle");
                        break;
                    case "ingame":
                    case "ingamepause":
                    case "ingameFail":
                    case "Level_Win":
                        TriggerEvent("goSelect");
                        break;
                }

            }
        }
        // These buttons are found only when SKUHelper.HasAds() is true, so only then are they set,
        // every frame.
        if (SKUHelper.HasAds() && IsRewardedVideoReady())
        {
            _btn_Rewarded_Video.isEnabled = true;
            _watchMovie.isEnabled = true;
            _btn_Rewarded_VideoPreview.isEnabled = true;
        }
        else if (SKUHelper.HasAds())
        {
            _btn_Rewarded_Video.isEnabled = false;
            _watchMovie.isEnabled = false;
            _btn_Rewarded_VideoPreview.isEnabled = false;
        }


        // Pause is allowed only while the run screen is up and the game is not waiting to show its
        // result. Because && binds tighter than ||, the test reads: escape, or (left click and no
        // joystick), or right click.
        if (!_nguiPressed && _state == "Level_Run" && GameManager.Instance.CurrentState != GameManager.States.WaitToShowResult)
        {
            if (Input.GetKeyDown("escape") || Input.GetMouseButtonDown(0)&&!joyEnabled || Input.GetMouseButtonDown(1))
            {
                GameManager.Instance.OnEvent(GameManager.Events.Pause);
                TriggerEvent("ingamepause");
            }
        }

        if (_state == "Level_Run" && GameManager.Instance.CurrentState == GameManager.States.Ingame)
        {
            // Elapsed seconds are rounded up. For example, 125.3 s becomes 126, which gives mins 2
            // and sec 6 and is shown as "02:06". The same whole-second count becomes the current
            // score.
            int cnt = Mathf.CeilToInt(Time.time - GameManager.Instance.GameStartTime);

            int sec = cnt % 60;
            int mins = cnt / 60;

            string niceText = string.Format("{0:00}:{1:00}", mins, sec);
            if (niceText != this.storedTime)
            {
                _ingameTime.text = niceText;
                this.storedTime = niceText;
                ScoreManager.Instance.CurrentScore=cnt;
            }
        }


        // NewLevel arms this deadline 0.5 s ahead in real time, so a paused timeScale does not
        // delay it. The load fires once and both fields go back to idle.
        if (loadLevelTime>-1f&&Time.realtimeSinceStartup>loadLevelTime)
        {
            TriggerEvent("openLevel",nextLevel);
            nextLevel = -1;
            loadLevelTime = -1f;
        }


        // Reset last, so a press flagged before this Update suppresses the pause check only for
        // this Update.
        _nguiPressed = false;

    }
    /// <summary>
    /// Both counters tick once per FixedUpdate step, so their length in seconds depends on the
    /// fixed timestep; 90 steps last 1.8 s at Unity's default of 0.02 s.
    /// </summary>
    void FixedUpdate()
    {
        // Starting from 90, the counter reaches -1 after 91 steps and hides the level-number label
        // exactly once.
        if(_levelNumCntDwn > -1)
        {
            _levelNumCntDwn--;
            if(_levelNumCntDwn == -1)
            {
                _levelNum.transform.gameObject.SetActive(false);
            }
        }

        // Starting from 40, the counter reaches 0 after 40 steps. It sends GoTitle once and then
        // goes back to idle at -1.
        if(_timerForTitle>0)
        {
            _timerForTitle--;
            if(_timerForTitle==0)
            {
                GameManager.Instance.OnEvent(GameManager.Events.GoTitle);
                _timerForTitle = -1;
            }
        }

    }

    /// <summary>
    /// Adds the index of every checked toggle. With one toggle checked the result is its index, and
    /// with none checked, or only index 0, it is 0. For example, with three toggles and index 2
    /// checked, difficulty 2 is set and saved; with indices 1 and 2 both checked the sum is 3,
    /// which equals the length, so nothing is written.
    /// </summary>
    public void Difficulty()
    {
        int levelSelected = 0;
        int maxLevelNumber = _difficulty.Length;
        for (int i = 0; i < maxLevelNumber; i++)
        {
            levelSelected += (_difficulty[i].value) ? i : 0;

        }
        if (levelSelected != maxLevelNumber)
        {
            GameManager.Instance.Difficulty = levelSelected;
            GameData.Instance.WriteDifficulty();
        }
    }

    /// <summary>
    /// t_val must be a valid toggle index. The toggle is set first so that Difficulty() reads the
    /// new value.
    /// </summary>
    public void SetDifficulty(int t_val)
    {
        _difficulty[t_val].value = true;
        Difficulty();
    }

    public void JoyEnabled()
    {
        // Only stores the flag. Joystick visibility changes the next time Level_Run opens or the
        // GUI is reset.
        joyEnabled = joyState.value;
    }

    /// <summary>
    /// Anchors the joystick to the lower left when the toggle is on, and to the lower right when it
    /// is off.
    /// </summary>
    public void JoyLeft()
    {
        joyLeft = joyLeftState.value;
        if (joyLeft)
        {
            _joy1.JoyAnchor = EasyJoystick.JoystickAnchor.LowerLeft;
        }
        else
        {
            _joy1.JoyAnchor = EasyJoystick.JoystickAnchor.LowerRight;
        }
    }

    public void AudioMute()
    {
        audioMute = audioState.value;
        SoundManager.Instance.Mute = audioMute;
    }

    /// <summary>
    /// Maps button event names to actions, and ignores unknown names. tLevel is used only by
    /// openLevel. goTitle and goTitleDirect do the same thing.
    /// </summary>
    public void TriggerEvent(string evt, int tLevel = -1)
    {

        switch (evt)
        {
            case "goTitle":
                GameManager.Instance.OnEvent(GameManager.Events.GoTitle);
                break;
            case "consent":
                SetGUIState("Consent");
                break;
            case "goTitleDirect":
                GameManager.Instance.OnEvent(GameManager.Events.GoTitle);
                break;
            case "goSelect":
                SetGUIState("Level_Select");
                break;
            case "goModeSelect":
                SetGUIState("Level_ModeSelect");
                break;

            case "openLevel":
                Debug.Log(myName+" openLevel "+tLevel);

                // "none" marks a fresh load. When Level_Run next opens it sees this marker, shows
                // the level-number countdown, and then clears the text.
                _ingameTime.text = "none";
                GameManager.Instance.LoadNewLevel(tLevel);

                GameData.Instance.CheckPlayedLevel(tLevel);
                break;
            case "ingame":
                SetGUIState("ingame");
                break;

            case "ingameFail":
                SetGUIState("ingameFail");
                break;
            case "ingamepause":
                SetGUIState("ingamepause");
                break;

            case "Level_Win":
                SetGUIState("Level_Win");
                break;
            case "Level_Run":
                SetGUIState("Level_Run");
                break;

            case "OpenRate":
                OpenRate();

                break;
            case "OpenStore":
                SetGUIState("OpenStore");
                break;
            case "CloseStore":
                DoCloseStore();
                break;

            case "ClosePreview":
                DoClosePreview();
                break;


            case "RestartLevel":
                RestartLevel();
                break;

            case "PlayRewardedVideo":

                // Reports the video request to analytics before asking the ad service to play it.
                // CompleteMethod handles the result.
                Analytics.gua.sendEventHit("Reward", "SingleReward", "videoCalled", -1);
                ShowRewardedVideoAd();
                break;
            case "goPrivacy":
                SetGUIState("Privacy");
                break;
            case "goLegal":
                SetGUIState("Legal");
                break;
        }
    }

    /// <summary>
    /// Repeating the current state returns at once, with no rebroadcast. A name with no matching
    /// case still becomes _state once the switch has run.
    /// </summary>
    public void SetGUIState(string state)
    {

        Debug.Log("GUI STATE " + state + " currentstate " + _state);



        // Don't do anything if the GUI state hasn't changed
        if (_state == state)
            return;

        switch (state)
        {

            case "Consent":
                // Every case starts from ResetGuiState, which leaves only BG_Stripes on, hides the
                // banner and cancels the title timer; each case then turns on its own panel.
                ResetGuiState();
                guiStates["Consent"].SetActive(true);

                foreach (Transform child in guiStates["Consent"].transform)
                {
                    child.gameObject.SetActive(true);
                }
                break;

            // Shows just the background stripes while the 0.5 s delay set by NewLevel runs.
            case "loading":
                ResetGuiState();

                break;
            // All children are shown except Btn_Abort. The ad plays only if an interstitial is
            // loaded, but the return-to-title timer is armed either way.
            case "Interstitial":

                ResetGuiState();

                guiStates["Interstitial"].SetActive(true);

                foreach (Transform child in guiStates["Interstitial"].transform)
                {
                    child.gameObject.SetActive(true);

                    if (child.gameObject.name == "Btn_Abort")
                    {
                        child.gameObject.SetActive(false);
                    }
                }
                this.ShowInterstitial(state);

                //This is a timer to go automatically to the Title it someone open an AD and not hitting a button.. 
                _timerForTitle = _timerForTitleStart;

                break;


            // On Title, Btn_Buy_Now is hidden for unlimited players, and Btn_Consent is hidden for
            // unlimited players or when consent is "no". The buy button's Txt_free shows only on
            // builds without ads.
            case "Title":
                ResetGuiState();
                guiStates["Title"].SetActive(true);

                cta_title.enabled = true;
                cta_title.ResetToBeginning();
                cta_title.PlayForward();

                
                _showGetFull = false;

                foreach (Transform child in guiStates["Title"].transform)
                {
                    if(GameData.Instance.Unlimited==1 && child.gameObject.name == "Btn_Buy_Now")
                    {
                        continue;
                    }
                    if (GameData.Instance.Unlimited == 1 || GameData.Instance.PlayerConsent == GameData.Consent.no)
                    {
                        if (child.gameObject.name == "Btn_Consent")
                        {
                            continue;
                        }
                    }
                    child.gameObject.SetActive(true);

                    if(child.gameObject.name == "Btn_Buy_Now")
                    {
                        if (!SKUHelper.HasAds())
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(true);
                        }
                        else
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(false);
                        }
                    }
                }
                break;

            case "Level_Select":


                ResetGuiState();



                // A one-shot: a pending _showGetFull is consumed here, and the back key stays
                // locked until EndShowGetFull.
                bool needGetFull = false; 
                //open Banner when this menu opens
                if(GameData.Instance.ShowAds==1 && Advertisements.Instance.IsBannerAvailable())
                {
                    Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
                }


                if (_showGetFull)
                {
                    _showGetFull = false;
                    _locked = true;
                    needGetFull = true;
                }


                guiStates["Level_Select"].SetActive(true);

                // A running index over every child tagged Select, inside any child whose name
                // contains "Btns", taken in hierarchy order. It indexes LevelStars, so the order
                // of the buttons must match the order of the levels.
                int cnt = -1;
                foreach (Transform child in guiStates["Level_Select"].transform)
                {


                    // Children whose names contain More_Level, and GetFull_Panel when no get-full
                    // is pending, are not activated here.
                    if (child.gameObject.name.IndexOf("More_Level")!=-1)
                    {
                        continue;
                    }
                    
                    if (child.gameObject.name=="GetFull_Panel" && !needGetFull)
                    {
                        continue;
                    }
                    if (child.gameObject.name == "GetFull_Panel" && needGetFull)
                    {
                        TweenAlpha ta = child.GetComponent<TweenAlpha>();
                        if (ta!=null)
                        {
                            ta.enabled = true;
                            ta.ResetToBeginning();
                            ta.PlayForward();
                        }
                    }

                    if(GameData.Instance.Unlimited==1 && child.gameObject.name == "Btn_Shop")
                    {
                        continue;
                    }

                  

                    if (child.gameObject.name == "Btn_Shop")
                    {
                        if (!SKUHelper.HasAds())
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(true);
                        }
                        else
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(false);
                        }
                    }
                    child.gameObject.SetActive(true);
                    // For unlimited players every direct-child button is forced enabled.
                    if (GameData.Instance.Unlimited > 0 && child.gameObject.GetComponent<UIButton>())
                    {
                        child.gameObject.GetComponent<UIButton>().isEnabled = true;
                    }
               

                    if (child.gameObject.name.IndexOf("Btns") != -1)
                    {
                        foreach (Transform child2 in child.transform)
                        {
                            if (child2.gameObject.CompareTag("Select"))
                            {
                                cnt++;

                                int starCount = GameData.Instance.LevelStars[cnt];

                                foreach (Transform grandChild2 in child2)
                                {
                                    UISprite[] children = grandChild2.gameObject.GetComponentsInChildren<UISprite>();

                                    // The first starCount sprites under each entry are enabled and
                                    // the rest are disabled. For example, starCount 2 with three
                                    // sprites gives on, on, off; 0 or -1 turns them all off.
                                    int cnt2 = 1;
                                    foreach (UISprite child3 in children)
                                    {
                                        child3.gameObject.SetActive(true);

                                        if (starCount > 0 && cnt2 <= starCount)
                                        {
                                            child3.gameObject.GetComponent<UISprite>().enabled = true;
                                        }
                                        else
                                        {
                                            child3.gameObject.GetComponent<UISprite>().enabled = false;
                                        }
                                        cnt2++;
                                    }
                                }
                            }
                        }
                    }
                    if (child.gameObject.name == "Txt_Stars_Needed")
                    {
                        starsLabel = child.GetComponent<UILabel>();
                    }
                }
                int group = -1;



                // The page shown is the previewed level's page, or the current level's page when
                // nothing is previewed. With 60 levels and 3 groups, each page holds 20, so level
                // 45 gives 45 / 20 = 2. LevelCount must be at least the number of groups, or the
                // divisor is zero.
                int LevelForSize = (GameManager.LevelPreviewed == -1) ?GameManager.CurrentLevel : GameManager.LevelPreviewed;
                _currentBtnGroup = LevelForSize/ (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);


                foreach (GameObject btns in levelBtnGroups)
                {
                    group++;
                    if (group != _currentBtnGroup)
                    {
                        btns.SetActive(false);
                    }
                    else
                    {
                        // A goal text appears only for a page that is not the last and still needs
                        // stars. For example, 30 needed with 28 earned gives 2, so "#count"
                        // becomes "2" and "#star" takes the plural "stars"; a need of exactly 1
                        // takes "star".
                        int starsNeeded = SettingsManager.Instance.groupStarsNeeded - GameData.Instance.starsInGroups[group];
                        string starsNeededNice = string.Empty;

                        if (starsNeeded > 0 && _currentBtnGroup < levelBtnGroups.Length - 1)
                        {
                            starsNeededNice = Localization.Get("goal");
                            
                            starsNeededNice = starsNeededNice.Replace("#count", starsNeeded.ToString());
                            if (starsNeeded == 1)
                                starsNeededNice = starsNeededNice.Replace("#star",Localization.Get("star"));
                            else
                                starsNeededNice = starsNeededNice.Replace("#star", Localization.Get("stars"));

                        }
                        starsLabel.text = starsNeededNice;

                        // Unlimited players get no goal text at all.
                        if (GameData.Instance.Unlimited == 1)
                        {
                            starsLabel.text = string.Empty;
                        }

                    }
                }

                Screen.showCursor = true;

                break;

            case "Level_ModeSelect":
                ResetGuiState();

                guiStates["Level_ModeSelect"].SetActive(true);

                foreach (Transform child in guiStates["Level_ModeSelect"].transform)
                {
                    child.gameObject.SetActive(true);

                    if (child.gameObject.name == "Checkboxes")
                    {
                        foreach (Transform inChild in child.gameObject.transform)
                        {
                            inChild.gameObject.SetActive(true);
                        }
                    }
                }

                //open Banner when this menu opens
                if (GameData.Instance.ShowAds == 1 && Advertisements.Instance.IsBannerAvailable())
                {
                    Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
                }
                break;

            case "Level_Win":
                ResetGuiState();


                // Called before the panel is shown. It may show the rating popup, and it always
                // advances the rating counter, so every win counts.
                bool showPopUp = CheckOpenPopUp();

                guiStates["Level_Win"].SetActive(true);


                foreach (Transform child in guiStates["Level_Win"].transform)
                {


                    if (child.gameObject.name == "Btn_Continue")
                    {
                        Debug.Log(" Level Win Status length " + GameData.Instance.LevelStars.Length + " curr + 1 " + GameManager.CurrentLevel + 1);

                        // Btn_Continue is skipped on the last level, where LevelStars.Length
                        // equals CurrentLevel + 1; for example, 60 entries with current index 59.
                        if (GameData.Instance.LevelStars.Length == GameManager.CurrentLevel + 1)
                        {

                            Debug.Log("level number overflow");

                            continue;
                        }

                        Debug.Log("#### 4");

                    }

                    if(GameData.Instance.Unlimited == 1 && child.gameObject.name == "Btn_Buy_Now")
                    {
                        continue;
                    }

                    if (child.gameObject.name == "Btn_Buy_Now")
                    {
                        if (!SKUHelper.HasAds())
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(true);
                        }
                        else
                        {
                            child.FindChild("Txt_free").gameObject.SetActive(false);
                            // The level-win call-to-action tween plays only on ads builds.
                            cta_levelwin.enabled = true;
                            cta_levelwin.ResetToBeginning();
                            cta_levelwin.PlayForward();
                        }
                        
                    }

                    child.gameObject.SetActive(true);


                    // Stars use the same first-n-enabled rule as Level_Select. Golds stays visible
                    // only for a three-star result when ShowCoin is set.
                    int starCount = ScoreManager.Instance.LevelStatus;

                    if (child.gameObject.name == "Starholder")
                    {

                        UISprite[] children = child.gameObject.GetComponentsInChildren<UISprite>();

                        int cnt2 = 1;
                        foreach (UISprite child3 in children)
                        {
                            child3.gameObject.SetActive(true);

                            if (starCount > 0 && cnt2 <= starCount)
                            {
                                child3.gameObject.GetComponent<UISprite>().enabled = true;
                            }
                            else
                            {
                                child3.gameObject.GetComponent<UISprite>().enabled = false;
                            }
                            cnt2++;
                        }

                    }

                    if (starCount != 3 || !ScoreManager.Instance.ShowCoin)
                    {
                        if (child.gameObject.name == "Golds")
                        {
                            child.gameObject.SetActive(false);
                        }
                    }
                }
                DisplayRandomPreview();

                // CurrentScore holds the whole seconds written by Update, so 75 gives "01:15",
                // which replaces "#minutes" in the localized win text.
                int timeTaken = Mathf.CeilToInt(ScoreManager.Instance.CurrentScore);
                int sec = timeTaken % 60;
                int mins = timeTaken / 60;
                string niceText = string.Format("{0:00}:{1:00}", mins, sec);
                string winText = Localization.Get("wintext");
                winText = winText.Replace("#minutes", niceText);

                // GetComponentInChildren returns the first UILabel under Level_Win in hierarchy
                // order, so the win-text label must come before any other label.
                guiStates["Level_Win"].transform.gameObject.GetComponentInChildren<UILabel>().text = winText;
                Screen.showCursor = true;

                break;


            case "ingame":
                // The pre-level screen shows the 1-based level number, hides the shop for
                // unlimited players, and hides the shop's Txt_free on ads builds. It places the
                // checkboxes at y = 120, shows the coins and loads the level's preview picture.
                ResetGuiState(true);

                //open Banner when this menu opens
                if (GameData.Instance.ShowAds == 1 && Advertisements.Instance.IsBannerAvailable())
                {
                    Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
                }
                guiStates["Level_Start"].SetAllActive(true);

                UILabel startLevelInfo = guiStates["Level_Start"].transform.Find("LevelInfo").GetComponent<UILabel>();
                startLevelInfo.text = "Level " + (GameManager.CurrentLevel+1).ToString();
                if(GameData.Instance.Unlimited==1)
                {
                    guiStates["Level_Start"].transform.Find("Btn_Shop").gameObject.SetActive(false);
                    
                }
                if (SKUHelper.HasAds())
                {
                    guiStates["Level_Start"].transform.FindChild("Btn_Shop").FindChild("Txt_free").gameObject.SetActive(false);
                }
                Screen.showCursor = true;

                OpenCheckboxes(_checkBoxIngamePos);
                ShowCoins(true);

                DisplayLevelTexture();

                break;

            case "ingameFail":
                // Level sounds are stopped before the fail screen is built.
                LevelMain.Instance.AllSoundSpeedsZero();

                ResetGuiState(true);

                guiStates["Level_Restart"].SetActive(true);
                // Every Level_Restart child except Btn_Pause is shown, and the LevelInfo label
                // gets the 1-based level number.
                foreach (Transform child in guiStates["Level_Restart"].transform)
                {
                    if (child.gameObject.name == "Btn_Pause")
                    {
                        continue;
                    }
                    else
                    {
                        if (child.gameObject.name == "LevelInfo")
                        {
                            UILabel text = child.GetComponent<UILabel>();
                            text.text = "Level " + (GameManager.CurrentLevel + 1).ToString();
                        }
                        child.gameObject.SetActive(true);
                    }
                }

                if (GameData.Instance.Unlimited == 1)
                {
                    guiStates["Level_Restart"].transform.Find("Btn_Shop").gameObject.SetActive(false);

                }

                Screen.showCursor = true;

                OpenCheckboxes(_checkBoxIngamePos);
                ShowCoins(true);

                
                // The registered new-game button alternates. If it starts shown, the first fail
                // shows it with no banner and flips the flag; the next fail hides it and shows a
                // banner if one is available. Here the flag flips even when no button is
                // registered.
                if (GameData.Instance.ShowAds == 1)
                {
                    bool newGameButtonTurnedOn = false;

                    if(_newGameButton)
                    {
                        _newGameButton.SetActive(_showNewGameButton);
                        newGameButtonTurnedOn = _showNewGameButton;
                    }

                    //open Banner when this menu opens
                    if (!newGameButtonTurnedOn && Advertisements.Instance.IsBannerAvailable())
                    {
                        Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
                    }

                    _showNewGameButton = !_showNewGameButton;
                }
                
                break;

            // The pause screen reuses Level_Restart but leaves Btn_Continue and Btn_Restart off.
            case "ingamepause":

                LevelMain.Instance.AllSoundSpeedsZero();

                ResetGuiState(true);

                guiStates["Level_Restart"].SetActive(true);
                foreach (Transform child in guiStates["Level_Restart"].transform)
                {
                    if (child.gameObject.name == "Btn_Continue" || child.gameObject.name == "Btn_Restart")
                        continue;
                    child.gameObject.SetActive(true);
                }
                Screen.showCursor = true;

                if (GameData.Instance.Unlimited == 1)
                {
                    guiStates["Level_Restart"].transform.Find("Btn_Shop").gameObject.SetActive(false);

                }

                Screen.showCursor = true;

                OpenCheckboxes(_checkBoxIngamePos);


                UILabel pauseLevelInfo = guiStates["Level_Restart"].transform.Find("LevelInfo").GetComponent<UILabel>();
                pauseLevelInfo.text = "Level " + (GameManager.CurrentLevel + 1).ToString();

                ShowCoins(true);

                // Same alternation as ingameFail, except that the flag flips only when a button is
                // registered.
                if (GameData.Instance.ShowAds == 1)
                {
                    bool newGameButtonTurnedOn = false;
                    if (_newGameButton)
                    {

                        _newGameButton.SetActive(_showNewGameButton);
                        newGameButtonTurnedOn = _showNewGameButton;
                        _showNewGameButton = !_showNewGameButton;
                    }

                    //open Banner when this menu opens
                    if (!newGameButtonTurnedOn && Advertisements.Instance.IsBannerAvailable())
                    {
                        Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
                    }

                    
                }
                break;

            // The run screen hides the stripes and the cursor and shows the joystick when enabled.
            case "Level_Run":
                ResetGuiState();

                guiStates["Level_Run"].SetAllActive(true);
                guiStates["BG_Stripes"].SetAllActive(false);


                // The level-number countdown starts only right after openLevel set the "none"
                // marker; when the game resumes from pause the label is hidden at once.
                if (_ingameTime.text == "none")
                {
                    _levelNum.text = "Level " + (GameManager.CurrentLevel + 1).ToString();
                    _levelNumCntDwn = _levelNumCntDwnStart;
                }
                else
                {
                    _levelNum.transform.gameObject.SetActive(false);
                }
                _ingameTime.text = string.Empty;

                Screen.showCursor = false;
                _joy1.visible = joyEnabled;



                ShowCoins(true);

                foreach (Transform child in guiStates["Level_Run"].transform)
                {
                    if (child.gameObject.name == "LevelComplete")
                    {
                        child.gameObject.SetActive(false);
                    }
 
                    if (child.gameObject.name == "LevelInfo")
                    {
                        UILabel text = child.GetComponent<UILabel>();
                        text.text = "Level " + (GameManager.CurrentLevel + 1).ToString();
                    }

                   
                }
             
                break;
            // Starts the delayed load of nextLevel. NewLevel switches to "loading" first, so once
            // this call returns _lastState is "loading" and _state is "Continue".
            case "Continue":
                NewLevel(nextLevel);
                break;

            // Opening the store pauses the game and silences level sounds when a LevelMain exists.
            // DoCloseStore later returns to _lastState and unpauses.
            case "OpenStore":
                ResetGuiState();
                ShowCoins(true);
                OpenStore();
                GameManager.Instance.OnEvent(GameManager.Events.Pause);
                if(LevelMain.Instance!=null)
                {
                    LevelMain.Instance.AllSoundSpeedsZero();
                }
                break;

            // Only resets the GUI and plays the tween. OpenPreview activates and fills the panel
            // right after.
            case "Level_Preview":
                ResetGuiState();

                cta_levelpreview.enabled = true;
                
                cta_levelpreview.ResetToBeginning();
                cta_levelpreview.PlayForward();
                break;

            case "Privacy":
                ResetGuiState();

                guiStates["Privacy"].SetActive(true);

                foreach (Transform child in guiStates["Privacy"].transform)
                {
                    child.gameObject.SetActive(true);
                    
                }
                // The toggle is synced from saved data: UseAnalytics 0 turns it off, and any other
                // value turns it on.
                bool isTurnedOn = true;
                if(GameData.Instance.UseAnalytics==0)
                {
                    isTurnedOn = false;
                }
                _analytics.value = isTurnedOn;

                break;
            case "Legal":
                ResetGuiState();

                guiStates["Legal"].SetActive(true);

                foreach (Transform child in guiStates["Legal"].transform)
                {
                    child.gameObject.SetActive(true);

                }
                break;
        }

        _lastState = _state;
        _state = state;


        // Sends UpdateGUI to this object and all of its children; objects without a receiver are
        // ignored.
        gameObject.BroadcastMessage("UpdateGUI", SendMessageOptions.DontRequireReceiver);

    }

    /// <summary>
    /// Switches the run screen to its completed look and hides the joystick without changing
    /// _state.
    /// </summary>
    public void DisableIngameGUI()
    {
        foreach (Transform child in guiStates["Level_Run"].transform)
        {
            if (child.gameObject.name == "Btn_Pause")
            {
                child.gameObject.SetActive(false);
            }
            if (child.gameObject.name == "LevelComplete")
            {
                child.gameObject.SetActive(true);
            }
        }

        if (joyEnabled)
        {
            _joy1.visible = false;
        }
    }

    /// <summary>
    /// Steps the visible page and wraps around at both ends. With 3 groups, 2 + 1 gives 0 and 0 - 1
    /// gives 2. Larger steps jump to an end rather than wrapping modulo: 1 + 5 gives 0.
    /// </summary>
    public void GroupChange(int dir)
    {
        int groupSize = levelBtnGroups.Length;
        int newGroupSelected = _currentBtnGroup + dir;
        _currentBtnGroup = (newGroupSelected >= groupSize) ? 0 : newGroupSelected;
        if (_currentBtnGroup < 0)
            _currentBtnGroup = groupSize - 1;

        int cntGroup = -1;
        foreach (GameObject btns in levelBtnGroups)
        {
            cntGroup++;

            if (cntGroup != _currentBtnGroup)
            {
                btns.SetActive(false);
            }
            else
            {
                btns.SetActive(true);
            }
        }

        //update stars info
        foreach (Transform child in guiStates["Level_Select"].transform)
        {
            if (child.gameObject.name == "Txt_Stars_Needed")
            {
                starsLabel = child.GetComponent<UILabel>();
            }

        }
        // Builds the same goal text as Level_Select, this time for the page just selected.
        int starsNeeded = SettingsManager.Instance.groupStarsNeeded - GameData.Instance.starsInGroups[_currentBtnGroup];
        string starsNeededNice = string.Empty;
        if (starsNeeded > 0 && _currentBtnGroup < levelBtnGroups.Length - 1)
        {
            starsNeededNice = Localization.Get("goal");
            starsNeededNice = starsNeededNice.Replace("#count",starsNeeded.ToString());
            if (starsNeeded == 1)
                starsNeededNice = starsNeededNice.Replace("#star", Localization.Get("star"));
            else
                starsNeededNice = starsNeededNice.Replace("#star", Localization.Get("stars"));

        }
        starsLabel.text = starsNeededNice;
        if (GameData.Instance.Unlimited == 1)
        {
            starsLabel.text = string.Empty;
        }
        //end update stars

        // tell gameObject of UpdateGUI - to update nextGroup arrow
        gameObject.BroadcastMessage("UpdateGUI", SendMessageOptions.DontRequireReceiver);


    }

	public bool IsInterstitialLoaded()
	{
		return Advertisements.Instance.IsInterstitialAvailable();
    }

    public void ShowInterstitial(string state)
    {
        // Shows nothing when no interstitial is loaded, in which case the Interstitial screen
        // stays up until its title timer fires.
        if (IsInterstitialLoaded())
        {
            ShowBG();

            StartCoroutine(ShowInterstitialYield());
        }
    }

    IEnumerator ShowInterstitialYield()
    {
        // Defers the ad call until the end of the current frame, after the frame with the stripes
        // has been rendered.
        yield return new WaitForEndOfFrame();
        Advertisements.Instance.ShowInterstitial(InterstitialClosed);
    }

	void ShowBG()
	{
        // Turns the background stripes on and keeps the LevelComplete banner of the run screen off
        // underneath the ad.
        guiStates["BG_Stripes"].SetAllActive(true);

         foreach (Transform child in guiStates["Level_Run"].transform)
        {
            if (child.gameObject.name == "LevelComplete")
            {
                child.gameObject.SetActive(false);
            }
        }
   
	}

	void InterstitialClosed()
	{

        // Only logs. Leaving the Interstitial screen is handled by its buttons or its title timer.
        if (Advertisements.Instance.debug)
        {
            Debug.Log("Interstitial closed -> Resume Game " );
            MobileAds.ScreenWriter.Write("Interstitial closed -> Resume Game ");
        }

	}

    void ResetGuiState(bool resetBG=false)
    {
        foreach (KeyValuePair<string, GameObject> pair in guiStates)
        {
            if (pair.Value)
            {

                // Every panel is switched off except the background stripes, which are explicitly
                // turned back on after the loop.
                if(pair.Key!="BG_Stripes")  // disable all GUIs except stripes, this way no new instanobject is needed
                {
                    pair.Value.SetAllActive(false);
                }
            }

            _waitingForVideo = false;
            _timerForTitle = -1;
        }
        guiStates["BG_Stripes"].SetAllActive(true);
        // The banner is hidden only when ads are on; the states that want it show it again.
        if (GameData.Instance.ShowAds == 1)
        {
            Advertisements.Instance.HideBanner();
        }


        if (joyEnabled)
        {
            _joy1.visible = false;
        }
    }

    //YES.. this is called from the sprites..
    public void OpenLevelButtons()
    {
        // Sends OpenButton to this object and every child that has a receiver for it.
        gameObject.BroadcastMessage("OpenButton", SendMessageOptions.DontRequireReceiver);
    }

	public void NewLevel(int level, bool reload = false)
	{
		// Both branches show "loading". The load itself fires from Update 0.5 s later in real
		// time, and a second call before then replaces both the level and the deadline.
		nextLevel = level;

		if (reload)
        {
            Instance.SetGUIState ("loading");
        }
        else
        {
            Instance.SetGUIState ("loading");
        }
        loadLevelTime = Time.realtimeSinceStartup + 0.5f;

        oncePlayed = true;
	}

	public void RestartLevel()
	{
		// Reloads the current level through the same delayed path.
		NewLevel(GameManager.CurrentLevel, true);
	}

    public void UpdateTargetsToWin(string text)
    {
        // The string "none" hides the target label and its TargetItem child; any other text shows
        // both with that text.
        if(text=="none")
        {
            _targetsToWin.text = text;
            _targetsToWin.transform.FindChild("TargetItem").gameObject.SetActive(false);
            _targetsToWin.enabled = false;
        }
        else
        {
            _targetsToWin.enabled = true;
            _targetsToWin.text = text;
            _targetsToWin.transform.FindChild("TargetItem").gameObject.SetActive(true);
        }
    }

    /********************
    * Button Methods
    *********************/

    public void OpenRestart()
    {
        // Opens the restart chooser without going through SetGUIState, so _state and _lastState
        // keep their old values.
        ResetGuiState();

        guiStates["RestartMethod"].SetActive(true);

        bool needFromStart = false;
        if(LevelMain.Instance.NeedFromStart())
        {
            needFromStart = true;
        }

        foreach (Transform child in guiStates["RestartMethod"].transform)
        {
            if (needFromStart && child.gameObject.name == "Btn_From_CheckPoint")
            {
            }
            else
            {
                // MoreCoins is hidden for unlimited players, when coins exceed CoinsCap, or when
                // there are no coins and a checkpoint restart is possible. WatchMovie is hidden
                // whenever the player has coins.
                if ((GameData.Instance.Unlimited == 1 || ScoreManager.Instance.Coins > SettingsManager.Instance.CoinsCap || (ScoreManager.Instance.Coins <= 0 && !needFromStart)) && child.gameObject.name == "MoreCoins")
                {

                }
                else
                {
                    if (child.gameObject.name == "WatchMovie" && ScoreManager.Instance.Coins > 0)
                    {
                        continue;
                    }
                    child.gameObject.SetActive(true);
                }


            }
        }
        // With no coins and a checkpoint allowed, every CheckPoint button is hidden; with coins,
        // each one is reset to its normal, enabled, white look.
        if (ScoreManager.Instance.Coins <= 0 && !needFromStart)
        {
            UIButton[] btns = guiStates["RestartMethod"].GetComponentsInChildren<UIButton>();
            foreach (UIButton img in btns)
            {
                if (img.name.IndexOf("CheckPoint") > -1)
                {

                    img.gameObject.SetActive(false);


                }
            }
        }
        else if (ScoreManager.Instance.Coins > 0)
        {
            UIButton[] btns = guiStates["RestartMethod"].GetComponentsInChildren<UIButton>();
            foreach (UIButton img in btns)
            {
                if (img.name.IndexOf("CheckPoint") > -1)
                {

                    img.SetState(UIButtonColor.State.Normal, true);
                    img.isEnabled = true;
                    UISprite[] sprites = img.GetComponentsInChildren<UISprite>();
                    foreach (UISprite sp in sprites)
                    {
                        sp.color = Color.white;
                    }

                }
            }
        }

        ShowCoins(true);
    }

    public void ContinueLevel()
    {
        GameManager.Instance.OnEvent(GameManager.Events.UnPause);

        // SetGUIState turns the Level_Run panels and the joystick back on and sets _state.
        SetGUIState("Level_Run");
    }

    public void ContinueNextLevel(int openLv)
    {
        // The pages before and after the level step are worked out with integer division. With 20
        // levels per page, openLv 20 gives old 0 and new 1.
        int old_group = (openLv-1) / (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
        int new_group = openLv / (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);

        if (old_group <= new_group)
        {
            // A level on a page that is not yet unlocked, or with no star record (-1), sends
            // players without unlimited access to level select with that level previewed. Every
            // other case opens the level directly.
            if (GameData.Instance.topOpenGroup < new_group || GameData.Instance.LevelStars[openLv] == -1)
            {
                
                if(GameData.Instance.Unlimited!=1)
                {
                    GameManager.LevelPreviewed = openLv;
                    TriggerEvent("goSelect");
                    return;
                }
            }
        }

        Instance.TriggerEvent("openLevel", openLv);
    }
    // Show the coin screen - and update the coins
    public void ShowCoins(bool show)
    {
        guiStates["Coins"].SetAllActive(show);

        if (show)
            UpdateCoins();

    }
    // Update the coins
    public void UpdateCoins()
    {
        int cnt = ScoreManager.Instance.Coins;
        string niceText = cnt.ToString();
        // A coin count of exactly 999 is shown as an infinity sign.
        if (cnt == 999)
            niceText = "∞";

        _coins.text = (niceText);
    }

    public void AnimateCoin()
    {
        // Replays the first TweenScale found under the coin display, if there is one.
        TweenScale r = guiStates["Coins"].GetComponentInChildren<TweenScale>();
        if (r != null)
        {
            r.enabled = true;
            r.ResetToBeginning();
            r.PlayForward();
        }
    }
    public void DoCloseStore()
    {
        // Goes back to the state that was current before the store opened, then hides the store
        // and unpauses.
        SetGUIState(_lastState);
        CloseStore();
        GameManager.Instance.OnEvent(GameManager.Events.UnPause);
    }
    private void CloseStore()
    {
        guiStates["Store"].SetAllActive(false);
    }
    public void OpenStore()
    {
        guiStates["Store"].SetAllActive(true);

        string[] buyCoins;
        // Ads builds show the coin packs and the rewarded video. Builds without ads hide them,
        // retitle the unlimited button, move it to y = 0 and drop its best-value tag.
        if (SKUHelper.HasAds())
        {
            buyCoins = new string[] { "Btn_Buy_Coins_1", "Btn_Buy_Coins_2", "Btn_Rewarded_Video" };
            guiStates["Store"].transform.FindChild("Btn_Buy_Unlimited").FindChild("Txt_free").gameObject.SetActive(false);
        }
        else
        {
            buyCoins = new string[] { };
            guiStates["Store"].transform.FindChild("Btn_Rewarded_Video").gameObject.SetActive(false);
            guiStates["Store"].transform.FindChild("Copy_Star_Reward").gameObject.SetActive(false);

            guiStates["Store"].transform.FindChild("Btn_Buy_Coins_1").gameObject.SetActive(false);
            guiStates["Store"].transform.FindChild("Btn_Buy_Coins_2").gameObject.SetActive(false);

            guiStates["Store"].transform.FindChild("Txt_Buy_Coins").gameObject.SetActive(false);

            guiStates["Store"].transform.FindChild("Btn_Buy_Unlimited").FindChild("Txt_Buy_Coins_Head").gameObject.GetComponentInChildren<UILabel>().text= "Endless Coins \n+ All Level Opened";

            Transform buyUnlimited = guiStates["Store"].transform.FindChild("Btn_Buy_Unlimited");
            buyUnlimited.SetLocaly(0);
            buyUnlimited.FindChild("Txt_Best_Value").gameObject.SetActive(false);


        }


        bool enbl = true;
        // The comparison is strict, so a coin count exactly at CoinsCap still leaves the purchase
        // buttons enabled.
        if (ScoreManager.Instance.Coins > SettingsManager.Instance.CoinsCap)
        {
            enbl = false;
        }
        foreach (string b in buyCoins)
        {
            guiStates["Store"].transform.Find(b).gameObject.GetComponentInChildren<UIButton>().isEnabled = enbl;
        }
    }
    public void BuyItem(string item)
    {
        Debug.Log("Buy " + item);
    }

    public void Advertise(int id)
    {
        Debug.Log("Id to advertise " + id);
    }

    public void OpenRate()
    {
        // Opens the store listing, closes the popup, and stores 99, which CheckOpenPopUp treats as
        // done.
        Application.OpenURL("market://details?id=de.raltenex.labyrinthtwo");
        ClosePopUp();
        GameData.Instance.WriteRate(99);

    }

    public void CloseNoRate()
    {
        // Writes back the unchanged rating state and closes the popup.
        int rstate = GameData.Instance.RateState;
        GameData.Instance.WriteRate(rstate);
        ClosePopUp();
    }

    public bool CheckShowInterStitial()
    {
        // When ads are off it returns false without advancing the counter.
        if (GameData.Instance.ShowAds == 0)
            return false;

        bool show = false;
        int iAd = GameData.Instance.ShowNextAds;
        // True for counter values 0, 3, 6, 9 and so on. The counter advances on every call, so
        // calls 0 to 6 give true, false, false, true, false, false, true.
        if (iAd == 0 || (iAd % 3 == 0 && iAd > 0))
        {
            show = true;
        }

        GameData.Instance.ShowNextAds++;
            Debug.Log("Show ###################### " + show);
        return show;
    }



    bool CheckOpenPopUp()
    {
        bool show = false;

        int rstate = GameData.Instance.RateState;
        // The popup shows at rating counts 1, 10, 20 and so on up to 90.
        if(rstate==1 || (rstate%10==0 && rstate!=0 && rstate<99))//99 << thank you done, never show again
        {
            guiStates["PopUp"].SetAllActive(true);
            show = true;
        }
        // Advances the count even when the popup is already shown; after 99 it moves to 100 and
        // above, which never match again.
        rstate ++;
        GameData.Instance.WriteRate(rstate);
        return show;
    }
    void ClosePopUp()
    {
        guiStates["PopUp"].SetAllActive(false);

    }

    public void EndShowGetFull()
    {
        // Unlocks the Android back key that Level_Select locks while the get-full panel shows.
        _locked = false;
    }






    public void OpenPreview(int id)
    {
        // Switches state first, because the reset in SetGUIState would otherwise hide the panel
        // that DisplayPreview fills next.
        SetGUIState("Level_Preview");
        DisplayPreview(id);
    }

    void DisplayPreview(int id)
    {
        guiStates["Level_Preview"].SetAllActive(true);

        UITexture uitex = guiStates["Level_Preview"].GetComponentInChildren<UITexture>();

        string levelName = SettingsManager.Instance.LevelData[id].levelName;
        // The picture comes from Resources under "previews/" plus the level name; a missing
        // picture loads as null. The UV rect then shows the top 74 %, from v = 0.26 to 1.0.
        Texture tex = Resources.Load("previews/" + levelName) as Texture;
        Rect rect = uitex.uvRect;
        rect.height = 0.74f;
        rect.y = 0.26f;
        uitex.uvRect = rect;
        uitex.mainTexture = tex;

        // For pages beyond topOpenGroup the rewarded-video unlock button is hidden; for unlocked
        // pages the other-stages text is hidden instead.
        int previewGroup = id/ (SettingsManager.Instance.LevelCount / levelBtnGroups.Length);
        if (previewGroup > GameData.Instance.topOpenGroup)
        {
            foreach (Transform child in guiStates["Level_Preview"].transform)
            {
                if (child.gameObject.name == "Btn_Rewarded_VideoPreview")
                {
                    child.gameObject.SetActive(false);

                }
            }
        }else
        {
            foreach (Transform child in guiStates["Level_Preview"].transform)
            {
                if (child.gameObject.name == "Txt_OpenOtherStages")
                {
                    child.gameObject.SetActive(false);

                }
            }
        }
    }



    void DisplayRandomPreview()
    {
        UITexture uitex = guiStates["Level_Win"].GetComponentInChildren<UITexture>();

        // Random.Range with ints excludes its upper bound, so this picks an index from freeLevel +
        // 1 to the last one. For example, freeLevel 9 with 60 entries gives 10 to 59, shown as
        // "Level 11" to "Level 60".
        int random = UnityEngine.Random.Range(SettingsManager.Instance.freeLevel+1, SettingsManager.Instance.LevelData.Length);

        string levelName = SettingsManager.Instance.LevelData[random].levelName;
        Texture tex = Resources.Load("previews/" + levelName) as Texture;
        Rect rect = uitex.uvRect;
        rect.height = 0.75f;
        rect.y = 0.25f;
        uitex.uvRect = rect;
        uitex.mainTexture = tex;

        
        string sText = Localization.Get("preview");
        UILabel uilTxt = guiStates["Level_Win"].transform.FindChild("Txt_Preview").gameObject.GetComponent<UILabel>();
        uilTxt.text = "Level "+ (random + 1).ToString() +" "+ sText;
    }

    void DisplayLevelTexture()
    {
        // Shows the current level's preview with its top 75 % visible, from v = 0.25 to 1.0.
        UITexture uitex = guiStates["Level_Start"].GetComponentInChildren<UITexture>();
        string levelName = SettingsManager.Instance.LevelData[GameManager.CurrentLevel].levelName;
        Debug.Log("LevelName in Preview" + levelName);
        Texture tex = Resources.Load("previews/" + levelName) as Texture;
        Rect rect = uitex.uvRect;
        rect.height = 0.75f;
        rect.y = 0.25f;
        uitex.uvRect = rect;
        uitex.mainTexture = tex;
    }

    public void DoClosePreview()
    {
        // Returns to the state that was current before the preview, hides the preview panel and
        // unpauses.
        SetGUIState(_lastState);
        ClosePreview();
        GameManager.Instance.OnEvent(GameManager.Events.UnPause);
    }

    /// <summary>
    /// The y position of the checkboxes on the ingame, fail and pause screens. A position of 0
    /// would also hide their BG child.
    /// </summary>
    private float _checkBoxIngamePos = 120f;

    private void ClosePreview()
    {
        guiStates["Level_Preview"].SetAllActive(false);
    }

    private void OpenCheckboxes(float t_yPos=0)
    {
        guiStates["Checkboxes"].SetActive(true);

        // Set the level of the checkboxe menu corresponding to the parameter
        Vector3 tmpPos = guiStates["Checkboxes"].transform.localPosition;
        // Only y is replaced, so x and z keep their values.
        tmpPos.y = t_yPos;
        guiStates["Checkboxes"].transform.localPosition = tmpPos;

        foreach (Transform child in guiStates["Checkboxes"].transform)
        {
            child.gameObject.SetActive(true);

            // At y = 0 the BG child is switched off again straight after being switched on.
            if (child.gameObject.name == "BG" && t_yPos == 0)
            {
                child.gameObject.SetActive(false);
            }
        }
    }

    private void CloseCheckboxes()
    {
        guiStates["Checkboxes"].SetAllActive(false);
    }

   
    void HandleOnRewarded(string reward, int cnt)
    {
        Debug.Log("The ad was successfully shown.");
        // Grants 1 coin with its animation, the requested level, or a checkpoint continue,
        // depending on rewardedTarget, then counts the completion and closes the matching overlay.
        if (rewardedTarget == "coins")
        {
            ScoreManager.Instance.IncreaseCoins(1);
            Instance.AnimateCoin();
        }
        else if (rewardedTarget == "level")
        {
            GameData.Instance.OpenRequestedLevel();
        }
        else if (rewardedTarget == "continue")
        {
            GameManager.Instance.OnEvent(GameManager.Events.LevelRunFromCheckpointDirectly);
        }
        Analytics.gua.sendEventHit("Reward", "SingleReward", "finished", -1);
        rewardFinished++;

        AfterResult();

    }

    void AfterResult()
    {
        // Coins close the store and level closes the preview; in both cases the target is cleared
        // afterwards.
        if (rewardedTarget == "coins")
        {
            this.DoCloseStore();
        }
        else if (rewardedTarget == "level")
        {
            DoClosePreview();
        }
        rewardedTarget = string.Empty;
    }

    private void ShowRewardedVideoAd()
    {

        // CompleteMethod receives the result once the video ends or is skipped.
        Advertisements.Instance.ShowRewardedVideo(CompleteMethod);
    }

    private bool IsRewardedVideoReady()
    {
        return Advertisements.Instance.IsRewardVideoAvailable();
    }

    void CompleteMethod(bool completed)
    {

        if (Advertisements.Instance.debug)
        {
            Debug.Log("Completed " + completed);
            MobileAds.ScreenWriter.Write("Completed " + completed);
        }

        
        // The reward is granted only for a completed video. The store or preview is still closed
        // and the target cleared after a skip.
        if (completed)
        { 
        Debug.Log("The ad was successfully shown.");
        if (rewardedTarget == "coins")
        {
            ScoreManager.Instance.IncreaseCoins(1);
            Instance.AnimateCoin();
        }
        else if (rewardedTarget == "level")
        {
            GameData.Instance.OpenRequestedLevel();
        }
        else if (rewardedTarget == "continue")
        {
            GameManager.Instance.OnEvent(GameManager.Events.LevelRunFromCheckpointDirectly);
        }
        Analytics.gua.sendEventHit("Reward", "SingleReward", "finished", -1);
        rewardFinished++;
        }else {
            Debug.Log("The ad was skipped before reaching the end.");
        }

        if (rewardedTarget == "coins")
        {
            this.DoCloseStore();
        } else if (rewardedTarget == "level")
        {
            DoClosePreview();        
        }
        rewardedTarget = string.Empty;

    }

    public void toggleAnalytics()
    {
        Debug.Log(_analytics.value);
        // A checked toggle saves 1, and an unchecked one saves 0.
        int val = 0;
        if (_analytics.value)
            val=1;

        GameData.Instance.UseAnalytics = val;
    }
}
