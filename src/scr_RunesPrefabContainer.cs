using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rune prefabs of a card table.
/// </summary>
public class scr_RunesPrefabContainer : MonoBehaviour
{
	public List<GameObject> runes = new List<GameObject>();
}
