/*
 * Spawns boundary colliders around a floor tile. BuildBoundary probes the tile and its four
 * neighbours 2 units away. A cell with no ground below gets a boundary, and so does each side cell
 * where two rays, half a unit either side of its centre line, both miss ground. SpawnBoundary
 * skips a cell whose four corner rays all hit an existing boundary.
 */
using UnityEngine;

public class scr_Floor : MonoBehaviour
{
    public void BuildBoundary(GameObject boundaryRoot)
    {
        Vector3 pos = transform.position;
        BuildBoundaryAt(boundaryRoot, pos);
        pos = transform.position + new Vector3(2, 0, 0);
        BuildBoundaryAt(boundaryRoot, pos);
        pos = transform.position + new Vector3(-2, 0, 0);
        BuildBoundaryAt(boundaryRoot, pos);
        pos = transform.position + new Vector3(0, 0, 2);
        BuildBoundaryAt(boundaryRoot, pos);
        pos = transform.position + new Vector3(0, 0, -2);
        BuildBoundaryAt(boundaryRoot, pos);
    }

    private void BuildBoundaryAt(GameObject boundaryRoot, Vector3 pos)
    {
        int layerMask = 1 << LoF.Layer.Ground;
        Quaternion q = Quaternion.AngleAxis(90, Vector3.up);
        // Side probes sit 2 units out and 1 up, half a unit to each side; pos3 is that side's
        // cell, and all three turn a quarter each pass.
        Vector3 pos1 = new Vector3(2, 1, -0.5f);
        Vector3 pos2 = new Vector3(2, 1, 0.5f);
        Vector3 pos3 = new Vector3(2, 0, 0);

        if(!Physics.Raycast(pos + 5 * Vector3.up, -Vector3.up, 20, layerMask))
            SpawnBoundary(boundaryRoot, pos);

        for(int i = 0; i < 4; i++)
        {
            if(!Physics.Raycast(pos + pos1, -Vector3.up, 20, layerMask) && !Physics.Raycast(pos + pos2, -Vector3.up, 20, layerMask))
                SpawnBoundary(boundaryRoot, pos + pos3);
            if(i == 3)
                continue;
            pos1 = q * pos1;
            pos2 = q * pos2;
            pos3 = q * pos3;
        }
    }

    void SpawnBoundary(GameObject root, Vector3 pos)
    {
        int layerMask = 1 << LoF.Layer.InnerBoundary;
        layerMask = layerMask + (1 << LoF.Layer.OuterBoundary);
        // Only full cover skips a cell: a cell with one corner uncovered still gets a new
        // boundary.
        if(Physics.Raycast(pos + new Vector3(0.5f, 10, 0.5f), -Vector3.up, 20, layerMask) 
            && Physics.Raycast(pos + new Vector3(0.5f, 10, -0.5f), -Vector3.up, 20, layerMask)
            && Physics.Raycast(pos + new Vector3(-0.5f, 10, 0.5f), -Vector3.up, 20, layerMask)
            && Physics.Raycast(pos + new Vector3(-0.5f, 10, -0.5f), -Vector3.up, 20, layerMask))
        {
            return;
        }
        GameObject boundary = Instantiate(Resources.Load("Mdl_/Collision/Boundary"), pos, Quaternion.identity) as GameObject;
        boundary.name = "Boundary";
        boundary.transform.parent = root.transform;
    }
}
