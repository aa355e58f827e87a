/*
 * In edit mode, builds a grid of hexagon tiles under a new Grid object, sizeX columns by sizeY
 * rows, and numbers the tiles in order. The grid is removed on request or when this component is
 * destroyed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class scr_GridHelper : MonoBehaviour
{
	public GameObject emptyHexagon;
	public GameObject fullHexagon;
	public GameObject conflictHexagon;

	public int sizeX;
	public int sizeY;

	private GameObject _Grid;

	void Start ()
	{
		if(!Application.isPlaying)
			return;

		CreateGrid();
	}

	void OnDestroy()
	{
		if (_Grid)
			DestroyGrid();
	}

	public void CreateGrid()
	{
		if(Application.isPlaying)
			return;

		if(_Grid)
		{
			DestroyGrid();
		}

		_Grid = new GameObject("Grid");

		var id = 0;

		for(int x = 0; x < sizeX; x++)
		{
			for(int y = 0; y < sizeY; y++)
			{
				// Even columns shift by half a row, and ids run column by column. Example with
				// sizeY 4: x 1, y 2 gets id 6 and sits at (0.86605, 0, 2).
				var go = Instantiate(emptyHexagon, new Vector3(x * 0.86605f, 0f, y + ((x%2 == 0) ? 0.5f : 0f)), emptyHexagon.transform.rotation) as GameObject;
				go.transform.parent = _Grid.transform;
				var hex = go.GetComponentInChildren<scr_Hexagon>();
				hex.id = id;
				id++;
			}
		}
	}

	public void DestroyGrid()
	{
		if (_Grid)
		{
			DestroyImmediate(_Grid);
		}
	}
}
