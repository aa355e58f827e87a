/*
 * Each frame shows the video player's output texture on every material of the mesh. It falls back
 * to the default texture when there is no movie or no output yet. Enabling applies the mapping at
 * once, and disabling puts the default texture back.
 */
using UnityEngine;

public class scr_ActualVideoPlayerWindows : MonoBehaviour {

	public MeshRenderer mesh;
    public scr_VideoPlayerWindows videoPlayer;

    public Texture2D defaultTexture;

    void Update() {
        bool found = false;
        if (videoPlayer != null && videoPlayer.MovieInstance != null) {


            Texture t = videoPlayer.OutputTexture;
            if (t != null) {
                ApplyMapping(t, videoPlayer.MovieInstance.RequiresFlipY);
                found = true;
            }
        }
        if (!found) {
            ApplyMapping(defaultTexture, false);
        }
    }


    void ApplyMapping(Texture texture, bool requiresYFlip)
    {
        if (mesh != null && texture != null)
        {
            Vector2 textureScale = Vector2.one;
            Vector2 textureOffset = Vector2.zero;

            if (requiresYFlip)
            {
                // A scale of -1 with an offset of 1 maps v to 1 - v, which turns the image upside
                // down; for example, v = 0.25 samples at 0.75.
                textureScale = new Vector2(1f, -1f);
                textureOffset = (Vector2)(new Vector3(0f, 1f));
            }

            Material[] materials = mesh.materials;
            for (int i = 0; i < materials.Length; ++i)
            {
                materials[i].mainTexture = texture;
                materials[i].mainTextureScale = textureScale;
                materials[i].mainTextureOffset = textureOffset;
            }
        }
    }

    void OnEnable() {
        Update();
    }

    void OnDisable() {
        ApplyMapping(defaultTexture, false);
    }
}
