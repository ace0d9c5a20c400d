/*
 * Waits until Main.Instance.StoreLinks is non-null, then spawns one badge prefab per store link a
 * single time. Each badge is placed beside this object under the same parent. The store key picks
 * the prefab name, and the link's place in iteration order picks the x offset from _xPos.
 */
using UnityEngine;

public class AddMobileBadges : MonoBehaviour
{
    /// <summary>
    /// Set on the first frame StoreLinks exists, so the badges are never spawned twice.
    /// </summary>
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
        if (Main.Instance.StoreLinks != null && !runOnce)
        {
            runOnce = true;
            var badgeIndex = 0;
            foreach (var storeLink in Main.Instance.StoreLinks)
            {
                var prefabName = string.Empty;
                // Keys other than these four leave prefabName empty when it is passed to
                // Resources.Load.
                switch (storeLink.Key)
                {
                    case "apple":
                        prefabName = "Btn_Appstore";
                        break;
                    case "google":
                        prefabName = "Btn_Playstore";
                        break;
                    case "win":
                        prefabName = "Btn_Win";
                        break;
                    case "amazon":
                        prefabName = "Btn_Amazon";
                        break;
                }
                var badge = Instantiate(Resources.Load(prefabName)) as GameObject;
                badge.name = prefabName;
                badge.transform.parent = transform.parent;
                // For example, the third link uses _xPos[2], so it sits 0.6 to the right of this
                // object at z minus 1.
                badge.transform.position = transform.position + new Vector3(_xPos[badgeIndex], 0f, -1f);
                badge.transform.localScale = new Vector3(1f, 1f, 1f);
                badgeIndex++;
            }
        }
    }
}
