using UnityEngine;

public class SelfDestructScript : MonoBehaviour {

    public float dureeActive;
    private float Timer;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // The timer runs at the avatar's reverse-time ratio, so the object's lifetime follows any
        // slowdown of game time.
        float ratio = scr_GOList.Instance.GetCurrentAvatar().GetComponent<scr_Avatar>().GetReverseTimeRatio();
        Timer += Time.deltaTime * ratio;
        if (Timer > dureeActive)
        {
            SelfDestruct();
        }
    }

    public void SelfDestruct()
    {
        Destroy(this.gameObject);
    }
}
