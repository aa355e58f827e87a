/*
 * Stores a scenery object's resource path, name and placement, and spawns it on demand.
 * Instantiate loads the asset through the resource manager, places it at the stored position and
 * rotation, then applies the stored scale.
 */
using LoF;
using UnityEngine;

public struct ToLoad
{
    public string name;
    public string path;
    public Vector3 pos;
    public Quaternion rot;
    public Vector3 scl;

    public ToLoad(string loadName, string loadPath, Vector3 position, Vector3 rotation, Vector3 scale)
    {
        this.name = loadName;
        this.path = loadPath;
        this.pos = position;
        // Rotation arrives as Euler angles and is converted to a quaternion once, here.
        this.rot = Quaternion.Euler(rotation);
        this.scl = scale;
    }

    public GameObject Instantiate()
    {
        GameObject scenery =
            Object.Instantiate(scr_ResourceManager.Instance.GetSceneryFromRes(path, name), pos, rot) as GameObject;
        // The cast gives null when the loaded asset is not a GameObject. The caller then gets null
        // after the error is logged.
        if (scenery == null || scenery.Equals(null))
        {
            Debug.LogError("ERROR 72 : Static mesh is NULL! - " + path);
            return null;
        }
        scenery.transform.localScale = scl;
        return scenery;
    }
}
