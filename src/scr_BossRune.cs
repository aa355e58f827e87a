/*
 * Reveals one part per boss rune found and animates the newest one. Start hides the parts past the
 * found count. DisplayNewPart shows the latest part with the spawning material, and Update swaps
 * the original material back after spawningDelay seconds.
 */
using UnityEngine;
using LoF;

public class scr_BossRune : MonoBehaviour {

    public GameObject       spawningFX;
    public bool             keepSpawningFX = false;
          
    public GameObject[]     bossRunePart;
    public float            spawningDelay = 1f;

    public Material         spawningMat;
    Material                _OriginalMat;

    float                   _SpawningTimer = 0;

    public float            scale = 2.5f;
    public Vector3          offset = new Vector3(0, 0, 0);

    Renderer newPartRenderer;
    // Use this for initialization
    void Start () {

        var renderers = GetComponentsInChildren<Renderer>();

        // That material comes from the first renderer under this object, and every revealed part
        // gets it back.
        _OriginalMat = renderers[0].material;

        int foundRunes = scr_GameManager.bossRuneFound;
        for (int i = 0; i < bossRunePart.Length; i++)
        {
            // With 2 runes found, parts 0 and 1 stay visible and all later parts are hidden.
            if (i > foundRunes - 1)
                bossRunePart[i].SetActive(false);
        }

    }
	
	// Update is called once per frame
	void Update () {

        if (_SpawningTimer > 0)
        {
            _SpawningTimer -= Time.deltaTime;

            if (_SpawningTimer <= 0)
            {
                newPartRenderer.material = _OriginalMat;

                if (!keepSpawningFX)
                    spawningFX.SetActive(false);
            }
        }
	}

    public void DisplayNewPart()
    {
        int foundRunes = scr_GameManager.bossRuneFound;

        if (foundRunes == 0) return;

        bossRunePart[foundRunes-1].SetActive(true);

        bossRunePart[foundRunes-1].GetComponent<Renderer>().material = spawningMat;

        _SpawningTimer = spawningDelay;
        newPartRenderer = bossRunePart[foundRunes-1].GetComponent<Renderer>();

        // The effect appears only with the final part; Update hides it after the delay unless
        // keepSpawningFX is set.
        if(foundRunes == bossRunePart.Length)
        {
            spawningFX.SetActive(true);
        }
    }
}
