/*
 * Drives one on-screen exit hand at the end of a room; the avatar teleports out only while both
 * hands are held. Input from the keyboard, a Rewired controller (ProcessKeyboard) or touch and
 * mouse presses (OnPress) lands in the static leftPressed and rightPressed flags. Every instance
 * shares these flags, so a left and a right instance see each other's state. FixedUpdate reads the
 * flags each physics step to pause the avatar's controls, start or reset the teleport animation
 * and switch the hand and not-pressed effects. UpdateVisuals decides which instances stay active
 * for the current input device.
 */
using UnityEngine;
using LoF;
using Rewired;

public class scr_ExitButton : MonoBehaviour {

    public controllerType side;
    public scr_PanelLevel levelPanel;

    public UILabel keyLabel;

    public UISprite fillSprite;
    public UISprite bgSprite;
    public GameObject startGlow;
    public GameObject stickSprite;

    public TweenScale scaleTweener;

    /// <summary>
    /// These flags are static, so they outlive any single instance; OnDisable clears them and
    /// removes the hand effects they started.
    /// </summary>
    public static bool leftPressed { get; private set; }
    public static bool rightPressed { get; private set; }

    /// <summary>
    /// This flag is per instance and lets the teleport animation start once per two-handed hold,
    /// not on every physics step.
    /// </summary>
    bool _AvatarAnimationStarted = false;
    bool _IsMobile = false;

    /// <summary>
    /// These record which input mode UpdateVisuals last set up; FixedUpdate compares them with the
    /// live device to know when to refresh.
    /// </summary>
    bool _ForIOS = false;
    bool _ForKeyboard = false;
    bool _ForController = false;

    void OnDisable()
    {
        // Destroys teleporters FX
        if (leftPressed)
            scr_GOList.Instance.GetCurrentAvatarScript().DestroyTeleportationFX(controllerType.Left);

        if (rightPressed)
            scr_GOList.Instance.GetCurrentAvatarScript().DestroyTeleportationFX(controllerType.Right);

        leftPressed = false;
        rightPressed = false;

        _AvatarAnimationStarted = false;
    }

    void Start()
    {
        // Registers with the panel manager and then deactivates itself, so the button only shows
        // when other code enables it.
        scr_PanelManager.Instance.exitUI.Add(gameObject);

        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WP8Player)
            _IsMobile = true;

