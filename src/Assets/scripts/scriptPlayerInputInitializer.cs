/*
 * Rewrites one player's input bindings before play begins. When the local player count is 2, 3 or
 * 4 and exactly one seat is human but it is not seat 1, that seat gets keyboard and first-joystick
 * bindings. Running in Awake matters: for components active at load, Awake runs before any Start,
 * so scriptPlayerInput.Start registers the rewritten names rather than the inspector ones. Every
 * other mix of humans and AI leaves all bindings untouched.
 */
using UnityEngine;

// scriptPlayerInputInitializer /////////////////////////////////////
//

public class scriptPlayerInputInitializer : MonoBehaviour
{
	// too much hardcoding to be useful
	[SerializeField]
	private scriptPlayerInput m_playerInput1;
	
	/// <summary>
	/// Slots 3 and 4 are read only when the player count reaches 3 or 4. Each referenced object
	/// needs a scriptPlayer component, or GetComponent returns null and reading m_ai throws.
	/// </summary>
	[SerializeField]
	private scriptPlayerInput m_playerInput2;
	
	[SerializeField]
	private scriptPlayerInput m_playerInput3;
	
	[SerializeField]
	private scriptPlayerInput m_playerInput4;
	
	private void Awake ()
	{
		// The AI flags come from the scriptPlayer on the same object as each input component.
		if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 2) // Human vs. Computer
		{
			// Human seat 1 keeps its own bindings, and the return ends Awake. The later count
			// checks could not match anyway.
			if (!m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai) // player 1 human, player 2 AI
			{
				return;
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && !m_playerInput2.GetComponent<scriptPlayer>().m_ai) // player 1 AI, player 2 human
			{
				// The two-player case rebinds only when seat 1 is AI and seat 2 is human. Two
				// humans or two AIs change nothing.
				SetKeyboardControls(m_playerInput2);
			}
		}
		if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 3) // Human vs. Computer
		{
			if (!m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai && m_playerInput3.GetComponent<scriptPlayer>().m_ai) // player 1 is human
			{
				return;
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && !m_playerInput2.GetComponent<scriptPlayer>().m_ai && m_playerInput3.GetComponent<scriptPlayer>().m_ai) // player 2 human
			{
				SetKeyboardControls(m_playerInput2);
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai && !m_playerInput3.GetComponent<scriptPlayer>().m_ai) // player 3 human
			{
				SetKeyboardControls(m_playerInput3);
			}
		}
		if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 4) // Human vs. Computer hack
		{
			if (!m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai && m_playerInput3.GetComponent<scriptPlayer>().m_ai && m_playerInput4.GetComponent<scriptPlayer>().m_ai) // player 1 is human
			{
				return;
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && !m_playerInput2.GetComponent<scriptPlayer>().m_ai && m_playerInput3.GetComponent<scriptPlayer>().m_ai && m_playerInput4.GetComponent<scriptPlayer>().m_ai) // player 2 human
			{
				SetKeyboardControls(m_playerInput2);
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai && !m_playerInput3.GetComponent<scriptPlayer>().m_ai && m_playerInput4.GetComponent<scriptPlayer>().m_ai) // player 3 is human
			{
				SetKeyboardControls(m_playerInput3);
			}
			else if (m_playerInput1.GetComponent<scriptPlayer>().m_ai && m_playerInput2.GetComponent<scriptPlayer>().m_ai && m_playerInput3.GetComponent<scriptPlayer>().m_ai && !m_playerInput4.GetComponent<scriptPlayer>().m_ai) // player 4 is human
			{
				SetKeyboardControls(m_playerInput4);
			}
		}
	}
	
	/// <summary>
	/// Overwrites every binding field, so inspector values on that component are discarded.
	/// </summary>
	private void SetKeyboardControls(scriptPlayerInput sPI)
	{
		// With this base, the button map in scriptPlayerInput becomes Joystick1Button0 through
		// Joystick1Button7.
		sPI.m_keyBasePlayer = KeyCode.Joystick1Button0;
		sPI.NGUISubmitKey0 = KeyCode.Return;
		sPI.NGUISubmitKey1 = KeyCode.None;
		sPI.NGUICancelKey0 = KeyCode.Escape;
		sPI.NGUICancelKey1 = KeyCode.None;
		sPI.NGUIAxisNameVertical = "Vertical";
		sPI.NGUIAxisNameHorizontal = "Horizontal";
		// Thrust and turn each get a joystick axis plus a keyboard alternative in the Alt field.
		sPI.AxisThrusting = "Joy1 - Axis3";
		sPI.AxisThrustingAlt = "Keyboard - Vertical"; /* Keyboard-Vertical: arrows to control thrusting */
		sPI.AxisTurning = "Joy1 - AxisX";
		sPI.AxisTurningAlt = "Keyboard - Horizontal"; /* Keyboard-Horizontal: arrows to control turning */
		sPI.AxisChangingShips = "Joy1 - Axis4";
		sPI.AxisChangingWeapon1 = "Joy1 - Axis6";
		sPI.AxisChangingWeapon2 = "Joy1 - Axis7";
		sPI.AxisShooting1 = "Fire";
		// This is the same name as AxisThrustingAlt, so scriptPlayerInput.Start logs a duplicate
		// note and both fields share one set of limits and flags.
		sPI.AxisShooting2 = "Keyboard - Vertical";
	}
}
