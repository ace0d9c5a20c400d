/*
 * When enabled and Main has a new-games texture, spawns Btn_NewGames once at this object's
 * position under its parent. It puts the texture on the button's child UITexture and hands the
 * button to GUIRoot.
 */
using UnityEngine;

public class AddNewGamesButton : MonoBehaviour
{
    private bool runOnce;

    private float[] _xPos;

    private void Start()
    {
        _xPos = new float[3];
        _xPos[0] = -0.6f;
        _xPos[1] = 0f;
        _xPos[2] = 0.6f;
    }

    /// <summary>
    /// This check runs on each enable, so a texture that arrives later is used at the next enable,
    /// while runOnce prevents a second button.
    /// </summary>
    private void OnEnable()
    {
        if (Main.Instance.NewGamesTexture != null && !runOnce)
        {
            runOnce = true;
            var button = Instantiate(Resources.Load("Btn_NewGames")) as GameObject;
            button.transform.parent = transform.parent;
            button.transform.position = transform.position;
            button.transform.localScale = new Vector3(1f, 1f, 1f);
            var uitexture = button.GetComponentInChildren<UITexture>();
            uitexture.mainTexture = Main.Instance.NewGamesTexture;
            GUIRoot.Instance.SetNewGameButton(button);
        }
    }
}