        if (scr_GameManager.Instance.buildType == LoF.buildTypeEnum.Demo)
        {
            if (scr_GameManager.Instance.demoSettings.hideEndButton == true)
                keyLabel.transform.parent.gameObject.SetActive(false);
        }

        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        UpdateVisuals();
    }

    //only alphanumerical keys please
    bool IsAlphanumericKey(KeyCode key)
    {
        if (
            key <= KeyCode.Slash ||
            ((key >= KeyCode.Delete && key <= KeyCode.PageDown) || ((key >= KeyCode.Colon && key <= KeyCode.BackQuote) ||
            (key >= KeyCode.Numlock))))
            return false;
        else
            return true;
    }

    void FixedUpdate()
    {
        // Get Controller input modifications
        if (!_ForIOS)
        {
            // Refreshes the visuals when the device in use no longer matches the mode last set up,
            // for example a controller layout while the player is now typing.
            if (_ForController && !scr_UserInput.Instance.usingController || _ForKeyboard && scr_UserInput.Instance.usingController)
            {
                UpdateVisuals();
            }
        }


        //Destroy effect if ded.
        if (scr_GOList.Instance.GetCurrentAvatarScript().GetDeath() == true)
        {
            // A dead avatar drops both hand effects, gets the death animation state and closes the
            // end button; returning here skips input reading for this step.
            if (leftPressed)
                scr_GOList.Instance.GetCurrentAvatarScript().DestroyTeleportationFX(controllerType.Left);

            if(rightPressed)
                scr_GOList.Instance.GetCurrentAvatarScript().DestroyTeleportationFX(controllerType.Right);

            _AvatarAnimationStarted = false;
            scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Death, false);
            scr_Room currentRoom = scr_GOList.Instance.GetCurrentRoomScript();
            currentRoom.UnactivateEndbutton(false);
          
            return;
        }
        else
        {
            ProcessKeyboard();
        }

        // Avatar controls stay paused while either hand is held and resume as soon as neither is.
        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls((leftPressed == true || rightPressed == true), false);

        if (leftPressed == true && rightPressed == true)
        {
            // With both hands held the idle scale pulse stops, and on the first step of this hold
            // the powers are reset and the teleport animation begins.
            if (scaleTweener != null)
                scaleTweener.enabled = false;

            if(_AvatarAnimationStarted == false)
            {
                _AvatarAnimationStarted = true;
                scr_GOList.Instance.GetCurrentAvatarScript().ResetPowers();
                
                scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(true, false);

                scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Teleport, false);
            }
        }
        else 
        {
            // With fewer than two hands held, a single held hand cancels any touch target, and an
            // animation that had started is reset, so letting go aborts the teleport.
            if(leftPressed ||rightPressed )
            {
                scr_GOList.Instance.GetCurrentAvatarScript().CancelTouchTarget();
            }

            if(_AvatarAnimationStarted == true)
            {
                _AvatarAnimationStarted = false;
                scr_GOList.Instance.GetCurrentAvatarScript().ChangeAnimationState(avatarAnimationStateEnum.Reset, false);
            }

            if (scaleTweener != null)
                scaleTweener.enabled = true;
        }

        // This side counts as pressed by its own flag, and a Both instance reads rightPressed; the
        // ternary below also picks the right-side dummy for any side other than Left.
        if ((side == controllerType.Left && leftPressed) || ((side == controllerType.Right || side == controllerType.Both) && rightPressed))
        {
            scr_GOList.Instance.GetCurrentAvatarScript().ActiveTeleportationHandFX(side);

            if (side == controllerType.Left ? levelPanel.endRoomComponents.leftExit_NotPressed_Dummy.activeSelf : levelPanel.endRoomComponents.rightExit_NotPressed_Dummy.activeSelf)
            {
                levelPanel.ActiveNotPressedFX(side, false);
            }
        }
        else
        {
            scr_GOList.Instance.GetCurrentAvatarScript().DestroyTeleportationFX(side);

            // When only the opposite hand is held, this side shows its not-pressed effect to
            // prompt the player; the switch returns early when that effect is already on.
            if ((side == controllerType.Left && rightPressed) || ((side == controllerType.Right) && leftPressed) )
            {
                switch(side)
                {
                    case controllerType.Left:
                        if(levelPanel.endRoomComponents.leftExit_NotPressed_Dummy.activeSelf)
                            return;
                        break;
                    case controllerType.Right:
                        if (levelPanel.endRoomComponents.rightExit_NotPressed_Dummy.activeSelf)
                            return;
                        break;
                }

                if (side == controllerType.Left ? !levelPanel.endRoomComponents.leftExit_NotPressed_Dummy.activeSelf : !levelPanel.endRoomComponents.rightExit_NotPressed_Dummy.activeSelf)
                {
                    levelPanel.ActiveNotPressedFX(side, true);
                }
            }
            else if (side == controllerType.Left ? levelPanel.endRoomComponents.leftExit_NotPressed_Dummy.activeSelf : levelPanel.endRoomComponents.rightExit_NotPressed_Dummy.activeSelf)
            {
                levelPanel.ActiveNotPressedFX(side, false);
            }
        }
    }

    void ProcessKeyboard()
    {
        // Hard-to-kill mode and mobile platforms skip polling, so the flags keep whatever OnPress
        // last set.
        if(scr_GOList.Instance.GetCurrentAvatarScript().isInHardToKillMode)
            return;

        if (_IsMobile == true)
            return;

        // Rewired player 0 supplies the controller buttons; the null checks keep keyboard polling
        // working if no player is returned.
        Player player = ReInput.players.GetPlayer(0);

        switch (side)
        {
            case controllerType.Left:
                leftPressed = scr_InputManager.GetKey("Exit Button Left") || (player != null && player.GetButton("Exit Button Left"));

                // The stick hint shows only while a controller is in use and this hand is not
                // held.
                stickSprite.SetActive(scr_UserInput.Instance.usingController && !leftPressed);

                // Get keyboard inputs
                keyLabel.gameObject.SetActive(!scr_UserInput.Instance.usingController);
                break;

            case controllerType.Right:
                rightPressed = scr_InputManager.GetKey("Exit Button Right") || (player != null && player.GetButton("Exit Button Right"));

                stickSprite.SetActive(scr_UserInput.Instance.usingController && !rightPressed);

                // Get keyboard inputs
                keyLabel.gameObject.SetActive(!scr_UserInput.Instance.usingController);
                break;

            // Both flags are read from the same right-side binding, so one held input counts as
            // both hands.
            case controllerType.Both:
                rightPressed = scr_InputManager.GetKey("Exit Button Right") || (player != null && player.GetButton("Exit Button Right"));
                leftPressed = scr_InputManager.GetKey("Exit Button Right") || (player != null && player.GetButton("Exit Button Right"));

                // Get keyboard inputs
                keyLabel.gameObject.SetActive(!scr_UserInput.Instance.usingController);
                break;
        }
    }

    void UpdateVisuals()
    {
        // Any side other than Left, Both included, takes the right binding's primary key.
        KeyCode key = (side == controllerType.Left) ? scr_InputManager.controls["Exit Button Left"].primary : scr_InputManager.controls["Exit Button Right"].primary;

        // With a controller, only the Both instance stays active and shows the stick sprite;
        // single-side instances deactivate themselves.
        if(scr_UserInput.Instance.usingController)
        {
            levelPanel.endRoomComponents.exitContainer.SetActive(false);

            _ForController = true;

            //do we need to use the controller?
            if (side == controllerType.Both)
            {
                gameObject.SetActive(true);
                stickSprite.SetActive(true);
                keyLabel.gameObject.SetActive(false);
                UpdateSprites();
            }
            else
            {
                gameObject.SetActive(false);
            }

        }
        else  if (scr_PerformanceManager.instance.BehaveLikeIOS == false)
        {
            // With a keyboard and no iOS-like behaviour, only the Both instance stays active too,
            // and it shows the bound key instead of the stick.
            levelPanel.endRoomComponents.exitContainer.SetActive(false);

            _ForKeyboard = true;

            //do we need to use keyboard? only if no mouse support. Does any game on iOS have mouse support?
            if (side == controllerType.Both)
            {
                gameObject.SetActive(true);
                stickSprite.SetActive(false);
                // The label line below turns the number-row codes 48 to 57 (Alpha0 to Alpha9) into
                // bare digits, so Alpha3 (value 51) shows as "3"; other keys show their enum name.
                keyLabel.gameObject.SetActive(true);

                // Set text of key
                keyLabel.text = ((int)key >= 48 && (int)key <= 57) ? ((int)key - 48).ToString() : key.ToString();
                UpdateSprites();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            // iOS-like mode flips the layout: the single-side buttons stay active, the Both
            // instance hides and the exit container appears. _ForIOS also stops FixedUpdate's
            // device checks.
            _ForIOS = true;

            gameObject.SetActive(side != controllerType.Both);
            levelPanel.endRoomComponents.exitContainer.SetActive(true);
        }
    }

    void UpdateSprites()
    {
        fillSprite.fillAmount = 0.0f;
    }

    /// <summary>
    /// This press callback for touch and mouse writes the same static flags that ProcessKeyboard
    /// polls; it is ignored in hard-to-kill mode.
    /// </summary>
    void OnPress(bool pressed)
    {
        if(scr_GOList.Instance.GetCurrentAvatarScript().isInHardToKillMode)
            return;

        switch (side)
        {
            case controllerType.Left:
                leftPressed = pressed;
                break;
            case controllerType.Right:
                rightPressed = pressed;
                break;
            case controllerType.Both:
                leftPressed = pressed;
                rightPressed = pressed;
                break;
        }
    }

    private void LockControlsSecurity(bool enable)
    {
        scr_GOList.Instance.GetCurrentAvatarScript().PauseControls(enable, false);
    }
}
