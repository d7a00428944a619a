/*
 * Holds the settings of one decoration object: a type index from 0 to 11, a scale, a depth layer
 * and x/y flips. Instances register in sm_instances while enabled. In Start the collider is
 * removed outside the editor scene and the stored flips and depth are reapplied. UpdateDepth then
 * runs every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptDecoration : MonoBehaviour
{
	public static List<Transform> sm_instances = new List<Transform>();
	
	public int m_type = 0;
	public float m_scale = 1.0f;
	public float m_depth = 0.0f;
	public float m_flipX = 1.0f;
	public float m_flipY = 1.0f;
	private bool m_quit = false;
	
	[Obfuscar.Obfuscate]
	public string GetTypeString()
	{
		string str = "Decoration";
		// Type names are 1-based and padded to two digits: 0 gives "Decoration 01", 9 gives
		// "Decoration 10".
		int t = m_type + 1;
		if (t < 10)
		{
			str = str + " 0" + t;
		}
		else
		{
			str = str + " " + t;
		}
		return str;
	}
	
	private void Start()
	{
		bool isEditorScene = Application.loadedLevelName == "sceneEditor";
		if (!isEditorScene)
		{
			Destroy(transform.GetComponent<Collider>());
		}
		FlipUVs(m_flipX, m_flipY);
		UpdateDepth();
	}
	
	[Obfuscar.Obfuscate]
	public static int ValidateType(int type)
	{
		if (type < 0)
		{
			return 0;
		}
		
		if (type > 11)
		{
			return 11;
		}
		
		return type;
	}
	
	[Obfuscar.Obfuscate]
	public int ChangeType(int direction)
	{
		// Wraps around: stepping -1 from 0 gives 11, and +1 from 11 gives 0.
		m_type += direction;
		if (m_type < 0)
		{
			m_type = 11;
		}
		if (m_type > 11)
		{
			m_type = 0;
		}
		return m_type;
	}
	
	private void OnApplicationQuit()
	{
		m_quit = true;
	}
	
	private void OnEnable()
	{
		sm_instances.Add(transform);
	}
	
	private void OnDisable()
	{
		sm_instances.Remove(transform);
	}
	
	[Obfuscar.Obfuscate]
	public void Rotate(float rotation)
	{
		transform.Rotate(0.0f, 0.0f, rotation);
	}
			
	[Obfuscar.Obfuscate]
	public void SetRotation(float rotation)
	{
		transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
	}
	
	[Obfuscar.Obfuscate]
	public void SetRotation(Quaternion rotation)
	{		
		transform.rotation = rotation;
	}
	
	[Obfuscar.Obfuscate]
	public void SetScale(float scale)
	{
		// m_scale is kept in 30..120 and the transform uses five times it: 200 clamps to 120,
		// giving a local scale of 600.
		if (scale < 30.0f)
		{
			scale = 30.0f;
		}
		else if (scale > 120.0f)
		{
			scale = 120.0f;
		}
		m_scale = scale;
		scale *= 5.0f;
		transform.localScale = new Vector3(scale, scale, scale);
	}
	
	[Obfuscar.Obfuscate]
	public void Scale(float scale)
	{
		// Relative to the stored m_scale, so the result is clamped again.
		SetScale(m_scale * scale);
	}
	
	[Obfuscar.Obfuscate]
	public void UpdateDepth()
	{
		// Depth above 5 moves the object to z -50 with render queue 4000; otherwise it goes to z
		// 50 with queue 50.
		float zValue = 50.0f;
		int renderQueue = 50;
		if (m_depth > 5.0f)
		{
			zValue = -50.0f;
			renderQueue = 4000;
		}
		// Position and queue are only written when they differ.
		if (transform.position.z != zValue)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, zValue);
		}
		if (GetComponent<Renderer>().material.renderQueue != renderQueue)
		{
			GetComponent<Renderer>().material.renderQueue = renderQueue;
		}
	}
	
	private void Update()
	{
		UpdateDepth();
	}
	
	[Obfuscar.Obfuscate]
	public void Flip(float xMul, float yMul)
	{
		// m_flipX and m_flipY accumulate the sign, so Start can reapply the net flip to a fresh
		// mesh; flipping twice restores both.
		m_flipX *= xMul;
		m_flipY *= yMul;
		FlipUVs(xMul, yMul);
	}
	
	[Obfuscar.Obfuscate]
	private void FlipUVs(float xMul, float yMul)
	{
		MeshFilter filter = gameObject.GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;
		Vector2[] uvs = mesh.uv;
		
		// Each coordinate is snapped: under a negative multiplier 0 becomes 1 and any other value
		// becomes 0.
		for (int i = 0; i < uvs.Length; ++i)
		{
			float x = uvs[i].x;
			if (xMul < 0.0f)
			{
				if (x == 0.0f)
				{
					x = 1.0f;
				}
				else
				{
					x = 0.0f;
				}
			}
			float y = uvs[i].y;
			if (yMul < 0.0f)
			{
				if (y == 0.0f)
				{
					y = 1.0f;
				}
				else
				{
					y = 0.0f;
				}
			}
			
			uvs[i] = new Vector2(x, y);
		}
	
		mesh.uv = uvs;
	}
}
