/*
 * Portal trigger that launches the player avatar in a shadow-walk dash toward a landing point past
 * its destination. It can fire from the start if canBeTriggerAtStart is set, or later through
 * SetPlatFormActive. Once the dash finishes, it turns its effects off and then either starts the
 * next controls phase or switches the tutorial collider off. _AlreadyJump limits it to a single
 * jump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class scr_TutorialPortal : MonoBehaviour {

    public bool canBeTriggerAtStart;
    public Transform jumpDestination;
    public float delaiBeforeJump;
    public float jumpSpeed;
    /// <summary>
    /// Effect objects shown while the portal is usable and switched off after the jump.
    /// </summary>
    public List<GameObject> myFxToDesactivateList = new List<GameObject>();
    public bool activateNextPhaseAtLanding;
    Transform _Tr;
    private scr_Avatar m_AvaScr;
    private bool _AlreadyJump;
    private bool _CanBeTriggered;
    private Vector3 m_LandingPos;

    void Start () {
        _Tr = transform;
        m_AvaScr = scr_GOList.Instance.GetCurrentAvatarScript();

        _CanBeTriggered = canBeTriggerAtStart;

        // Effects start visible only if the portal can already be triggered.
        for (int i = 0; i < myFxToDesactivateList.Count; i++) {
            myFxToDesactivateList[i].SetActive(_CanBeTriggered);
        }

    }

    void OnTriggerEnter(Collider hit) {

        if (!_CanBeTriggered) {
            return;
        }

        if (_AlreadyJump) {
            return;
        }

        if (hit.CompareTag("Player")) {
            StartCoroutine(Jump());
        }
    }

    /// <summary>
    /// Enter fires only once, so a player already standing inside when the portal gets enabled is
    /// caught here on the following physics steps.
    /// </summary>
    void OnTriggerStay(Collider hit) {

        if (!_CanBeTriggered) {
            return;
        }

        if (_AlreadyJump) {
            return;
        }

        if (hit.CompareTag("Player")) {
            StartCoroutine(Jump());
        }

    }

    IEnumerator Jump() {

        Transform avaTransform = m_AvaScr.transform;

        // Set before the first yield, so StartCoroutine has already flipped it and later trigger
        // calls return. A portal with no destination is used up without jumping.
        _AlreadyJump = true;

        if (jumpDestination == null) {
            yield break;
        }

        scr_TutorialManager.Instance.HideHelpButton();

        // Character and inner boundary layers stop colliding during the dash so the avatar can
        // pass through; this is restored after the wait.
        Physics.IgnoreLayerCollision(LoF.Layer.Character, LoF.Layer.InnerBoundary, true);
        #region ShadowWalk Jump System
        Vector3 myEuler = m_AvaScr.tr.localEulerAngles;
        float dist = GetDistanceBetweenPortal();
        // Landing is the avatar position plus the portal's forward axis times the distance,
        // flattened to y 0. Example: portal at the origin, destination at (0,0,9), so dist is 10;
        // an avatar at (1,0,0) facing forward (0,0,1) lands at (1,0,10).
        m_LandingPos = avaTransform.position + _Tr.forward * dist;
        m_LandingPos.y = 0;
        // The avatar's target list is replaced with this one landing point.
        scr_UserInput.Instance.TargetList = new List<Vector3>();
        scr_UserInput.Instance.TargetList.Add(m_LandingPos);
        m_AvaScr.SetShadowWalk(true);
        m_AvaScr.ChangeAnimationState(LoF.avatarAnimationStateEnum.ShadowWalk);
        m_AvaScr.AddInvincibility(LoF.invincibility.ShadowWalk);
        m_AvaScr.ActivateShadowTrail(true);
        // Yaw is forced to 90 degrees during the dash, and the saved local angles are put back
        // after 0.6 seconds.
        m_AvaScr.tr.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        m_AvaScr.StartShadowWalk();
        yield return new WaitForSeconds(0.6f);
        m_AvaScr.tr.localEulerAngles = myEuler;

        #endregion
        for (int i = 0; i < myFxToDesactivateList.Count; i++) {
            myFxToDesactivateList[i].SetActive(false);
        }
        Physics.IgnoreLayerCollision(LoF.Layer.Character, LoF.Layer.InnerBoundary, false);
        if (activateNextPhaseAtLanding) {
            CallNextPhase();
        } else {
            scr_TutorialManager.Instance.SwitchCollider(false);
        }
    }

    float GetDistanceBetweenPortal() {
        // One unit past the portal-to-destination distance.
        return Vector3.Distance(_Tr.position, jumpDestination.position) + 1;
    }

    public void SetPlatFormActive(bool enable) {

        _CanBeTriggered = enable;

        for (int i = 0; i < myFxToDesactivateList.Count; i++) {
            myFxToDesactivateList[i].SetActive(true);
        }
    }
    void CallNextPhase() {
        scr_TutorialManager.Instance.StartNextPhase_ControlsPhase();
    }

}
