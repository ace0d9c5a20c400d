using UnityEngine;

public static class Extensions
{
    public static void MoveLocalx(this Transform t, float x)
    {
        Vector3 pos = t.localPosition;
        pos.x += x;
        t.localPosition = pos;
    }

    public static void SetLocaly(this Transform t, float y)
    {
        Vector3 pos = t.localPosition;
        pos.y = y;
        t.localPosition = pos;
    }

    public static void SetLocalScale(this Transform t, Vector3 scale)
    {
        t.localScale = scale;
    }

    /// <summary>
    /// Sets the object and its direct children active or inactive; deeper children keep their
    /// own state.
    /// </summary>
    public static void SetAllActive(this GameObject go, bool active)
    {
        go.SetActive(active);
        foreach (Transform child in go.transform)
        {
            child.gameObject.SetActive(active);
        }
    }
}
