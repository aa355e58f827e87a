/*
 * Lets child 3D renderers take part in NGUI draw ordering. In play mode it gathers each child
 * renderer's material and remembers its original render queue. The first material with a main
 * texture becomes the widget's material, and the widget only counts as holding an object when such
 * a material exists. Each update copies the render queue of its NGUI draw call onto the child
 * materials, and OnDestroy restores the remembered queues. Outside play mode every hook returns
 * early.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/GameObject Wrapper")]

public class scr_UIGameObjectWrapper : UIWidget
{
	public int renderQueue = 3787;

	Material[] mMat;
	int _MainMaterialIndex = -1;
	bool _HaveObject;
	int[] _RenderQueueBackUp;

	override public Material material
	{
		get
		{
			// An invalid index also clears the cached state, so OnUpdate and OnFill do nothing
			// until a textured material is found again.
			if (_MainMaterialIndex == -1 || _MainMaterialIndex >= mMat.Length)
			{
				mMat = null;
				_HaveObject = false;
				_MainMaterialIndex = -1;
				return null;
			}
			return mMat[_MainMaterialIndex];
		}
	}

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnInit()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (!_HaveObject)
		{
			if (FindAndSetMaterials())
			{
				SetDirty();
			}
		}
	}

	/// <summary>
	/// Rescans the children and marks the widget dirty only when a textured material was found.
	/// </summary>
	public void RefreshObjectList()
	{
		if (FindAndSetMaterials())
		{
			SetDirty();
		}
	}

	bool FindAndSetMaterials()
	{
		if (!Application.isPlaying)
		{
			return false;
		}
		_MainMaterialIndex = -1;
		_HaveObject = false;
		Renderer[] rends = GetComponentsInChildren<Renderer>();
		if (rends.Length == 0)
		{
			return false;
		}
		mMat = new Material[rends.Length];
		_RenderQueueBackUp = new int[rends.Length];
		for (int i = 0; rends.Length > i; i++)
		{
			// Reading Renderer.material gives each renderer its own material instance, so queue
			// changes affect only this object.
			mMat[i] = rends[i].material;
			_RenderQueueBackUp[i] = mMat[i].renderQueue;
			rends[i].material = mMat[i];
			if (_MainMaterialIndex == -1 && mMat[i].mainTexture != null)
			{
				_MainMaterialIndex = i;
			}
		}
		OnFill(geometry.verts, geometry.uvs, geometry.cols);
		base.OnInit();
		_HaveObject = _MainMaterialIndex != -1;
		return _HaveObject;
	}

	protected override void OnUpdate()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (!_HaveObject)
		{
			return;
		}
		base.OnUpdate();

		// Only the main material's queue is compared; when it already matches, the loop over the
		// renderers is skipped.
		int mainMatRenderQueue = mMat[_MainMaterialIndex].renderQueue;
		if (drawCall != null)
		{
			renderQueue = drawCall.renderQueue;
		}
		if (renderQueue != mainMatRenderQueue)
		{
			Renderer[] rends = GetComponentsInChildren<Renderer>();
			for (int i = 0; rends.Length > i; i++)
			{
				Material[] mat = rends[i].materials;

				for (int j = 0; j < mat.Length; j++)
				{
					mat[j].renderQueue = renderQueue;
				}
				rends[i].materials = new Material[mat.Length];
				rends[i].materials = mat;
				MarkAsChanged();
			}
		}
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (!_HaveObject)
		{
			return;
		}
		Rect outer = new Rect();
		Rect inner = new Rect();
		if (mMat != null)
		{
			inner.Set(0f, 0f, 1f, 1f);
			outer.Set(0f, 0f, 1f, 1f);
			inner = NGUIMath.ConvertToTexCoords(inner, material.mainTexture.width, material.mainTexture.height);
			outer = NGUIMath.ConvertToTexCoords(outer, material.mainTexture.width, material.mainTexture.height);
		}
		Vector2 t0 = new Vector2(inner.xMin, inner.yMin);
		Vector2 t1 = new Vector2(inner.xMax, inner.yMax);
		Vector4 localpos = Vector4.one;

		// Vector4.one puts all four corners at (1,1,0), so with the alpha of 1/255 below, the
		// widget emits vertices but draws nothing visible.
		verts.Add(new Vector3(localpos.x, localpos.y));
		verts.Add(new Vector3(localpos.x, localpos.w));
		verts.Add(new Vector3(localpos.z, localpos.w));
		verts.Add(new Vector3(localpos.z, localpos.y));

		uvs.Add(t0);
		uvs.Add(new Vector2(t0.x, t1.y));
		uvs.Add(t1);
		uvs.Add(new Vector2(t1.x, t0.y));

		Color c = Color.white;
		c.a = (1f / 255f);
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
		cols.Add(c);
	}
	void OnDestroy()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		if (mMat != null)
		{
			for (int i = 0; i < mMat.Length; i++)
			{
				mMat[i].renderQueue = _RenderQueueBackUp[i];
			}
			mMat = null;
		}
	}
}
