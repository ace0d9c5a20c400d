/*
 * Reports each trigger entry and exit to LevelMain.Resting.
 */
using UnityEngine;

public class Resting : MonoBehaviour {



	void OnTriggerEnter(Collider coll) {

		LevelMain.Instance.Resting (coll, true);

	}

	void OnTriggerExit(Collider coll) {

		LevelMain.Instance.Resting (coll, false);

	}

}
