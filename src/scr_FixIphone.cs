/*
 * At Start, adjusts a UI object for wider screens from the gap between the screen origin,
 * converted to NGUI units, and 1024. It either scales the object or pushes it sideways.
 */
using UnityEngine;
using LoF;

public class scr_FixIphone : MonoBehaviour
{
	public bool fixVideo;
	public bool fixIntroVideo;
    public bool reverse;

    private float GetScreenDiff()
    {
        return -Utils.ScreenPosToNGUI(new Vector2(0,0)).x - 1024f;
    }

    void Start ()
    {
		if(fixVideo)
			FixScale();
		else
			FixPosition();
    }

	private void FixScale()
	{
        // Example: if the origin converts to x = -1200, the gap is 176 and the scale grows by
        // 176/1024, about 17%.
        float ratio = 1 + GetScreenDiff() / 1024f;
		Vector3 newScale = transform.localScale * ratio;

		
			if(!fixIntroVideo) newScale.y = 1;
		

		transform.localScale = newScale;
	}

	private void FixPosition()
	{
        Vector3 move = new Vector3(GetScreenDiff(), 0,0);
        move = (UIRoot.list[0].transform.localToWorldMatrix * move) - (UIRoot.list[0].transform.localToWorldMatrix * Vector3.zero);

        // Objects left of world x 1000 move further left and the others further right; reverse
        // swaps the two sides.
        bool playerIsOnTheLeft = (transform.position.x < 1000);

        if (reverse)
        {
            playerIsOnTheLeft = !playerIsOnTheLeft;
        }

        transform.position = transform.position + (playerIsOnTheLeft ? -move : move);
    }
}
