/*
 * Builds in code every scene and prefab the game loads. Register registers the named scenes, the
 * level scenes through Levels and the prefabs that must exist from the start. The Main scene
 * builds the managers, the sound clips and the whole UI under "UI Root", wiring each button's
 * click to a script method by name through EventDelegate, and then registers the prefabs whose
 * clicks call back into that scene's Main. Obj creates and places objects relative to a parent,
 * Prefab registers an object under a Resources path, and the smaller helpers combine them into
 * labels, buttons, toggles, tweens and star rows.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The engine's scenes, built in code with just the objects, names, components and inspector
    /// values that the game's scripts look up or read, and the prefabs they load.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The clip names; BuildMain gives "roll" a length of 1 and every other clip 1.5.
        /// </summary>
        public static readonly string[] Sounds = { "winResult", "winTarget", "boltBrizzle", "unlock", "keypick", "roll" };

        public static void Register()
        {
            // Splash and SplashAndroid both build an object named Splash and differ only in the
            // loader script added.
            Engine.RegisterScene("Splash", () => Obj("Splash").AddComponent<LoadMainLevel>());
            Engine.RegisterScene("SplashAndroid", () => Obj("Splash").AddComponent<LoadMainLevelAndroid>());
            Engine.RegisterScene("Main", BuildMain);
            // This scene is registered with a builder that adds nothing.
            Engine.RegisterScene(GameManager.EnvironmentScene, () => { });
            Engine.RegisterScene("PhysicTest", BuildPhysicTest);
            Levels.Register();
            // Prefabs are registered before any scene loads, so a Resources.Load inside a scene
            // builder, such as "Info" in BuildMain, finds them.
            RegisterPrefabs();
        }

        public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
        {
            var go = new GameObject(name);
            // The parent is set before the position, so x, y and z are local to the parent, and
            // without a parent they are world coordinates.
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        // A prefab: an asset outside the scenes, loaded through Resources.
        public static GameObject Prefab(string path)
        {
            var go = new GameObject(path);
            // The object is registered under the same string as its name.
            Resources.Register(path, go);
            return go;
        }

        static UILabel Label(string name, Transform parent, string text)
        {
            var label = Obj(name, parent).AddComponent<UILabel>();
            label.text = text;
            return label;
        }

        static GameObject Button(string name, Transform parent, MonoBehaviour target = null, string method = null, params object[] args)
        {
            var go = Obj(name, parent);
            var button = go.AddComponent<UIButton>();
            // A click delegate is added only when a target is given; method and args go to
            // EventDelegate, as with TriggerEvent, "OpenStore", -1 for the shop buttons.
            if (target != null) button.onClick.Add(new EventDelegate(target, method, args));
            return go;
        }

        // A button whose click runs a method of its own script.
        static T ScriptButton<T>(string name, Transform parent, string method) where T : MonoBehaviour
        {
            var go = Button(name, parent);
            // The script sits on the button object itself, and its method becomes the button's
            // click handler.
            var script = go.AddComponent<T>();
            go.GetComponent<UIButton>().onClick.Add(new EventDelegate(script, method));
            return script;
        }

        static UIToggle Toggle(string name, Transform parent, int group, MonoBehaviour target, string method)
        {
            var toggle = Obj(name, parent).AddComponent<UIToggle>();
            // The three difficulty toggles use group 1; the option and analytics toggles use 0.
            toggle.group = group;
            toggle.onChange.Add(new EventDelegate(target, method));
            return toggle;
        }

        static GameObject WithFree(GameObject button)
        {
            // Every "free" marker is a label named Txt_free under its button.
            Label("Txt_free", button.transform, "free");
            return button;
        }

        static TweenPosition Cta(GameObject go)
        {
            var tween = go.AddComponent<TweenPosition>();
            // The tween runs from 20 units below the object's current local position up to it, so
            // call this after the object is placed: at (0, 0, 0) it runs from (0, -20, 0) to (0,
            // 0, 0).
            tween.from = go.transform.localPosition + new Vector3(0, -20, 0);
            tween.to = go.transform.localPosition;
            return tween;
        }

        static void Stars(string name, Transform parent)
        {
            var holder = Obj(name, parent).transform;
            // Three sprites named Star1 to Star3 under one holder, each showing sprite "star".
            for (int i = 1; i <= 3; i++) Obj("Star" + i, holder).AddComponent<UISprite>().spriteName = "star";
        }

        static void RegisterPrefabs()
        {
            var settings = Prefab("SettingsManager").AddComponent<SettingsManager>();
            settings.LevelData = Levels.Descriptions();
            // _levelCount is taken from the descriptions' length, 30.
            settings._levelCount = settings.LevelData.Length;
            settings.languages = new[] { "English", "German" };
            settings.EuroCountries = new[] { "AT", "BE", "BG", "CH", "CY", "CZ", "DE", "DK", "EE", "ES", "FI", "FR", "GB", "GR", "HR", "HU", "IE", "IS", "IT", "LI", "LT", "LU", "LV", "MT", "NL", "NO", "PL", "PT", "RO", "SE", "SI", "SK" };
            settings.DefaultCoins = 5;
            settings.CoinsCap = 20;
            settings.freeLevel = 24;
            settings.releaseVersion = 33;
            settings.groupStarsNeeded = 13;
            settings.electricBall = Prefab("ElectricBall");
            settings.groundAura = Prefab("GroundAura");
            settings.magicPoof = Prefab("MagicPoof");
            settings.softStar = Prefab("SoftStar");

            var ring = Prefab("StartRing");
            // The ring's Rigidbody is kinematic, so Host's body listing leaves it out; its
            // collider sits on a child of the same name.
            ring.AddComponent<Rigidbody>().isKinematic = true;
            Obj("StartRing", ring.transform).AddComponent<MeshCollider>().size = new Vector3(0.8f, 0.1f, 0.8f);
            Prefab("sparkle");
            // "circle" scales toward 3 on every axis; Host lists its clones as glows and reports
            // them growing while this tween is enabled.
            var circle = Prefab("circle").AddComponent<TweenScale>();
            circle.to = new Vector3(3, 3, 3);
            // Loaded by name in BuildMain and handed to GUIRoot.info.
            Prefab("Info").AddComponent<UILabel>().text = "locked";
            // One 1 by 1 texture per level, registered and named "previews/" plus the level name,
            // so the screen listing shows that name on any UITexture that holds it.
            foreach (var level in Levels.Descriptions())
                Resources.Register("previews/" + level.levelName, new Texture2D(1, 1) { name = "previews/" + level.levelName });
        }

        static void BuildMain()
        {
            // Main and each manager are root objects of their own; the clip array follows the
            // order of Sounds.
            var main = Obj("Main").AddComponent<Main>();
            Obj("GameManager").AddComponent<GameManager>();
            Obj("GameData").AddComponent<GameData>();
            Obj("ScoreManager").AddComponent<ScoreManager>();
            var sound = Obj("SoundManager").AddComponent<SoundManager>();
            var clips = new List<AudioClip>();
            foreach (var s in Sounds) clips.Add(new AudioClip(s, s == "roll" ? 1f : 1.5f));
            sound.clips = clips.ToArray();
            main._soundManager = sound;

            var rootGo = Obj("UI Root");
            var gui = rootGo.AddComponent<GUIRoot>();
            var root = rootGo.transform;
            gui._levelBackgroundTransform = Obj("LevelBackground", root).transform;
            var joy = Obj("Joystick", root).AddComponent<EasyJoystick>();
            // The joystick's receiver is Main's object, and as GUIRoot's _joy1 it is what the
            // screen listing reads for its joystick state.
            joy.receiverGameObject = main.gameObject;
            gui._joy1 = joy;
            gui.info = (GameObject)Resources.Load("Info");
            Obj("BG_Stripes", root);
            // The Coins label carries a CoinIcon child whose TweenScale goes to 1.3 in x and y.
            Obj("CoinIcon", Label("Coins", root, "0").transform).AddComponent<TweenScale>().to = new Vector3(1.3f, 1.3f, 1);

            var title = Obj("Title", root).transform;
            ScriptButton<Go_ModeSelect>("Btn_Play", title, "OnClickLocal");
            var buyNow = ScriptButton<BuyPlaystore>("Btn_Buy_Now", title, "OnClickExternal");
            // Btn_Buy_Now sells COINS_UNLIMITED, carries the free marker, and its call-to-action
            // tween becomes GUIRoot's cta_title.
            buyNow.item = GameBillingManager.COINS_UNLIMITED;
            WithFree(buyNow.gameObject);
            gui.cta_title = Cta(buyNow.gameObject);
            ScriptButton<Go_Consent>("Btn_Consent", title, "OnClickDirect");
            ScriptButton<Go_Privacy>("Btn_Privacy", title, "OnClickLocal");
            ScriptButton<Go_Legal>("Btn_Legal", title, "OnClickLocal");
            // These two buttons call Main's MoreGames and MoreLevels directly, with no script of
            // their own.
            Button("Btn_MoreGames", title, main, "MoreGames");
            Button("Btn_MoreLevels", title, main, "MoreLevels");
            Obj("NewGames", title).AddComponent<AddNewGamesButton>();
            Obj("Badges", title, 0, -200).AddComponent<AddMobileBadges>();

            var modeSelect = Obj("Level_ModeSelect", root).transform;
            var difficulty = Obj("Checkboxes", modeSelect).transform;
            // Difficulty toggles in the order Easy, Normal, Hard, each calling GUIRoot's
            // Difficulty on change.
            gui._difficulty = new[]
            {
                Toggle("Toggle_Easy", difficulty, 1, gui, "Difficulty"),
                Toggle("Toggle_Normal", difficulty, 1, gui, "Difficulty"),
                Toggle("Toggle_Hard", difficulty, 1, gui, "Difficulty"),
            };
            ScriptButton<Go_Select>("Btn_Next", modeSelect, "OnClickLocal");
            ScriptButton<Go_Title>("Btn_Back", modeSelect, "OnClickDirect");

            // A second object named Checkboxes, this one directly under UI Root, holds the
            // joystick, left-hand and mute toggles.
            var options = Obj("Checkboxes", root).transform;
            Obj("BG", options);
            gui.joyState = Toggle("Toggle_Joystick", options, 0, gui, "JoyEnabled");
            gui.joyLeftState = Toggle("Toggle_JoyLeft", options, 0, gui, "JoyLeft");
            gui.audioState = Toggle("Toggle_Mute", options, 0, gui, "AudioMute");

            var select = Obj("Level_Select", root).transform;
            var groups = new List<GameObject>();
            for (int g = 0; g < 5; g++)
            {
                var group = Obj("Btns" + g, select);
                groups.Add(group);
                for (int i = 0; i < GameData.groupSize; i++)
                {
                    // Ids run on across groups: button i of group g has id g * groupSize + i, for
                    // five groups of GameData.groupSize buttons each.
                    int id = g * GameData.groupSize + i;
                    var levelButton = ScriptButton<Level_Button>("Btn_Level" + id, group.transform, "OnClickExternal");
                    levelButton.myId = id;
                    // Each level button is tagged Select and has its own row of three stars.
                    levelButton.gameObject.tag = "Select";
                    Stars("Stars", levelButton.transform);
                }
            }
            gui.levelBtnGroups = groups.ToArray();
            // The previous and next group buttons differ only in direction, -1 and 1.
            ScriptButton<Level_GroupSelect>("Btn_GroupPrev", select, "OnClickLocal").direction = -1;
            ScriptButton<Level_GroupSelect>("Btn_GroupNext", select, "OnClickLocal").direction = 1;
            Label("Txt_Stars_Needed", select, "");
            // The shop buttons on the select, start and restart panels all open the store through
            // GUIRoot.TriggerEvent with -1.
            WithFree(Button("Btn_Shop", select, gui, "TriggerEvent", "OpenStore", -1));
            ScriptButton<Go_Title>("Btn_Back", select, "OnClickDirect");

            var start = Obj("Level_Start", root).transform;
            Label("LevelInfo", start, "");
            Obj("Preview", start).AddComponent<UITexture>();
            ScriptButton<Level_Start>("Btn_Start", start, "OnClickExternal");
            WithFree(Button("Btn_Shop", start, gui, "TriggerEvent", "OpenStore", -1));
            ScriptButton<Go_Select>("Btn_Select", start, "OnClickLocal");

            var run = Obj("Level_Run", root).transform;
            Label("LevelTime", run, "");
            Obj("TargetItem", Label("TargetsToWin", run, "").transform).AddComponent<UISprite>();
            Label("LevelNum", run, "");
            Label("LevelInfo", run, "");
            Label("LevelComplete", run, "Level complete");
            ScriptButton<Level_Pause>("Btn_Pause", run, "OnClickLocal");

            var restart = Obj("Level_Restart", root).transform;
            Label("LevelInfo", restart, "");
            ScriptButton<Level_Start>("Btn_Play", restart, "OnClickExternal");
            ScriptButton<Level_OpenRestart>("Btn_Continue", restart, "OnClickExternal");
            // Btn_Restart gets Level_Restart but no click delegate from here.
            Button("Btn_Restart", restart).AddComponent<Level_Restart>();
            ScriptButton<Go_Select>("Btn_Select", restart, "OnClickLocal");
            WithFree(Button("Btn_Shop", restart, gui, "TriggerEvent", "OpenStore", -1));

            var method = Obj("RestartMethod", root).transform;
            var fromCheckpoint = ScriptButton<Level_CheckpointContinue>("Btn_From_CheckPoint", method, "OnClickExternal");
            Obj("Icon", fromCheckpoint.transform).AddComponent<UISprite>();
            Button("Btn_Restart", method).AddComponent<Level_Restart>();
            // Rewarded video buttons differ only by target: "continue" here, "coins" in the store
            // and "level" in the preview panel.
            ScriptButton<Play_RewardedVideo>("WatchMovie", method, "OnClickExternal").target = "continue";
            Button("MoreCoins", method, gui, "TriggerEvent", "OpenStore", -1);

            var win = Obj("Level_Win", root).transform;
            Label("Txt_Win", win, "");
            Stars("Starholder", win);
            Obj("Golds", win);
            ScriptButton<Level_Continue>("Btn_Continue", win, "OnClickDirect");
            Button("Btn_Restart", win).AddComponent<Level_Restart>();
            ScriptButton<Go_Select>("Btn_Select", win, "OnClickLocal");
            var winBuy = ScriptButton<BuyPlaystore>("Btn_Buy_Now", win, "OnClickExternal");
            winBuy.item = GameBillingManager.COINS_UNLIMITED;
            WithFree(winBuy.gameObject);
            gui.cta_levelwin = Cta(winBuy.gameObject);
            Obj("Preview", win).AddComponent<UITexture>();
            Label("Txt_Preview", win, "");

            var popUp = Obj("PopUp", root).transform;
            Label("Txt_Rate", popUp, "Do you like the game? Please rate it.");
            Button("Btn_Rate", popUp, gui, "TriggerEvent", "OpenRate", -1);
            ScriptButton<Navigation_CloseNoRate>("Btn_NoRate", popUp, "OnClickButton");

            var interstitial = Obj("Interstitial", root).transform;
            Button("Btn_Abort", interstitial, gui, "TriggerEvent", "goTitle", -1);

            var store = Obj("Store", root).transform;
            Label("Txt_Buy_Coins", store, "Buy coins");
            ScriptButton<BuyPlaystore>("Btn_Buy_Coins_1", store, "OnClickExternal").item = GameBillingManager.COINS_PACK01;
            ScriptButton<BuyPlaystore>("Btn_Buy_Coins_2", store, "OnClickExternal").item = GameBillingManager.COINS_PACK02;
            ScriptButton<Play_RewardedVideo>("Btn_Rewarded_Video", store, "OnClickExternal").target = "coins";
            Label("Copy_Star_Reward", store, "Watch a video for a coin");
            var unlimited = ScriptButton<BuyPlaystore>("Btn_Buy_Unlimited", store, "OnClickExternal");
            unlimited.item = GameBillingManager.COINS_UNLIMITED;
            WithFree(unlimited.gameObject);
            Label("Text", Obj("Txt_Buy_Coins_Head", unlimited.transform).transform, "Endless Coins");
            Label("Txt_Best_Value", unlimited.transform, "Best value");
            ScriptButton<CloseStore>("Btn_Close", store, "OnClickExternal");

            var preview = Obj("Level_Preview", root).transform;
            Obj("Preview", preview).AddComponent<UITexture>();
            var video = ScriptButton<Play_RewardedVideo>("Btn_Rewarded_VideoPreview", preview, "OnClickExternal");
            video.target = "level";
            gui.cta_levelpreview = Cta(video.gameObject);
            Label("Txt_OpenOtherStages", preview, "Open the other stages first");
            ScriptButton<ClosePreview>("Btn_Close", preview, "OnClickExternal");

            var privacy = Obj("Privacy_Window", root).transform;
            var policy = Obj("PolicyText", privacy);
            // The policy and legal scripts each get the UITextList on their own object, whose
            // first line the screen listing shows.
            policy.AddComponent<PolicyText>().textList = policy.AddComponent<UITextList>();
            gui._analytics = Toggle("Toggle_Analytics", privacy, 0, gui, "toggleAnalytics");
            ScriptButton<Go_Title>("Btn_Back", privacy, "OnClickDirect");

            var legal = Obj("Legal_Window", root).transform;
            var legalText = Obj("LegalText", legal);
            legalText.AddComponent<LegalText>().textList = legalText.AddComponent<UITextList>();
            ScriptButton<Go_Title_Directly>("Btn_Back", legal, "OnClickDirect");

            var consent = Obj("Consent_Window", root).transform;
            var choices = new List<Consent_Set>();
            // Each row holds a button name, an event and a consent value, unpacked by cast below.
            foreach (var choice in new[] {
                new object[] { "Btn_Personalized", GameManager.Events.ConsentPersonalized, GameData.Consent.personalized },
                new object[] { "Btn_Unpersonalized", GameManager.Events.ConsentUnpersonalized, GameData.Consent.unpersonalized },
                new object[] { "Btn_Unlimited", GameManager.Events.Unlimited, GameData.Consent.no },
                new object[] { "Btn_BuyFull", GameManager.Events.ConsentBuy, GameData.Consent.buyFull } })
            {
                var set = ScriptButton<Consent_Set>((string)choice[0], consent, "OnClickDirect");
                set.myEvent = (GameManager.Events)choice[1];
                set.myConsent = (GameData.Consent)choice[2];
                // Each choice gets a Selected sprite as its _selector.
                set._selector = Obj("Selected", set.transform).AddComponent<UISprite>();
                choices.Add(set);
            }
            // Once all four exist, each choice's myGroup holds the other three choices' selectors,
            // never its own.
            foreach (var set in choices)
                set.myGroup = choices.FindAll(other => other != set).ConvertAll(other => other._selector).ToArray();
            ScriptButton<Consent_ExitGame>("Btn_Exit", consent, "OnClickDirect");

            // These prefabs point at this scene's Main, so they are registered here rather than in
            // RegisterPrefabs.
            RegisterMainPrefabs(main);
        }

        // Buttons made at run time whose clicks run Main's link methods.
        static void RegisterMainPrefabs(Main main)
        {
            var newGames = Prefab("Btn_NewGames");
            // Btn_NewGames clicks call Main.NewGames, and the button carries an Image texture
            // child.
            newGames.AddComponent<UIButton>().onClick.Add(new EventDelegate(main, "NewGames"));
            Obj("Image", newGames.transform).AddComponent<UITexture>();
            foreach (var badge in new[] { "Btn_Appstore", "Btn_Playstore", "Btn_Win", "Btn_Amazon" })
                Prefab(badge).AddComponent<UIButton>().onClick.Add(new EventDelegate(main, "MobileGames", badge));
        }

        static void BuildPhysicTest()
        {
            // A Board with Physic_Direction over a 20 by 20 ground whose top face is at y 0.
            var board = Obj("Board");
            board.AddComponent<Physic_Direction>();
            var ground = Obj("Ground", board.transform).AddComponent<BoxCollider>();
            ground.size = new Vector3(20, 0.5f, 20);
            ground.center = new Vector3(0, -0.25f, 0);
            // The ball is a separate root object, not under the board, resting on the ground at y
            // 0.25 with radius 0.25.
            var ball = Obj("Ball", null, 0, 0.25f, 0);
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<SphereCollider>().radius = 0.25f;
        }
    }
}
