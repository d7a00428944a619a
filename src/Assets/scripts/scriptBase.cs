/*
 * A base or repair shop that ships land on, scaled uniformly between 25 and 100 and listed in
 * sm_instances while enabled. Collision and trigger callbacks both go through ShipContact, which
 * updates the locally owned ship touching the base: its contact flag, the base and its type, and
 * its landing timer. Destroying the base also destroys its building.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptBase : MonoBehaviour
{
	public const int TYPE_BASE = 0;
	public const int TYPE_REPAIR_SHOP = 1;
	
	const float SCALE_MIN = 25.0f;
	const float SCALE_MAX = 100.0f;
	
	public static readonly string[] TYPE_STRINGS = new string[]{"Base", "Repair shop"};
	public static List<Transform> sm_instances = new List<Transform>();
	
	public int m_type = TYPE_BASE;
	public float m_scale = 50.0f;
	public Transform m_building;
	public float m_refuelHealthSpeed = 20.0f;
	
	[Obfuscar.Obfuscate]
	public string GetTypeString()
	{
		return TYPE_STRINGS[m_type];
	}
	
	[Obfuscar.Obfuscate]
	public int ChangeType(int direction)
	{
		// Wraps by one step: type 1 plus 1 gives 0, and type 0 minus 1 gives 1.
		m_type += direction;
		if (m_type < TYPE_BASE)
		{
			m_type = TYPE_REPAIR_SHOP;
		}
		if (m_type > TYPE_REPAIR_SHOP)
		{
			m_type = TYPE_BASE;
		}
		return m_type;
	}
	
	[Obfuscar.Obfuscate]
	public void SetScale(float scale)
	{
		// Clamped, so Scale(3) on a scale of 50 asks for 150 and gets 100.
		if (scale < SCALE_MIN)
		{
			scale = SCALE_MIN;
		}
		else if (scale > SCALE_MAX)
		{
			scale = SCALE_MAX;
		}
		m_scale = scale;
		transform.localScale = new Vector3(scale, scale, scale);
	}
	
	[Obfuscar.Obfuscate]
	public void Scale(float scale)
	{
		SetScale(m_scale * scale);
	}
	
	[Obfuscar.Obfuscate]
	public void RemoveBuilding()
	{
		if (m_building != null)
		{
			Destroy(m_building.gameObject);
		}
		m_building = null;
	}
	
	void OnEnable()
	{
		sm_instances.Add(transform);
	}
	
	void OnDisable()
	{
		sm_instances.Remove(transform);
	}
	
	void OnDestroy()
	{
		RemoveBuilding();
	}
	
	// A ship resting on the base lands after scriptRocketShip.m_landingTimeLimit; the ship resets the timer itself when it moves.
	[Obfuscar.Obfuscate]
	void ShipContact(GameObject gO, bool touching)
	{
		if (gO.tag != "Player")
		{
			return;
		}
		
		scriptRocketShip rS = gO.GetComponent<scriptRocketShip>();
		// Only the owner's copy of the ship is updated, and the other peers' copies are left
		// alone.
		if (!rS.GetComponent<NetworkView>().isMine)
		{
			return;
		}
		
		rS.m_collidingWithABase = touching;
		if (touching)
		{
			rS.m_landedBase = transform;
			rS.m_landedBaseType = m_type;
			// Stay callbacks run on each physics step while contact lasts, so this adds up the
			// time spent in contact.
			rS.m_landingTimer += Time.deltaTime;
		}
	}
	
	void OnCollisionStay(Collision collision)
	{
		ShipContact(collision.gameObject, true);
	}
	
	void OnCollisionExit(Collision collision)
	{
		ShipContact(collision.gameObject, false);
	}
	
	void OnTriggerStay(Collider other)
	{
		ShipContact(other.gameObject, true);
	}
	
	void OnTriggerExit(Collider other)
	{
		ShipContact(other.gameObject, false);
	}
}
