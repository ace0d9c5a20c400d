/*
 * Shows a loading screen: on Start it caches the SettingsManager instance and runs a coroutine
 * that waits three seconds, then replaces the current scene with the scene named "Main".
 */
using UnityEngine;
using System.Collections;

public class LoadMainLevel : MonoBehaviour 
{
	private bool _locked;
	
	private SettingsManager _settingsManager;
	
	void Start()
	{
		_settingsManager = SettingsManager.Instance;
		
		StartCoroutine(go());
	}
	
	private IEnumerator GetInterstitialNetwork()
    {
  		string url = "http://www.ads-config.example/services/mobile/labyrinthone_interstitials.txt";
		 
		WWW Request = new WWW(url);
    	
		yield return Request;
		
        string t_provider = Request.text;
        
        if (Request.error != null)
        {
            Debug.Log("Request " + Request.error);
        }else
		{
			_settingsManager.InterstitialNetwork = t_provider;
		
            Debug.Log("GetInterstitialNetwork " + t_provider);
        }  
		
		StartCoroutine(go());
    }
	
	/// <summary>
	/// Three seconds of WaitForSeconds, which follows Time.timeScale, then Continue.
	/// </summary>
	private IEnumerator go()
	{
		yield return new WaitForSeconds(3f);
		
		Continue();
	
	}
	
	private void Continue()
	{
		Application.LoadLevel("Main");
	}
	
}
