/*
 * Runs the game's scenes on the engine and drives them from text commands. The constructor loads
 * PlayerPrefs from a file, optionally sets the platform to Android and registers the scene
 * builders; Start then loads the first scene. After that each Command line is split into words and
 * dispatched by Run, which sets an input or calls into the game and then advances frames; the
 * answer gets a quit notice and any engine errors logged since the previous command. Screen builds
 * a text snapshot of the header, game state, physics bodies, level mechanics and the active GUI
 * tree, and End saves PlayerPrefs and marks the host ended.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Does the engine's part: loads the first scene, runs frames of 1/60 s and answers typed
    /// commands, one a line.
    /// </summary>
    public class Host
    {
        public const string Help = "commands: screen | click NAME | tilt X Y | joy X Y | joyend | key escape | mouse 0|1 | mousepos X Y | gui TEXT | wait SECONDS | apppause | appresume | send OBJECT METHOD [ARG] | quit";
        /// <summary>
        /// Level writes one line for each object in the level tree that carries any of these
        /// components, checked in this order.
        /// </summary>
        private static readonly Type[] Mechanics = { typeof(Bolt), typeof(KeyCollision), typeof(IceCollision), typeof(ArrowIn), typeof(ArrowOut), typeof(RestingHole), typeof(LastGoodPosition) };
        /// <summary>
        /// How many entries of Engine.Errors have already gone into answers, so each error is
        /// reported once, on the first command that ends after it was logged.
        /// </summary>
        private int _errorsShown;

        public bool Ended { get; private set; }

        public Host(string prefsFile, bool android)
        {
            // Prefs are loaded before any scene is registered or loaded, so scripts started later
            // by Start read the stored values.
            PlayerPrefs.Load(prefsFile);
            if (android) Application.platform = RuntimePlatform.Android;
            // The builders must be registered before Start asks for a scene by name.
            Scenes.Register();
        }

        public void Start(string scene)
        {
            Engine.LoadFirstScene(scene);
        }

        // The engine writes PlayerPrefs when the application ends.
        public void End()
        {
            PlayerPrefs.Save();
            // Ended keeps Command from calling End a second time after the game has quit.
            Ended = true;
        }

        public string Command(string line)
        {
            // Splits on single spaces and drops empty entries, so runs of spaces between words are
            // harmless.
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A blank line runs no frame and reports no errors.
            if (words.Length == 0) return string.Empty;
            string answer;
            // A missing word throws IndexOutOfRangeException and an unparsable number
            // FormatException; both become the bad-command answer with the help text, while any
            // other exception leaves this method.
            try { answer = Run(words); }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { answer = "bad command: " + line + "\n" + Help; }
            // Frames run by the command may have made the game request quitting; End is then
            // called once and the answer says so.
            if (Application.QuitRequested && !Ended)
            {
                End();
                answer += "\nthe game quit";
            }
            while (_errorsShown < Engine.Errors.Count) answer += "\nerror: " + Engine.Errors[_errorsShown++];
            return answer;
        }

        /// <summary>
        /// Invariant culture makes "0.3" parse on any locale; "0,3" throws FormatException and
        /// becomes a bad command.
        /// </summary>
        private static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        private void Frames(int count)
        {
            // Stops early once the game requests quitting, so a long wait ends at that frame; a
            // count of zero or less runs no frame.
            for (int i = 0; i < count && !Application.QuitRequested; i++) Engine.Frame();
        }

        /// <summary>
        /// Each input command changes one piece of input state and then runs exactly one frame so
        /// the game's scripts see it; screen, quit and unknown commands run none.
        /// </summary>
        private string Run(string[] w)
        {
            switch (w[0])
            {
                case "screen":
                    return Screen();
                case "click":
                    var target = FindActive(w[1]);
                    if (target == null) return "no active object " + w[1];
                    // Click reports whether the button was enabled; the frame runs either way and
                    // a disabled button is only noted in the answer.
                    bool enabled = UICamera.Click(target);
                    Frames(1);
                    return "clicked " + w[1] + (enabled ? string.Empty : " (its button is disabled)");
                case "tilt":
                    // Z is always 0: "tilt 0.3 0" sets (0.3, 0, 0) before the frame.
                    Input.acceleration = new Vector3(F(w[1]), F(w[2]), 0);
                    Frames(1);
                    return "tilt " + Input.acceleration;
                case "joy":
                case "joyend":
                    var joystick = UnityEngine.Object.FindObjectOfType(typeof(EasyJoystick)) as EasyJoystick;
                    // joy passes X and Y to Move and joyend calls MoveEnd; a missing joystick or a
                    // false return gives the hidden answer, after a frame still runs.
                    bool moved = joystick != null && (w[0] == "joy" ? joystick.Move(new Vector2(F(w[1]), F(w[2]))) : joystick.MoveEnd());
                    Frames(1);
                    return moved ? w[0] + " ok" : "the joystick is hidden";
                case "key":
                    // The name is matched without regard to case, so "key escape" presses
                    // KeyCode.Escape.
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                    Frames(1);
                    return "key " + w[1];
                case "mouse":
                    Input.PressMouseButton(int.Parse(w[1]));
                    Frames(1);
                    return "mouse " + w[1];
                case "mousepos":
                    Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                    Frames(1);
                    return "mouse at " + Input.mousePosition;
                case "gui":
                    // The remaining words are rejoined with single spaces, so "gui Play  now"
                    // presses "Play now".
                    GUI.Press(string.Join(" ", w, 1, w.Length - 1));
                    Frames(1);
                    return "pressed " + string.Join(" ", w, 1, w.Length - 1);
                case "wait":
                    // Seconds become frames at 60 per second, rounded: "wait 0.5" runs 30 frames,
                    // "wait 0.01" rounds 0.6 up to 1, and "wait 0.008" rounds 0.48 down to 0.
                    Frames((int)Math.Round(F(w[1]) * 60));
                    return "waited " + w[1] + " s";
                case "apppause":
                case "appresume":
                    // Every object gets OnApplicationPause with true for apppause and false for
                    // appresume.
                    Engine.SendToAll("OnApplicationPause", w[0] == "apppause");
                    Frames(1);
                    return w[0] + " sent";
                case "send":
                    // Words from the fourth on form one argument; with only three words the method
                    // gets no argument.
                    return Send(w[1], w[2], w.Length > 3 ? string.Join(" ", w, 3, w.Length - 3) : null);
                case "quit":
                    End();
                    return "bye";
                default:
                    return "unknown command " + w[0] + "\n" + Help;
            }
        }

        // A name, or a path of names from an active object ("Store/Btn_Close").
        private static GameObject FindActive(string path)
        {
            var names = path.Split('/');
            // Only the first name goes through GameObject.Find; each later name is looked up on
            // the previous object's transform and must be active in the hierarchy, and a missing
            // or inactive step ends the loop with null.
            var go = GameObject.Find(names[0]);
            for (int i = 1; i < names.Length && go != null; i++)
            {
                var child = go.transform.Find(names[i]);
                go = child != null && child.gameObject.activeInHierarchy ? child.gameObject : null;
            }
            return go;
        }

        // A public call with no caller in the game, on a GameObject's script or a class's Instance.
        private string Send(string target, string methodName, string arg)
        {
            // Candidates come in order: every MonoBehaviour on the named object and its children,
            // then the static Instance of a type of that name, so a scene object's method is found
            // before a singleton's.
            var targets = new List<object>();
            var go = GameObject.Find(target);
            if (go != null) targets.AddRange(go.GetComponentsInChildren<MonoBehaviour>());
            // Assembly.GetType needs the type's full name; a name matching no type adds nothing.
            var type = typeof(Main).Assembly.GetType(target);
            var instance = type == null ? null : type.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);
            if (instance != null) targets.Add(instance.GetValue(null));
            foreach (var t in targets)
            {
                if (t == null) continue;
                foreach (var m in t.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    var ps = m.GetParameters();
                    if (m.Name != methodName || ps.Length < (arg == null ? 0 : 1)) continue;
                    // A method whose second parameter is required is skipped, since at most one
                    // value comes from the command.
                    if (ps.Length > 1 && !ps[1].IsOptional) continue;
                    var args = new object[ps.Length];
                    // Parameters start at their declared defaults, or null without one; the first
                    // is overwritten when an argument was given.
                    for (int i = 0; i < ps.Length; i++) args[i] = ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
                    if (arg != null)
                        args[0] = ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg) : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture);
                    object result;
                    // An exception inside the called method comes back wrapped; its inner message
                    // is answered and no frame runs.
                    try { result = m.Invoke(t, args); }
                    catch (TargetInvocationException e) { return "error: " + e.InnerException.Message; }
                    // Only the first fitting method of the first target that has one is invoked,
                    // then one frame lets the game react.
                    Frames(1);
                    return "sent " + methodName + (result == null ? string.Empty : " -> " + result);
                }
            }
            return "no " + methodName + " on " + target;
        }

        private string Screen()
        {
            var sb = new StringBuilder();
            // The header is written on every call, even before any game object exists.
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "scene {0} | time {1} {2:0.00} s | platform {3}", string.Join(" + ", Engine.LoadedScenes), TimeManager.TimeIsPaused ? "paused" : "running", Time.time, Application.platform));
            var gm = GameManager.Instance;
            // The detail lines read several singletons and are written only once GameManager
            // exists and GUIRoot reports it is initialised.
            if (gm != null && GUIRoot.Instance != null && GUIRoot.Instance.initialised)
            {
                var data = GameData.Instance;
                sb.AppendLine("game " + gm.CurrentState + " | gui " + GUIRoot.Instance.state + " | level " + GameManager.CurrentLevel + " | locked " + (GUIRoot.Instance.Locked ? "yes" : "no"));
                // ShowAds 1 shows as on and any other value as off.
                sb.AppendLine("coins " + ScoreManager.Instance.Coins + " | consent " + data.PlayerConsent + " | unlimited " + data.Unlimited + " | difficulty " + gm.Difficulty + " | ads " + (data.ShowAds == 1 ? "on" : "off") + " | rate " + data.RateState);
                sb.AppendLine("stars " + string.Join(" ", data.LevelStars) + " | best times " + string.Join(" ", data.LevelScores));
                var ads = Advertisements.Instance;
                sb.AppendLine("banner " + (ads.bannerShown ? "shown" : "hidden") + " | interstitials " + ads.interstitialsShown + " | rewarded videos " + ads.rewardedVideosShown + " | analytics hits " + GoogleUniversalAnalytics.Instance.hits.Count + " | joystick " + (GUIRoot.Instance._joy1.visible ? "shown " + GUIRoot.Instance._joy1.JoyAnchor : "hidden"));
                var playing = new List<string>();
                // Only playing sources are listed, with clip name, volume to two decimals and a
                // muted mark.
                foreach (var source in SoundManager.Instance.GetComponentsInChildren<AudioSource>())
                    if (source.isPlaying) playing.Add(source.clip.name + string.Format(CultureInfo.InvariantCulture, " {0:0.00}", source.volume) + (source.mute ? " muted" : string.Empty));
                sb.AppendLine("sounds playing: " + (playing.Count == 0 ? "none" : string.Join(", ", playing)));
            }
            foreach (var root in Engine.Roots()) Bodies(root, sb);
            if (LevelMain.Instance != null) Level(LevelMain.Instance.transform, sb);
            // These three lists appear only when non-empty.
            if (Application.OpenedUrls.Count > 0) sb.AppendLine("opened: " + string.Join(" ; ", Application.OpenedUrls));
            if (Application.EvaluatedScripts.Count > 0) sb.AppendLine("page scripts: " + string.Join(" ; ", Application.EvaluatedScripts));
            if (AndroidInAppPurchaseManager.Client.purchaseRequests.Count > 0) sb.AppendLine("purchases asked: " + string.Join(", ", AndroidInAppPurchaseManager.Client.purchaseRequests));
            if (GUIRoot.Instance != null)
            {
                sb.AppendLine("gui:");
                // The GUI tree starts at depth 1, so each top panel is indented two spaces.
                foreach (Transform child in GUIRoot.Instance.transform) Gui(child, 1, sb);
            }
            return sb.ToString().TrimEnd();
        }

        private static void Bodies(GameObject go, StringBuilder sb)
        {
            var rb = go.GetComponent<Rigidbody>();
            // A kinematic body such as the StartRing prefab's is not listed as a ball.
            if (go.activeInHierarchy && rb != null && !rb.isKinematic)
                sb.AppendLine("ball " + go.name + " at " + rb.position + " moving " + rb.velocity + (rb.constraints == RigidbodyConstraints.FreezeAll ? " frozen" : string.Empty));
            foreach (Transform child in go.transform) Bodies(child.gameObject, sb);
        }

        private static void Level(Transform t, StringBuilder sb)
        {
            // An inactive object ends the walk, so nothing below it is reported.
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var type in Mechanics)
                if (t.GetComponent(type) != null) sb.AppendLine("level " + type.Name + " " + t.name + ": " + Describe(t.gameObject));
            var theLock = t.GetComponent<Lock>();
            // The lock reads closed while its collider is enabled and open once it is disabled.
            if (theLock != null) sb.AppendLine("level Lock " + t.name + ": " + (theLock._coll.enabled ? "closed" : "open"));
            // Only direct children of a DiamondRoot count as gems; one whose own activeSelf is
            // false is reported as taken.
            if (t.GetComponent<DiamondRoot>() != null)
                foreach (Transform gem in t) sb.AppendLine("level gem " + gem.name + ": " + (gem.gameObject.activeSelf ? "shown" : "taken"));
            // Matches clones of the "circle" prefab, which Scenes gives a TweenScale; "growing"
            // shows while that tween is enabled.
            if (t.name == "circle(Clone)") sb.AppendLine("level glow at " + t.position + (t.GetComponent<TweenScale>().enabled ? " growing" : string.Empty));
            foreach (Transform child in t) Level(child, sb);
        }

        private static string Describe(GameObject go)
        {
            var c = go.GetComponent<Collider>();
            var parts = new List<string>();
            // With no collider and no playing tween the description is empty.
            if (c != null) parts.Add(!c.enabled ? "collider off" : c.isTrigger ? "trigger" : "solid");
            var tween = go.GetComponent<UITweener>();
            if (tween != null && tween.enabled) parts.Add("tween playing");
            return string.Join(", ", parts);
        }

        private static void Gui(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            // Inactive objects are left out together with their whole subtree.
            if (!go.activeInHierarchy) return;
            sb.Append(' ', depth * 2).Append(go.name);
            var label = go.GetComponent<UILabel>();
            // Line breaks in label text become spaces so each object stays on one line.
            if (label != null) sb.Append(" \"").Append(label.text.Replace("\n", " ")).Append('"');
            var widget = go.GetComponent<UIWidget>();
            if (widget != null && !widget.enabled) sb.Append(" (hidden)");
            var button = go.GetComponent<UIButton>();
            if (button != null && !button.isEnabled) sb.Append(" (disabled)");
            var toggle = go.GetComponent<UIToggle>();
            if (toggle != null) sb.Append(toggle.value ? " [on]" : " [off]");
            var texture = go.GetComponent<UITexture>();
            if (texture != null && texture.mainTexture != null) sb.Append(" texture ").Append(texture.mainTexture.name);
            var list = go.GetComponent<UITextList>();
            if (list != null && list.lines.Count > 0)
            {
                string text = list.lines[0].Replace("\n", " ");
                // A text list shows only its first line, cut at 80 characters with "..." added: a
                // 100-character line shows its first 80 then "...".
                sb.Append(" \"").Append(text.Length > 80 ? text.Substring(0, 80) + "..." : text).Append('"');
            }
            sb.AppendLine();
            foreach (Transform child in t) Gui(child, depth + 1, sb);
        }
    }
}
