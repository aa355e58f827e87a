/*
 * World object subclass whose Awake, Start and Update only call the scr_WorldObject versions.
 */
using UnityEngine;

public class scr_DynamicAssets : scr_WorldObject {

    // Use this for initialization
    protected override void Awake () {
        base.Awake();
	}
	
	protected override void Start () {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
	}

}
