/*
 * Level-select button for level myId. A LevelStars[myId] value of -1 marks a locked level: its
 * info label shows, and a click opens the preview. Any other value, or GameData.Unlimited of 1,
 * makes a click start the level. Start reads the status and spawns the info label. Update applies
 * the state once each time updateOnce is set, which UpdateGUI does after reloading the status.
 */
using UnityEngine;

public class Level_Button : MonoBehaviour
{
    private int _levelStatus;

    private UIButton _uiButton;

    public bool isOpen;

    private UILabel _info;

    /// <summary>
    /// Must be set to a valid LevelStars index before Start reads it.
    /// </summary>
    public int myId = -1;

    public bool updateOnce = true;

    private void Start()
    {
        _levelStatus = GameData.Instance.LevelStars[myId];
        _uiButton = GetComponent<UIButton>();
        var infoLabel = Instantiate(GUIRoot.Instance.info) as GameObject;
        infoLabel.transform.parent = transform;
        // Places the label 46 units below the button's centre in local space.
        infoLabel.transform.localPosition = new Vector3(0f, -46f, 0f);
        _info = infoLabel.GetComponent<UILabel>();
        if (_levelStatus == -1)
        {
            isOpen = false;
            _info.enabled = true;
        }
        else
        {
            _info.enabled = false;
            isOpen = true;
        }
    }

    private void Update()
    {
        if (updateOnce)
        {
            // Unlimited equal to 1 opens this button whatever its stored status.
            if (GameData.Instance.Unlimited == 1)
            {
                _uiButton.isEnabled = true;
                _info.enabled = false;
                isOpen = true;
            }
            else if (_levelStatus == -1)
            {
                // isEnabled is left unchanged here, so a locked button can still be clicked to
                // open its preview.
                isOpen = false;
                _info.enabled = true;
            }
            else
            {
                _uiButton.isEnabled = true;
                isOpen = true;
                _info.enabled = false;
            }
            updateOnce = false;
        }
    }

    /// <summary>
    /// Unlocks immediately from the current status without waiting for the next Update.
    /// </summary>
    private void OpenButton()
    {
        _levelStatus = GameData.Instance.LevelStars[myId];
        _uiButton.isEnabled = true;
        isOpen = true;
        _info.enabled = false;
    }

    private void UpdateGUI()
    {
        _levelStatus = GameData.Instance.LevelStars[myId];
        updateOnce = true;
    }

    public void OnClickExternal()
    {
        if (!GUIRoot.Instance.Locked)
        {
            if (isOpen)
            {
                GUIRoot.Instance.NewLevel(myId);
            }
            else
            {
                GUIRoot.Instance.OpenPreview(myId);
                // Records in GameManager which level was previewed.
                GameManager.LevelPreviewed = myId;
            }
        }
    }
}
