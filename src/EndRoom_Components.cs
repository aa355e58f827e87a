/*
 * Groups the end-of-room exit UI references, and each call to UpdateEndRoomButton sets the left
 * and right exit dummies to match the current room and the static pressed flags on scr_ExitBar's
 * sibling scr_ExitButton. The room's scr_Room component is cached and fetched again only when
 * scr_GOList reports a different room object. If there is no room, its end button is not
 * activated, the room is inactive, or the exit UI is flagged off, all six dummies are hidden.
 * Otherwise each side shows its active dummy while pressed and its idle dummy when released, each
 * gated on that side's button being active and enabled.
 */
using UnityEngine;
using System.Collections.Generic;

using LoF;

[System.Serializable]
public class EndRoom_Components
{
    public scr_ExitBar endRoom_ProgressBar;

    public scr_ExitButton leftExitButton;
    public scr_ExitButton rightExitButton;
    public scr_ExitButton bothExitButton;

    public GameObject exitContainer;

    public GameObject leftExit_Idle_Dummy;
    public GameObject leftExit_Active_Dummy;
    public GameObject leftExit_NotPressed_Dummy;

    public GameObject rightExit_Idle_Dummy;
    public GameObject rightExit_Active_Dummy;
    public GameObject rightExit_NotPressed_Dummy;

    public List<CharacetrExitFX> exitPrefabs = new List<CharacetrExitFX>();

    /// <summary>
    /// These auto-properties are not serialized by Unity, so they never appear in the inspector and
    /// hold only runtime values.
    /// </summary>
    public ExitButton_Parameters exitButtonParams { get; set; }

    public bool _ExitUIDesactivated { get; set; }

    public GameObject _LeftExit_Idle { get; set; }

    public GameObject _LeftExit_Active { get; set; }

    public GameObject _LeftExit_NotPressed { get; set; }

    public GameObject _RightExit_Idle { get; set; }

    public GameObject _RightExit_Active { get; set; }

    public GameObject _RightExit_NotPressed { get; set; }

    /// <summary>
    /// Last room object seen. It is compared by reference so that GetComponent runs only when the
    /// room changes.
    /// </summary>
    GameObject _CurrentRoom;

    scr_Room _CurrentRoomScr;

    public void UpdateEndRoomButton()
    {
        GameObject currentRoom = scr_GOList.Instance.GetCurrentRoom();

        if (currentRoom)
        {
            if (currentRoom != _CurrentRoom)
            {
                _CurrentRoom = currentRoom;
                _CurrentRoomScr = _CurrentRoom.GetComponent<scr_Room>();
            }
        }

        // Null checks come first, so short-circuiting skips the member reads on a missing room.
        // The activeSelf tests before each SetActive skip redundant calls when the dummies are
        // already off. The not-pressed dummies are only ever switched off here.
        if(!currentRoom || !_CurrentRoomScr || !_CurrentRoomScr.endButtonActivated || _ExitUIDesactivated || !_CurrentRoom.activeInHierarchy)
        {
            if (leftExit_Idle_Dummy.activeSelf || rightExit_Idle_Dummy.activeSelf)
            {
                leftExit_Idle_Dummy.SetActive(false);
                rightExit_Idle_Dummy.SetActive(false);
            }

            if (leftExit_Active_Dummy.activeSelf || rightExit_Active_Dummy.activeSelf)
            {
                leftExit_Active_Dummy.SetActive(false);
                rightExit_Active_Dummy.SetActive(false);
            }

            if (leftExit_NotPressed_Dummy.activeSelf || rightExit_NotPressed_Dummy.activeSelf)
            {
                leftExit_NotPressed_Dummy.SetActive(false);
                rightExit_NotPressed_Dummy.SetActive(false);
            }


            return;
        }

        if (_ExitUIDesactivated)
        {
            return;
        }

        // While the left button is pressed, idle is swapped for active once. The active dummy
        // lights only if leftExitButton is active and enabled, so a hidden button leaves both
        // dummies off.
        if (scr_ExitButton.leftPressed)
        {
            if (!leftExit_Active_Dummy.activeSelf)
            {
                leftExit_Idle_Dummy.SetActive(false);

                leftExit_Active_Dummy.SetActive(leftExitButton.isActiveAndEnabled);
            }        
        }
        else
        {
            // Idle is restored only when the pair differs from idle-on/active-off, so frames that
            // are already settled skip the SetActive calls.
            if (leftExit_Idle_Dummy.activeSelf == false || leftExit_Active_Dummy.activeSelf == true)
            {
                leftExit_Idle_Dummy.SetActive(leftExitButton.isActiveAndEnabled);

                leftExit_Active_Dummy.SetActive(false);
            }
        }

        // The right side mirrors the left, using rightPressed and rightExitButton.
        if (scr_ExitButton.rightPressed)
        {
            if (!rightExit_Active_Dummy.activeSelf)
            {
                rightExit_Idle_Dummy.SetActive(false);

                rightExit_Active_Dummy.SetActive(rightExitButton.isActiveAndEnabled);
            }

        }
        else
        {
            if (rightExit_Idle_Dummy.activeSelf == false || rightExit_Active_Dummy.activeSelf == true)
            {
                rightExit_Idle_Dummy.SetActive(rightExitButton.isActiveAndEnabled);

                rightExit_Active_Dummy.SetActive(false);

            }
        }
        
    }
}
