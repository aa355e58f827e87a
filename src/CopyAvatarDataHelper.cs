/*
 * At Start, copies every public field value of the aeon avatar by reflection into the same-named
 * field of the rasimov avatar. Fields that exist on only one of them are left alone.
 */
using UnityEngine;
using System.Reflection;

public class CopyAvatarDataHelper : MonoBehaviour {

	public scr_Avatar_Aeon aeon;
	public scr_Avatar_Rasimov rasimov;

	void Start ()
	{
		{
			FieldInfo[] myFieldInfo;

			myFieldInfo = aeon.GetType().GetFields();
			FieldInfo[] rweFields = rasimov.GetType().GetFields();
		
			for(int i = 0; i < myFieldInfo.Length; i++)
			{
				if(myFieldInfo[i].IsPublic)
				{
					for(int j = 0; j < rweFields.Length; j++)
					{
						// Fields are matched by name only, so a same-named field of an
						// incompatible type makes SetValue throw.
						if(rweFields[j].Name == myFieldInfo[i].Name)
						{
							rweFields[j].SetValue(rasimov, myFieldInfo[i].GetValue(aeon));
						}
					}
				}
			}
		}
	}
	
	void Update () 
	{
		
	}
}
