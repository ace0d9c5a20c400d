// Stand-in for the effects package's spawn pool: CFX_SpawnSystem hands out a new copy of a prefab.
using UnityEngine;

public static class CFX_SpawnSystem
{
    public static GameObject GetNextObject(GameObject sourceObj, bool activateObject = true)
    {
        var go = (GameObject)Object.Instantiate(sourceObj);
        go.SetActive(activateObject);
        return go;
    }
}
