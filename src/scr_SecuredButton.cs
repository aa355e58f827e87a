/*
 * Keeps one static lock flag shared by every subclass; SetLock ignores repeated locking, any
 * unlock clears it, and GetLock reads it.
 */
using UnityEngine;

public class scr_SecuredButton : MonoBehaviour {

    protected static bool m_IsLocked = false;

    #region Lock
    protected void SetLock(bool lockIt, scr_SecuredButton buttonScript)
    {
        if (m_IsLocked && lockIt)
            return;

        m_IsLocked = lockIt;
    }

    protected bool GetLock()
    {
        return m_IsLocked;
    }

    #endregion Lock
}
