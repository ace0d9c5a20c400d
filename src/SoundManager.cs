using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds: one AudioSource per clip, each named after the event that plays it.
/// The rolling clip loops and its volume follows the speed handed to PlayerMove. Kept across
/// scene loads.
/// </summary>
public class SoundManager : MonoBehaviour
{
    private static SoundManager _instance;

    public AudioClip[] clips;
    public string rollingClip = "roll";
    // The speed at which the rolling sound is at full volume.
    public float fullVolumeSpeed = 5f;

    private Dictionary<string, AudioSource> _sources = new Dictionary<string, AudioSource>();
    private List<AudioSource> _paused = new List<AudioSource>();
    private bool _mute;

    public static SoundManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }
            return _instance;
        }
    }

    public bool Mute
    {
        get { return _mute; }
        set
        {
            _mute = value;
            foreach (AudioSource source in _sources.Values)
            {
                source.mute = value;
            }
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    public void Init()
    {
        foreach (AudioClip clip in clips)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.clip = clip;
            source.loop = clip.name == rollingClip;
            source.mute = _mute;
            _sources[clip.name] = source;
        }
    }

    public void EventCall(string name, float delay = 0f)
    {
        AudioSource source;
        if (_sources.TryGetValue(name, out source))
        {
            source.PlayDelayed(delay);
        }
    }

    public void PlayerMove(float speed)
    {
        AudioSource source;
        if (!_sources.TryGetValue(rollingClip, out source))
        {
            return;
        }

        source.volume = Mathf.Clamp(speed / fullVolumeSpeed, 0f, 1f);
        if (source.volume <= 0f)
        {
            source.Stop();
        }
        else if (!source.isPlaying)
        {
            source.Play();
        }
    }

    void Update()
    {
        // Sounds hold while the game time is paused and go on when it runs again.
        if (TimeManager.TimeIsPaused)
        {
            foreach (AudioSource source in _sources.Values)
            {
                if (source.isPlaying)
                {
                    source.Pause();
                    _paused.Add(source);
                }
            }
        }
        else if (_paused.Count > 0)
        {
            foreach (AudioSource source in _paused)
            {
                source.UnPause();
            }
            _paused.Clear();
        }
    }

    public void Reset()
    {
        foreach (AudioSource source in _sources.Values)
        {
            source.Stop();
        }
    }

    public void ClearPaused()
    {
        _paused.Clear();
    }
}
