/*
 * Sets the sibling UILabel's text to the localized string for key, in upper case.
 */
using UnityEngine;

public class UILocalizeUpperCase : MonoBehaviour {
	
	public string key;
	
	void Start()
	{
		OnLocalize();
	}
	
	void OnLocalize()
	{
		GetComponent<UILabel>().text = Localization.Get(key).ToUpper();
	}
	void	Update()
	{}
}
