/*
 * Hides the texture at Awake and shows one picked at random from myLoadingScreen at Start; the
 * array needs at least one entry.
 */
using UnityEngine;

public class scr_RandomLoadingScreen : MonoBehaviour
{
    public Texture[] myLoadingScreen;
    UITexture myTextureComponent;

    void Awake ()
    {
        myTextureComponent = GetComponent<UITexture>();
        myTextureComponent.enabled = false;
    }

    void Start ()
    {
        myTextureComponent.mainTexture = myLoadingScreen[Random.Range(0, myLoadingScreen.Length)];
        myTextureComponent.enabled = true;
    }
}
