/*
 * Scrolls a UIScrollView while its button is held, with speed that ramps up and then decays. The
 * static _Reserved flag is shared by all scroll buttons. Once one is pressed, the others ignore
 * presses and stop scrolling until it is released. The button copies the scrollbar's alpha and is
 * enabled only when that alpha is exactly 1.
 */
using UnityEngine;

public class scr_ScrollButton: MonoBehaviour
{
	public bool positive;
	public float speed;
	public float addMomentum = 0.1f;
	public float sloMomentum = 0.01f;
	public UIScrollBar bar;
	public UIScrollView view;
	public GameObject sprite;
	
	private bool _Down;
	private float _ActualSpeed;
	private UISprite _MySprite;
	private UIButton _MyButton;
	public float _DebugActualSpeed;
	public int _DebugAtLeastOneIsDown;
	void Start()
	{
		_MySprite = GetComponentInChildren<UISprite>();
		_MyButton = GetComponentInChildren<UIButton>();
	}

	private static bool _Reserved=false;
	
	void OnClick()
	{
		LoF_AudioUtilities.PlaySFX(LoF_AudioManager.Instance.uiSFX.menuButton, false);
	}

	void OnPress(bool isDown)
	{
		// Only the button that took the reservation (its _Down is true) can release it.
		if (_Reserved && !_Down) {return;}
		if (sprite != null)
		{
			if (sprite.activeInHierarchy != isDown)
			{
				sprite.SetActive(isDown);
			}
		}
		_Down = isDown;
		_Reserved=isDown;
	}

	void Update()
	{
		if (_MyButton != null)
		{
			if (view.movement == UIScrollView.Movement.Horizontal && view.horizontalScrollBar != null)
			{
				this._MySprite.alpha = view.horizontalScrollBar.alpha;
			}
			else if (view.movement == UIScrollView.Movement.Vertical && view.verticalScrollBar != null)
			{
				this._MySprite.alpha = view.verticalScrollBar.alpha;
			}
			if (_MySprite.alpha != 1 && _MyButton.isEnabled)
			{
				_MyButton.isEnabled = false;
			}	
			else if (_MySprite.alpha == 1 && !_MyButton.isEnabled)
			{
				_MyButton.isEnabled = true;
			}
		}	

		if (_Reserved && !_Down){_ActualSpeed=0;return;}
		// The ramp is per frame: with speed 100 and addMomentum 0.1, full speed comes after 10
		// frames; with sloMomentum 0.01 it takes 100 frames to stop after release. The scroll
		// amount uses unscaled time, so it still moves when timeScale is 0.
		_ActualSpeed = _Down ? Mathf.Min(_ActualSpeed + addMomentum*speed, speed) : Mathf.Max(_ActualSpeed - sloMomentum*speed, 0.0f);
		if (_ActualSpeed > 0)
		{
			view.Scroll(_ActualSpeed * Time.unscaledDeltaTime * (!positive ? 1 : -1));

		}
	}
}
