/*
 * Plays or stops one LoF_AudioItem in response to Unity lifecycle messages, each chosen by its own
 * flag, and offers public hooks for events and clicks. A timer can also stop the sound once after
 * duration seconds of scaled time.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class scr_PlayAndKillAudioItem : MonoBehaviour {
    public bool playOnAwake;
    public bool playOnStart;
    public bool playOnEnable;
    public bool playOnDisable;
    public bool playOnDestroy;
    public bool playOnClick;
    public bool stopOnDisable;
    public bool stopSfxOnDextroy;
    public bool stopSfxByTimer;

    public float duration;

    private float m_Timer;

    private bool m_OverTimer;

    public LoF_AudioItem audioItem;

    void Awake()
    {
        if (playOnAwake)
            LoF_AudioUtilities.PlaySFX(audioItem);
    }
    
    void Start()
    {
        if (playOnStart)
            LoF_AudioUtilities.PlaySFX(audioItem);
    }

    void OnEnable()
    {
        if (playOnEnable)
            LoF_AudioUtilities.PlaySFX(audioItem);
    }

    void OnDisable()
    {
        if (playOnDisable)
            LoF_AudioUtilities.PlaySFX(audioItem);

        // When both disable flags are set, the sound is started and then stopped in the same call.
        if (stopOnDisable)
            LoF_AudioUtilities.StopSFX(audioItem);
    }

    void OnDestroy()
    {
        if (playOnDestroy)
            LoF_AudioUtilities.PlaySFX(audioItem);

        if (stopSfxOnDextroy)
            LoF_AudioUtilities.StopSFX(audioItem);
    }

	// Update is called once per frame
	void Update () {
	    // The timer starts with the first Update and is never reset, so the timed stop happens at
	    // most once per component, even across disable and enable. Example: with duration 2, the
	    // sound stops in the first frame where the summed deltaTime exceeds 2.
	    if (stopSfxByTimer && !m_OverTimer)
        {
            m_Timer += Time.deltaTime;

            if (m_Timer > duration)
            {
                LoF_AudioUtilities.StopSFX(audioItem);
                m_OverTimer = true;
            }
        }
	}

    void OnTriggerEnter(Collider other)
    {

    }

    void OnTriggerExit(Collider other)
    {

    }

    void OnCollisionEnter(Collision hit)
    {

    }

    void OnCollisionExit(Collision hit)
    {

    }

    /// <summary>
    /// Unlike OnClick, these hooks act whatever the play flags are set to.
    /// </summary>
    public void PlayOnEvent()
    {
        LoF_AudioUtilities.PlaySFX(audioItem);
    }

    public void StopOnEvent()
    {
        LoF_AudioUtilities.StopSFX(audioItem);
    }

    public void OnClick()
    {
        if (playOnClick)
            LoF_AudioUtilities.PlaySFX(audioItem);
    }
}
