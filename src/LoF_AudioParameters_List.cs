using System.Collections.Generic;

/// <summary>
/// FMOD parameters held by LoF_AudioManager, each on its own event instance.
/// </summary>
[System.Serializable]
public class LoF_AudioParameters_List
{
	public List<LoF_AudioParameter> parametersList = new List<LoF_AudioParameter>();

	public void Init()
	{
		Process();
	}

	/// <summary>
	/// Creates the instance of every parameter that has none or whose instance was released, so a
	/// parameter comes back at its starting value.
	/// </summary>
	public void Process()
	{
		for (int i = 0; i < parametersList.Count; i++)
		{
			LoF_AudioParameter parameter = parametersList[i];
			if (parameter.eventAsset && (parameter.eventParameters == null || !parameter.eventParameters.isValid()))
				parameter.InitParams();
		}
	}
}
