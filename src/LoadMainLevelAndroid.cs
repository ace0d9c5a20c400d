/*
 * Waits seven seconds after Start, then loads the scene named "Main" in place of this one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadMainLevelAndroid : MonoBehaviour 
{
	private bool _locked;
	
	void Start()
	{
		StartCoroutine(go());
	}
	
	private IEnumerator go()
	{
		yield return new WaitForSeconds(7);
		
		Application.LoadLevel("Main");	
	}
}
