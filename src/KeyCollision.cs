/*
 * A key that can be picked up once: the first trigger entry starts a scale tween, adds a key to
 * the registered lock and places a star effect at the key. Reset makes it collectable again.
 */
using UnityEngine;

public class KeyCollision : MonoBehaviour
{
    private Lock _myLock;
    private TweenScale _tween;

    private bool active = true;

    // Use this for initialization
    void Awake()
    {
        _tween = GetComponent<TweenScale>();
    }
	
    void OnTriggerEnter(Collider collider)
    {
        // RegisterLock must have been called before the first pickup, as _myLock is used without a
        // null check.
        if (active)
        {
            active = false;
            _tween.enabled = true;
            _myLock.IncreaseKeys();

            GameObject star = CFX_SpawnSystem.GetNextObject(SettingsManager.Instance.softStar, true);
            star.transform.position = transform.position;
        }
    }

    /// <summary>
    /// Rewinds the tween to its start and stops it, so the next entry plays it again.
    /// </summary>
    public void Reset()
    {
        active = true;
        _tween.ResetToBeginning();
        _tween.enabled = false;
    }

    public void RegisterLock(Lock aLock)
    {
        _myLock = aLock;
    }
}
