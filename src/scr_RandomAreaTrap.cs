/*
 * Keeps this object at a fixed height under its original parent's position while its uniform scale
 * keeps easing toward random targets, and destroys the object once that parent is gone. Start
 * detaches it one level up the hierarchy; LateUpdate follows the parent, scales and times sound
 * pulses; ChooseNewScaleRange picks targets and plays a pulse on large enough growth, at most once
 * per delay.
 */
using UnityEngine;

public class scr_RandomAreaTrap : MonoBehaviour {

    public float scaleSpeed, minScale, maxScale, translationRatio;
    public float yHeigth;

	Transform tr;
	float _ScaleToReach, _Timer;

	GameObject _MyOwner;

    [Space(15)]
    public LoF_AudioItem audioItemForScalePulse;
    [Space(15)]
    public float minimumDelaiBetweenPulseSfx = 4;
    public float minimumScaleUpToFireSfx = 1f;
    bool m_CanPlayScaleUpSfx = false;
    float m_SfxTimer = 0f;
    
	// Use this for initialization
	void Start () {
		tr = transform; 
		_MyOwner = tr.parent.gameObject;
		// After reparenting, the parent's scale and rotation no longer apply; LateUpdate copies
		// its position by hand.
		tr.parent = tr.parent.parent;

		float i = Random.Range(minScale, maxScale);
		tr.localScale = new Vector3 (i,i,i);

		ChooseNewScaleRange ();
	}
	
	// Update is called once per frame
	void LateUpdate () {
		//Set new translation
        if (_MyOwner != null && !_MyOwner.Equals(null))
        {
            Vector3 t = _MyOwner.transform.position;
            t.y = yHeigth;
            tr.position = t;
        }
        else
            Destroy(gameObject);


		//Set new scale
		if (Mathf.Abs(tr.localScale.x - _ScaleToReach) < 0.1f) {
			ChooseNewScaleRange ();
		}

		//Interpolate
		float actualScale = tr.localScale.x;
		_Timer += Time.deltaTime * scaleSpeed;
		// Lerp starts from the current scale while _Timer grows, so the approach speeds up and
		// reaches the target when _Timer hits 1; within 0.1 a new target is chosen.
		float s = Mathf.Lerp (actualScale, _ScaleToReach, _Timer);
		tr.localScale = new Vector3 (s, s, s);

        if (!m_CanPlayScaleUpSfx)
        {
            m_SfxTimer += Time.deltaTime;

            if(m_SfxTimer > minimumDelaiBetweenPulseSfx)
            {
                m_SfxTimer = 0;
                m_CanPlayScaleUpSfx = true;
            }
        }
	}

	void ChooseNewScaleRange()
	{
		float r = Random.Range(minScale, maxScale);
		// With min 1 and max 2, draws of 1.5 and 1.2 give 1.8 before translationRatio is applied.
		r *= Random.Range(minScale, maxScale);
		_Timer = 0;

        // _ScaleToReach is 0 only before the first choice, so the first growth can sound right
        // away.
        if (_ScaleToReach == 0)
            m_CanPlayScaleUpSfx = true;

		_ScaleToReach = r * translationRatio;
		
        if(m_CanPlayScaleUpSfx)
        {
            if(tr.localScale.x < _ScaleToReach)
            {
                if(_ScaleToReach - tr.localScale.x > minimumScaleUpToFireSfx)
                {
                    LoF_AudioUtilities.PlaySFX(audioItemForScalePulse);
                    m_CanPlayScaleUpSfx = false;
                }
            }
        }
	}
}
