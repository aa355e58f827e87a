using LoF;
using UnityEngine;

public class scr_InGameGlyphButton : MonoBehaviour {
    #region MonoBehaviour
    /// <summary>
    /// No behaviour yet; both callbacks are empty.
    /// </summary>
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    #endregion MonoBehaviour
}
