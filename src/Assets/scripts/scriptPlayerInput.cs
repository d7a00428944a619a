/*
 * Tracks one player's input: the fields hold key codes and Unity input axis names, and Start turns
 * them into a button map and a table of axis thresholds. GetPositiveActivation and
 * GetNegativeActivation then read Input.GetAxis, compare the value with the stored limit and
 * remember the result for each direction. Edge detection depends on that remembered flag, so the
 * axis table must be filled by Start before polling means anything. Until then every query logs a
 * warning and returns false.
 */
using UnityEngine;
using System.Collections.Generic;
using Obfuscar;

// scriptPlayerInput ////////////////////////////////////////////////

public class scriptPlayerInput : MonoBehaviour
{
	
	/// <summary>
	/// Start adds offsets 0 to 7 to this key code. This relies on the KeyCode values for one
	/// joystick's buttons being consecutive, so a base of Joystick1Button0 plus 7 gives
	/// Joystick1Button7.
	/// </summary>
	public KeyCode m_keyBasePlayer;
	public KeyCode NGUISubmitKey0;
	public KeyCode NGUISubmitKey1;
	public KeyCode NGUICancelKey0;
	public KeyCode NGUICancelKey1;
	public string NGUIAxisNameVertical;
	public string NGUIAxisNameHorizontal;
	/// <summary>
	/// Each axis name below is registered in Start. An empty name is skipped with a warning, and
	/// two fields holding the same name share one AxisValues entry and its remembered flags.
	/// </summary>
	public string AxisThrusting;
	public string AxisThrustingAlt;
	public string AxisTurning;
	public string AxisTurningAlt;
	public string AxisChangingShips;
	public string AxisChangingWeapon1;
	public string AxisChangingWeapon2;
	public string AxisShooting1;
	public string AxisShooting2;

	/// <summary>
	/// Mutable per-axis record: each activation query overwrites the matching last flag, so results
	/// depend on the order and frequency of calls.
	/// </summary>
	private class AxisValues
	{
		public string name;
		public bool lastNegativeActivation;
		public bool lastPositiveActivation;
		public float negativeActivationLimit;
		public float positiveActivationLimit;
	}
	/// <summary>
	/// Keyed by the Unity input axis name, not by the field that held it.
	/// </summary>
	private Dictionary<string, AxisValues> m_axes = new Dictionary<string, AxisValues>();
	/// <summary>
	/// Filled once in Start. Dictionary.Add throws if the same key is added again.
	/// </summary>
	public Dictionary<string, KeyCode> m_gamepadButtonMap = new Dictionary<string, KeyCode>();
	
	// positive: "stick/dpad/whatever pushed the way designated as positive"
	//  a direction will be true only when limit is crossed (limit defined by positiveActivationLimit)
	//  with filterNew, it will only be true again after it was not true in between
	[Obfuscate]
	public bool GetPositiveActivation(string axis, bool filterNew)
	{
		// An empty name returns false silently, while an unknown name also logs a warning.
		if(string.IsNullOrEmpty(axis))
			return false;

		if(!m_axes.ContainsKey(axis))
		{
			Debug.LogWarning(string.Format("scriptPlayerControlButtons.GetPositiveActivation - no axis \"{0}\" for: {1}",
			                               axis, name));
			return false;
		}
		AxisValues axisV = m_axes[axis];
		float input = Input.GetAxis(axis);

		bool ret = false;
		
		bool lastFlag = axisV.lastPositiveActivation;
		// The comparison is strict, so an input of exactly 0.5 does not activate.
		bool newFlag = input > axisV.positiveActivationLimit;
		// The flag is stored even when filterNew is false, so unfiltered calls still affect the
		// next filtered call on this axis.
		axisV.lastPositiveActivation = newFlag;
		// Example with filterNew true and inputs 0.8, 0.9, 0.2, 0.7 on successive calls gives
		// true, false, false, true. With filterNew false the same inputs give true, true, false,
		// true.
		ret = newFlag && (!lastFlag || !filterNew);
		
		return ret;
	}
	
