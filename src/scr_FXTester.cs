/*
 * In the editor outside play mode, forces every shared material on the child renderers to
 * renderQueue each frame, and remembers each material's earlier queue. Materials those renderers
 * stop using get their old queue back. Disabling the component or entering play mode restores them
 * all.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class scr_FXTester : MonoBehaviour
{
	public struct Mat
	{
		public Material sharedMat;
		public int oldQueue;

		public Mat(Material mat)
		{
			sharedMat = mat;
			oldQueue = mat.renderQueue;
		}
	}

	public int renderQueue = 3000;

	List<Mat> _Mat = new List<Mat>();

	void OnDisable()
	{
		for (int i = _Mat.Count - 1; i >= 0; i--)
			RemoveMat(_Mat[i]);
	}

	void Update()
	{
		if (!Application.isEditor)
			return;

		if (Application.isPlaying)
		{
			OnDisable();
			return;
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>();

		List<Material> Mats = new List<Material>();

		foreach (Renderer r in renderers)
			foreach (var mat in r.sharedMaterials)
				Mats.Add(mat);

		for (int i = _Mat.Count - 1; i >= 0; i--)
			if (!Mats.Contains(_Mat[i].sharedMat))
				RemoveMat(_Mat[i]);

		foreach (Material mat in Mats)
		{
			Material newMat = mat;

			// A material is recorded only once, so the saved queue is the value from before the
			// override.
			if (!_Mat.Exists(mat2 => mat2.sharedMat == newMat))
				_Mat.Add(new Mat(newMat));

			newMat.renderQueue = renderQueue;
		}
	}

	void RemoveMat(Mat mat)
	{
		mat.sharedMat.renderQueue = mat.oldQueue;
		_Mat.Remove(mat);
	}
}
