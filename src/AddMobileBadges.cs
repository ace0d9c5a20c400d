using UnityEngine;

/// <summary>
/// Spawns one store badge per entry in Main.Instance.StoreLinks, in a row beside this object.
/// </summary>
public class AddMobileBadges : MonoBehaviour
{
    private bool runOnce;

    private float[] _xPos;

    private void Start()
    {
        // Horizontal offsets for at most four badges (one per store key), in link order: left,
        // centre, right, then one further right.
        _xPos = new float[4];
        _xPos[0] = -0.6f;
        _xPos[1] = 0f;
        _xPos[2] = 0.6f;
        _xPos[3] = 1.2f;
    }

    private void Update()
    {
        // Polls every frame until the links exist, then builds the badges exactly once.
        if (Main.Instance.StoreLinks != null && !runOnce)
        {
            runOnce = true;
            var obj2 = Main.Instance.StoreLinks;
            var num = 0;
            foreach (var keyValuePair in obj2)
            {
                var text = string.Empty;
                switch (keyValuePair.Key)
                {
                    case "apple":
                        text = "Btn_Appstore";
                        break;
                    case "google":
                        text = "Btn_Playstore";
                        break;
                    case "win":
                        text = "Btn_Win";
                        break;
                    case "amazon":
                        text = "Btn_Amazon";
                        break;
                }
                // The prefab is loaded by the name picked from the link key.
                var gameObject = Instantiate(Resources.Load(text)) as GameObject;
                gameObject.name = text;
                gameObject.transform.parent = base.gameObject.transform.parent.transform;
                gameObject.transform.position = base.gameObject.transform.position + new Vector3(_xPos[num], 0f, -1f);
                gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                num++;
            }
        }
    }
}
