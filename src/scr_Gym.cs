using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class scr_Gym : scr_GameState
{
    public scr_Gym(int gymIndex)
    {
        name = "Gym";
        UIname = "Level";

        currentGlobalState = LoF.globalState.inGame;
        currentLevelState = LoF.inGameState.Gym;

        // Index 1 and 2 pick a scene; any other index loads nothing and keeps the current scene.
        switch (gymIndex)
        {
            case 1: //GymCenter 1
                SceneManager.LoadSceneAsync("GymCenter");
                break;

            case 2: //GymCenter2
                SceneManager.LoadSceneAsync("Cinema_01");
                break;

            default:
                break;
        }
    }

    public override void Start()
    {
        base.Start();

        // The state is not a MonoBehaviour, so the game manager runs the coroutine.
        scr_GameManager.Instance.StartCoroutine(SpawnAvatar());

        scr_PanelManager.Instance.GetOrAddPanel("Level");
        scr_PanelManager.Instance.UnhideGamePlayUIPanel(false);

        // We need 1 local avatar
        scr_Pooler.instance.EnsureMinimums(1, true);
    }
    
    public override bool UseControl()
    {
        return true;
    }

    public static IEnumerator SpawnAvatar()
    {
        // Wait for the scene to load
        yield return new WaitForSeconds(0.5F);

        // search for the spawn point
        Vector3 avaSpawnPoint = Vector3.zero;

        // first, find the gym center, which holds our avatar's spawn point
        GameObject gymObj = GameObject.Find("Gym_01");

        // If Gym_01 or its spawn point is missing, the avatar is placed at the world origin.
        if (gymObj != null)
        {
            wrp_SpawnPoint avatarSpawner = gymObj.GetComponentInChildren<wrp_SpawnPoint>();
            if (avatarSpawner != null)
            {
                // Height is forced to 0, so only the spawn point's X and Z are used.
                avaSpawnPoint = new Vector3(avatarSpawner.transform.position.x, 0, avatarSpawner.transform.position.z);
            }
        }

        //enable the character to be controlled
        scr_GOList.Instance.GetPlayerScript().EnableChar(true);

        //move the avatar to the spawn position
        scr_GOList.Instance.GetCurrentAvatarScript().tr.position = avaSpawnPoint;

        // assign the camera to follow the new avatar
        scr_GOList.Instance.GetCameraScript().SetForLevel();
    }
}
