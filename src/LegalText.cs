/*
 * Fills a UI text list once at start with the legal text from the settings.
 */
using UnityEngine;
using UnityEngine.UI;

public class LegalText : MonoBehaviour
{
    public UITextList textList;

    // Use this for initialization
    void Start()
    {
        textList.Add(SettingsManager.Instance.LegalText);
    }

    public void OnSubmit()
    {
        
    }
}
