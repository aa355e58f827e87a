/*
 * Shows the purchase state of one permanent buff. ToggleButtonActivation maps each BuffButtonState
 * to a setter. Bought and Locked hide the button and show the status label with the owned or
 * locked text. CanBuy and Poor keep the button visible, either enabled with its effect or greyed
 * out and disabled.
 */
using LoF;
using UnityEngine;

public class scr_PermBuffBuyButton : MonoBehaviour {

    public string locKeyOwned;
    public string locKeyLocked;
    public string locKeyUnlock;

    public UISprite icon;
    public UILabel labelLocked;
    public UILocalize lockedLabel;
    public UILabel labelCost;
    public GameObject buttonFX;

    UIButton _Button;

    /// <summary>
    /// _Button is set only here, so the CanBuy and Poor states need Start to have run first.
    /// </summary>
    void Start()
    {
        _Button = GetComponent<UIButton>();
        labelLocked.text = Localization.Get(locKeyUnlock);
    }

    public void ToggleButtonActivation(BuffButtonState state)
    {
        switch (state)
        {
            case BuffButtonState.Bought:
                SetBought();
                break;
            case BuffButtonState.CanBuy:
                SetCanBuy();
                break;
            case BuffButtonState.Locked:
                SetLocked();
                break;
            case BuffButtonState.Poor:
                SetPoor();
                break;
        }
    }

    void SetBought()
    {
        gameObject.SetActive(false);
        buttonFX.SetActive(false);
        labelLocked.gameObject.SetActive(true);
        labelLocked.text = Localization.Get(locKeyOwned);
    }

    void SetCanBuy()
    {
        gameObject.SetActive(true);
        buttonFX.SetActive(true);
        SwitchActiveSprite(true);
        labelLocked.gameObject.SetActive(false);
        labelLocked.text = Localization.Get(locKeyUnlock);
    }

    void SetLocked()
    {
        gameObject.SetActive(false);
        buttonFX.SetActive(false);
        labelLocked.gameObject.SetActive(true);
        labelLocked.text = Localization.Get(locKeyLocked);
    }

    void SetPoor()
    {
        gameObject.SetActive(true);
        buttonFX.SetActive(false);
        SwitchActiveSprite(false);
        labelLocked.gameObject.SetActive(false);
        labelLocked.text = Localization.Get(locKeyUnlock);
    }

    /// <summary>
    /// Disabling greys only the icon; the cost label keeps its current colour until an enabled
    /// state sets it back to white.
    /// </summary>
    void SwitchActiveSprite(bool isActive)
    {
        if(isActive)
        {
            _Button.isEnabled = true;
            icon.color = Color.white;
            labelCost.color = Color.white;
        }
        else
        {
            _Button.isEnabled = false;
            icon.color = Color.grey;
        }
    }
}
