using UnityEngine;

/// <summary>
/// A temporary change to a GUIStyle for one AdvancedLabel draw: Update applies it and keeps the
/// old value, Backup puts the old value back.
/// </summary>
public interface ILabelParameter
{
	void Update(GUIStyle style);
	void Backup(GUIStyle style);
}
