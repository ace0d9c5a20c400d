using UnityEngine;

/// <summary>
/// Pauses and resumes the game time; a paused game has a time scale of 0.
/// </summary>
public static class TimeManager
{
    public static bool TimeIsPaused
    {
        get { return Time.timeScale == 0f; }
    }

    public static void TimePaused(bool paused)
    {
        Time.timeScale = paused ? 0f : 1f;
    }
}