	// as above for activation for negative direction
	[Obfuscate]
	public bool GetNegativeActivation(string axis, bool filterNew)
	{
		if(string.IsNullOrEmpty(axis))
			return false;
		
		if(!m_axes.ContainsKey(axis))
		{
			Debug.LogWarning(string.Format("scriptPlayerControlButtons.GetNegativeActivation - no axis \"{0}\" for: {1}",
			                               axis, name));
			return false;
		}
		AxisValues axisV = m_axes[axis];
		float input = Input.GetAxis(axis);

		bool ret = false;
		
		bool lastFlag = axisV.lastNegativeActivation;
		// Mirror of the positive case: with the limit -0.5, only input below -0.5 activates.
		bool newFlag = input < axisV.negativeActivationLimit;
		axisV.lastNegativeActivation = newFlag;
		ret = newFlag && (!lastFlag || !filterNew);
		
		return ret;
	}
	
	[Obfuscate]
	private void AddInputAxisMapping(string axis, float negativeLimit, float positiveLimit)
	{
		if(string.IsNullOrEmpty(axis))
		{
			Debug.LogWarning(string.Format("scriptPlayerControlButtons.AddInputAxisMapping - some mapping missing for: {0}!",
			                               name));
			return;
		}
		// On a duplicate, the first registration's limits stay in force.
		if(m_axes.ContainsKey(axis))
		{
			Debug.LogWarning(string.Format("scriptPlayerControlButtons.AddInputAxisMapping - NOTE! Mapping for {0} already defined for: {1}! " +
			                               "Skipping ...",
			                               axis, name));
			return;
		}
		AxisValues aV = new AxisValues
		{
			name = axis, // not really required
			lastNegativeActivation = false,
			lastPositiveActivation = false,
			negativeActivationLimit = negativeLimit,
			positiveActivationLimit = positiveLimit
		};
		m_axes.Add(axis, aV);
	}

	// ugh! cross-ref to controls
	private void Start()
	{
		// Example with base Joystick1Button0: buttonWeapon1 maps to button 0, buttonSuicide to
		// button 1 and buttonExit to button 7. Offset 6 is not mapped.
		m_gamepadButtonMap.Add("buttonSuicide", m_keyBasePlayer + 1);
		m_gamepadButtonMap.Add("buttonWeapon1", m_keyBasePlayer + 0);
		m_gamepadButtonMap.Add("buttonWeapon2", m_keyBasePlayer + 2);
		m_gamepadButtonMap.Add("CheckBoxInFlightGUI", m_keyBasePlayer + 3);
		m_gamepadButtonMap.Add("buttonZoomOut", m_keyBasePlayer + 4);
		m_gamepadButtonMap.Add("buttonZoomIn", m_keyBasePlayer + 5);
		m_gamepadButtonMap.Add("buttonExit", m_keyBasePlayer + 7);

		// Every axis gets the same symmetric ±0.5 thresholds.
		AddInputAxisMapping(AxisThrusting, -0.5f, 0.5f);
		AddInputAxisMapping(AxisThrustingAlt, -0.5f, 0.5f);
		AddInputAxisMapping(AxisTurning, -0.5f, 0.5f);
		AddInputAxisMapping(AxisTurningAlt, -0.5f, 0.5f);
		AddInputAxisMapping(AxisChangingShips, -0.5f, 0.5f);
		AddInputAxisMapping(AxisChangingWeapon1, -0.5f, 0.5f);
		AddInputAxisMapping(AxisChangingWeapon2, -0.5f, 0.5f);
		AddInputAxisMapping(AxisShooting1, -0.5f, 0.5f);
		AddInputAxisMapping(AxisShooting2, -0.5f, 0.5f);
		
	}
}
