/*
 * Sets up a trailer shot. Start removes the NextMissions panel, pauses controllers and locks the
 * cinematic camera onto this object. W fires the animator's Start trigger, A and D spin the
 * camera, and Escape destroys the object, whose OnDisable resumes controllers.
 */
using UnityEngine;

public class scr_TrailerNPC : MonoBehaviour
{
    private Animator _Animator;

    void Start()
    {
        scr_PanelManager.Instance.DeletePanel("NextMissions", true);

        _Animator = GetComponentInChildren<Animator>();
        scr_UserInput.Instance.PauseControllers();

        scr_CameraCinematic cameraScript = scr_GOList.Instance.cinematicCamera.GetComponentInChildren<scr_CameraCinematic>();
        cameraScript.FixTargetTo(gameObject);
    }

    void OnDisable()
    {
        scr_UserInput.Instance.ResumeControllers();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.W))
        {
            _Animator.SetTrigger("Start");
        }

        float rotVelocity = 0f;

        // Unscaled time keeps the rotation working while the game is paused. If both keys are
        // held, A wins because it is assigned last.
        if (Input.GetKey(KeyCode.D))
        {
            rotVelocity = -10 * Time.unscaledDeltaTime;
        }
        if (Input.GetKey(KeyCode.A))
        {
            rotVelocity = 10 * Time.unscaledDeltaTime;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Destroy(gameObject);
        }

        if(rotVelocity != 0f)
        {
             scr_CameraCinematic cameraScript = scr_GOList.Instance.cinematicCamera.GetComponentInChildren<scr_CameraCinematic>();
             cameraScript.autoRot += rotVelocity;
        }
    }
}
