/*
 * Keeps this object at a fixed world offset from the talent tree's root as the root moves. Start
 * stores the object's position minus the root's position, and each Update puts the object at the
 * root's position plus that offset. It therefore follows the root's movement but not its rotation
 * or scale. Only the Passive, Basicattack and Mobility sections do this; any other section value
 * leaves the object alone in both methods.
 */
using UnityEngine;

public class scr_FollowerOrignalOffset : MonoBehaviour {
    public scr_TalentTree talentTreeScript;
    public TalentTree_SectionEnum mySectionTree;

    private Transform _Tr;

    private Vector3 _OffsetPos;

    void Start()
    {
        _Tr = transform;

        switch(mySectionTree)
        {
            case TalentTree_SectionEnum.Passive:
                // Example: with the root at (0,0,0) and the object at (2,1,0), the offset is
                // (2,1,0); if the root moves to (5,0,0), Update places the object at (7,1,0).
                _OffsetPos = _Tr.position - talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position;
                break;
            case TalentTree_SectionEnum.Basicattack:
                _OffsetPos = _Tr.position - talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position;
                break;
            case TalentTree_SectionEnum.Mobility:
                _OffsetPos = _Tr.position - talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position;
                break;
            default:
                break;
        }
    }

    void Update()
    {
        switch(mySectionTree)
        {
            case TalentTree_SectionEnum.Passive:
                _Tr.position = talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position + _OffsetPos;
                break;
            case TalentTree_SectionEnum.Basicattack:
                _Tr.position = talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position + _OffsetPos;
                break;
            case TalentTree_SectionEnum.Mobility:
                _Tr.position = talentTreeScript._Kit3D_Wrapper.treeRoot.transform.position + _OffsetPos;
                break;
            default:
                break;
        }
    }

}
