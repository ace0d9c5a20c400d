/*
 * Reports trigger entry and exit to LevelMain.Resting. An optional collider starts disabled, is
 * enabled on each entry and disabled on each exit, and LevelMain swaps the ground handling to
 * match.
 */
using UnityEngine;

public class RestingHole : MonoBehaviour {

	public Collider _myRB;


	void Start () {
		if (_myRB != null) {
			_myRB.enabled = false;
		}

	}

	void OnTriggerEnter(Collider collider) {

		

		LevelMain.Instance.Resting (collider, true);

		if (_myRB != null) {

			_myRB.enabled = true;

			LevelMain.Instance.DeactivateGroundSmallRestHole(collider, _myRB);
		}

	}
	
	void OnTriggerExit(Collider coll) {

		LevelMain.Instance.Resting (coll, false);

		if (_myRB != null) {

			_myRB.enabled = false;

			LevelMain.Instance.ActivateGroundFromRestHole(coll);
		}
	}

	


}
