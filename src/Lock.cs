/*
 * Opens a lock once all its keys are collected. Start registers the lock with each child
 * KeyCollision, or destroys it when neither GameManager nor LevelMain enables keys. Each
 * IncreaseKeys call counts one key.
 */
using UnityEngine;


public class Lock : MonoBehaviour {

	KeyCollision[] _keys;

	int _keysCollected;
	int _keyCount;

	public TweenScale _tween;

	public Collider _coll;

	// Use this for initialization
	void Start () {
		if (GameManager.Instance.keys || LevelMain.Instance.keys) {
			_keys = GetComponentsInChildren<KeyCollision> ();
			foreach (KeyCollision key in _keys) {
				_keyCount++;
				key.RegisterLock (this);
			}
		} else {
			//destroy the lock
			Destroy (gameObject);
		}
	}

	public void Reset(){
		_keysCollected = 0;
		_tween.ResetToBeginning ();
		_tween.enabled = false;
		_coll.enabled = true;

		foreach (KeyCollision key in _keys) {
			key.Reset();
		}
	}

	public void IncreaseKeys(){
		_keysCollected ++;
		// Only the last key plays the unlock sound, spawns the poof at the tweened object, starts
		// the tween and disables the collider. With 3 keys, calls one and two only play the pickup
		// sound.
		if (_keysCollected == _keyCount) {
			SoundManager.Instance.EventCall("unlock",0.8f);
			
			GameObject go = CFX_SpawnSystem.GetNextObject (SettingsManager.Instance.magicPoof, true);
			go.transform.position = _tween.gameObject.transform.position;
			
			_tween.enabled = true;
			_coll.enabled = false;

		}else {
			SoundManager.Instance.EventCall("keypick",0.5f);
		}
	}
}
