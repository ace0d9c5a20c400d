/*
 * On start, adds the localized policy text to the assigned text list.
 */
using UnityEngine;

public class PolicyText : MonoBehaviour {
	
	public UITextList textList;
	
	void Start (){

		textList.Add (SettingsManager.Instance.PolicyText);
	}
	
	
	public void OnSubmit (){
	}
	
}
