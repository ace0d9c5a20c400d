using UnityEngine;
using UnityEngine.UI;

public class LegalText : MonoBehaviour
{
    public UITextList textList;

    // Use this for initialization
    void Start()
    {
        // The legal text is added once, when the list starts.
        string temp = SettingsManager.Instance.LegalText;
        textList.Add(temp);
    }

    public void OnSubmit()
    {
        
    }
}
