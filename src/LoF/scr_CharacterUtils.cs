/*
 * Converts between CharacterEnum values, their names and their integer indices, and caches a
 * character count taken from the enum.
 */
using System;
using LoF;
using UnityEngine;

namespace LoF {
public class scr_CharacterUtils : MonoBehaviour {
	private static int _QtyCharacters = 0;

	public static CharacterEnum CharacterFromString(string character){
		return (CharacterEnum)Enum.Parse(typeof(CharacterEnum), character);
	}
	public static string StringFromCharIdx(int idx){
		return ((CharacterEnum)idx).ToString();
	}
	public static int CharIdxFromString(string character){
		return (int)CharacterFromString(character);
	}
	public static int QtyCharacters(){
		// Zero means the count is not computed yet. The count is one less than the number of enum
		// values.
		if(_QtyCharacters ==0){
			_QtyCharacters = Enum.GetValues(typeof(CharacterEnum)).Length -1;
		}
		return _QtyCharacters;
	}
}
}
