/*
 * Shows a particle effect container after a delay and can hide it again after a second delay.
 * Start waits one frame, hides the container and applies the loop setting to every child particle
 * system. It then starts the show timer and, when disableAfterXTimes is set, the hide timer, both
 * counted from that moment. OnDisable stops the timers, so an early disable leaves the container
 * hidden.
 */
using UnityEngine;
using System.Collections;

public class scr_HelpButton_FXInterest : MonoBehaviour
{
    public GameObject fxContainer;
    public float delaiBeforeStart = 0;

    public bool loop = false;

    public bool disableAfterXTimes = false;
    public float delaiBeforeDisable;
    ParticleSystem[] m_ParticlesFX;

    IEnumerator Start()
    {
        yield return gameObject.activeSelf;

        m_ParticlesFX = fxContainer.GetComponentsInChildren<ParticleSystem>();

        fxContainer.SetActive(false);

        StartCoroutine("DelayedStart");

        for (int i = 0; i < m_ParticlesFX.Length; ++i)
        {
            m_ParticlesFX[i].loop = loop;
        }

        if(disableAfterXTimes == true)
        {
            StartCoroutine("DisableFX");
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator DelayedStart()
    {
        yield return new WaitForSeconds(delaiBeforeStart);
        fxContainer.SetActive(true);
    }

    IEnumerator DisableFX()
    {
        yield return new WaitForSeconds(delaiBeforeDisable);
        fxContainer.SetActive(false);
    }
}
