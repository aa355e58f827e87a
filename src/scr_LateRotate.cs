using UnityEngine;

public class scr_LateRotate : MonoBehaviour {
    //cette fonction sert à faire tourner un objet à postériori, juste avant le rendu d'image, pour avoir tout les scripts qui tourne avant et ça tourne juste avant le rendu d'image
    //utile quand 2 item ont un comportement qui dépend d'eux meme et du second, vu le problème d'ordre des scripts, cest utile
    //ex voir boss offense mode
    public string noteToProg;
    public LoF.Axe axe;

    public float rotationAngle;

    private Transform tr;

    void Awake()
    {
        tr = transform;
    }

    /// <summary>
    /// Spins rotationAngle degrees per second of game time around the chosen local axis. For
    /// example, 90 gives a quarter turn each second.
    /// </summary>
    void LateUpdate()
    {
        switch(axe)
        {
            case LoF.Axe.X:
                tr.Rotate( Vector3.right    ,  rotationAngle * Time.deltaTime );
                break;
            case LoF.Axe.Y:
                tr.Rotate( Vector3.up       ,  rotationAngle * Time.deltaTime );
                break;
            case LoF.Axe.Z:
                tr.Rotate( Vector3.forward  ,  rotationAngle * Time.deltaTime );
                break;

            default: break;
        }
    }
}
