/*
 * Shows exactly one of three objects, for the normal, hover and pressed looks, starting on normal,
 * and switches between them on hover and press messages. Both handlers do nothing while a
 * controller is in use.
 */
using UnityEngine;
using UnityEngine.UI;

public class scr_SwapOnHover : MonoBehaviour {

    public GameObject onNormal;
    public GameObject onHover;
    public GameObject onPressed;

	// Use this for initialization
	void Start () {
        onPressed.SetActive(false);
        onHover.SetActive(false);
        onNormal.SetActive(true);
	}

	void Update()
	{
	}

	void OnHover(bool isOver)
	{
		if (scr_UserInput.Instance.usingController)
		{
			return;
		}
		if (isOver)
		{
			onHover.SetActive(true);
			onPressed.SetActive(false);
			onNormal.SetActive(false);
		}
		else
		{
			onHover.SetActive(false);
			onPressed.SetActive(false);
			onNormal.SetActive(true);
		}

	}

	void OnPress(bool isDown)
    {
        if (scr_UserInput.Instance.usingController)
        {
            return;
        }

        if (isDown)
        {
            onHover.SetActive(false);
			onNormal.SetActive(false);
			onPressed.SetActive(true);
        }
        else
        {
            // Releasing goes back to normal, not hover, even if the pointer is still over the
            // object.
            onHover.SetActive(false);
			onNormal.SetActive(true);
            onPressed.SetActive(false);
        }
    }
}
