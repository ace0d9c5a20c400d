// Stand-in for the NGUI interface package: the widgets, buttons, toggles, tweens, event
// delegates and the localisation table that the game's scripts use, plus UICamera.Click,
// which plays a touch on an object the way NGUI's camera does.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget
{
    public string spriteName = string.Empty;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class UITextList : MonoBehaviour
{
    public List<string> lines = new List<string>();
    public void Add(string text) { lines.Add(text); }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }
    public State state = State.Normal;
    /// <summary>
    /// Only stores the state and ignores instant. NGUI's UIButtonColor also tweens the widget to
    /// the colour of the new state.
    /// </summary>
    public void SetState(State state, bool instant) { this.state = state; }
}

public class UIButton : UIButtonColor
{
    private bool _isEnabled = true;
    public List<EventDelegate> onClick = new List<EventDelegate>();

    public bool isEnabled
    {
        get { return _isEnabled; }
        set { _isEnabled = value; SetState(value ? State.Normal : State.Disabled, true); }
    }
}

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggles on active objects.</summary>
    public static List<UIToggle> list = new List<UIToggle>();
    private bool _value;
    /// <summary>Turning one toggle of a group (not 0) on turns the group's others off.</summary>
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    public bool value
    {
        get { return _value; }
        set
        {
            if (_value == value) return;
            if (value && group != 0)
                foreach (UIToggle other in list.ToArray())
                    if (other != this && other.group == group) other.value = false;
            _value = value;
            EventDelegate.Execute(onChange);
        }
    }

    private void OnEnable() { list.Add(this); }
    private void OnDisable() { list.Remove(this); }
}

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public float tweenFactor;
    private int _direction = 1;

    public void ResetToBeginning() { tweenFactor = 0; Apply(0); }
    public void PlayForward() { _direction = 1; enabled = true; }

    private void Update()
    {
        tweenFactor = Mathf.Clamp(tweenFactor + _direction * Time.deltaTime / duration, 0, 1);
        Apply(tweenFactor);
        // Stops at the end and does nothing more. NGUI's tweener also honours a start delay and
        // loop and ping-pong styles, and calls its onFinished delegates.
        if (tweenFactor >= 1) enabled = false;
    }

    protected abstract void Apply(float factor);
    protected static Vector3 Lerp(Vector3 a, Vector3 b, float f) { return a + (b - a) * f; }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(float f) { transform.localPosition = Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;
    protected override void Apply(float f) { transform.localScale = Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    protected override void Apply(float f)
    {
        var w = GetComponent<UIWidget>();
        if (w != null) w.color.a = from + (to - from) * f;
    }
}

/// <summary>A method of a target script, with optional arguments, run by reflection.</summary>
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;
    public object[] arguments;

    public EventDelegate(MonoBehaviour target, string methodName, params object[] arguments)
    {
        this.target = target;
        this.methodName = methodName;
        this.arguments = arguments;
    }

    public void Execute()
    {
        if (!target) return;
        var types = new Type[arguments.Length];
        for (int i = 0; i < types.Length; i++) types[i] = arguments[i].GetType();
        var method = target.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, types, null);
        try { method.Invoke(target, arguments); }
        catch (System.Reflection.TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (var d in list.ToArray()) d.Execute();
    }
}

public static class UICamera
{
    /// <summary>A touch on an active object: OnPress(true), then its UIButton's delegates (only
    /// when it is enabled) or its UIToggle's change, then OnClick. False when its button is
    /// disabled.</summary>
    public static bool Click(GameObject go)
    {
        // Sends only the press. NGUI's camera also sends OnPress(false) when the touch lifts.
        // There, the button's and the toggle's own OnClick handlers run onClick and the toggle
        // change, rather than the camera doing so as here.
        go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        var button = go.GetComponent<UIButton>();
        if (button != null && button.isEnabled) EventDelegate.Execute(button.onClick);
        var toggle = go.GetComponent<UIToggle>();
        if (toggle != null && !(toggle.value && toggle.group != 0)) toggle.value = !toggle.value;
        go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        return button == null || button.isEnabled;
    }
}

/// <summary>The localisation table: Resources/Localization, CSV with a first row KEY,language...</summary>
public static class Localization
{
    private static Dictionary<string, string[]> table;
    private static string[] languages;
    private static int index;

    public static string language
    {
        get { Load(); return languages[index + 1]; }
        set { Load(); index = Math.Max(0, Array.IndexOf(languages, value) - 1); }
    }

    public static string Get(string key)
    {
        Load();
        string[] row;
        return table.TryGetValue(key, out row) && row.Length > index + 1 ? row[index + 1] : key;
    }

    private static void Load()
    {
        if (table != null) return;
        table = new Dictionary<string, string[]>();
        var asset = Resources.Load("Localization") as TextAsset;
        var rows = ParseCsv(asset == null ? "KEY,English" : asset.text);
        languages = rows[0];
        for (int i = 1; i < rows.Count; i++) table[rows[i][0]] = rows[i];
    }

    // Fields may be quoted; a quoted field may hold commas, doubled quotes and line breaks.
    private static List<string[]> ParseCsv(string text)
    {
        var rows = new List<string[]>();
        var row = new List<string>();
        var field = new StringBuilder();
        bool quoted = false;
        text = text.Replace("\r\n", "\n");
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (quoted)
            {
                if (c == '"' && i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else if (c == '"') quoted = false;
                else field.Append(c);
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
            else if (c == '\n')
            {
                row.Add(field.ToString());
                field.Clear();
                if (row.Count > 1 || row[0].Length > 0) rows.Add(row.ToArray());
                row = new List<string>();
            }
            else field.Append(c);
        }
        row.Add(field.ToString());
        if (row.Count > 1 || row[0].Length > 0) rows.Add(row.ToArray());
        return rows;
    }
}
