/*
 * Stores the sequential tile number that scr_GridHelper writes when building a grid.
 */
using UnityEngine;

public class scr_Hexagon : MonoBehaviour
{
	public int id;
}
