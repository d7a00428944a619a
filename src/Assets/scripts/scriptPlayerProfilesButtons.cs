/*
 * Runs the player profile editor: a list of profile names, the selected profile's statistics and
 * handedness, a name field, a color picker panel and a confirmation panel for clearing a profile.
 * Awake opens all three panels so that GameObject.Find, which only finds active objects, can reach
 * their widgets. Start then closes the two sub-panels, enables colliders, fills the name list and
 * selects profile 0. Button callbacks and the name field write straight into the static arrays of
 * scriptPlayerProfiles and call UpdatePlayer to redraw. While the color panel is open, Update
 * samples the picker texture under the touch point or a stick-moved sprite.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Script for player profiles buttons.
/// </summary>
public sealed class scriptPlayerProfilesButtons : MonoBehaviour
{
    public GameObject m_panelMain;          // Main panel's game object
    public GameObject m_panelColor;         // Color panel's game object
    public GameObject m_panelConfirmation;  // Confirm panel's game object
    // Joystick support
    public GameObject m_colorSelectionSprite;
    // Public interface
    public string m_emptyPlayerName = "[EMPTY]";

    UILabel m_textAverageLifeTime;      // Label for profile's average life time of a robot in success (i.e. not destroyed)
    UILabel m_textDeaths;               // Label for deaths value
    UILabel m_textKills;                // Label for kills value
    UILabel m_textMatchesPlayed;        // Label for matches played value
    UILabel m_textSuicides;             // Label for suicides value
    UILabel m_textHandedness;           // Label for handedness
    UIInput m_nameInput;                // Input fiel for name editing

    UILabel[] m_textPlayerName = new UILabel[scriptPlayerProfiles.MAX_PROFILES];   // Player name list labels

    List<GameObject> m_handednessControls = new List<GameObject>();    // Reference to handedness buttons

    /// <summary>
    /// Index into every scriptPlayerProfiles array; only UpdatePlayer sets it, and Start sets it to
    /// 0.
    /// </summary>
    int m_selectedPlayerIndex;              // Selected profile

    GameObject m_colorPicker;               // Color picker texture's game object
    GameObject m_colorSelectionCandinate;       // Selected color's game object
    GameObject m_colorSelectionCurrent;     // Current color's game object

    bool m_selectingColor = false;          // Flag to see if game is in color selection mode
    Texture2D m_colorPickerTexture;         // Color picker texture
    Color m_hoveredColor;                   // Color candinate

    /// <summary>
    /// True only on frames where a stick axis passed the threshold in Update. DoRaycasting then
    /// moves the selection sprite as it does for a touch.
    /// </summary>
    bool m_gamepadOverride = false;         // Flag for gamepad color selection override

    /////
    // Caching
    Camera m_camera;                        // 2D menu's camera
    /// <summary>
    /// The focus held before the most recent panel open or close, restored by the next open or
    /// close.
    /// </summary>
    GameObject m_previousFocus;             // Previous object having focus
    /////

    /// <summary>
    /// Assign references
    /// </summary>
    void Awake()
    {
        // Enable panels
        NGUITools.SetActive(m_panelMain, true);
        NGUITools.SetActive(m_panelColor, true);
        NGUITools.SetActive(m_panelConfirmation, true);

        m_camera = GameObject.Find("UI Root (2D)/Camera").GetComponent<Camera>();
        m_colorPicker = GameObject.Find("colorSelectorTexture");
        m_colorSelectionCandinate = GameObject.Find("colorSelectionCandinate");
        m_colorSelectionCurrent = GameObject.Find("colorSelectionCurrent");

        UITexture uiTexture = m_colorPicker.GetComponent<UITexture>();

        // Load color selection texture
        m_colorPickerTexture = (Texture2D)uiTexture.GetComponent<Renderer>().material.mainTexture;

        m_textAverageLifeTime = GameObject.Find("valueAverageLifeTime").GetComponent<UILabel>();
        m_textDeaths = GameObject.Find("valueDeaths").GetComponent<UILabel>();
        m_textKills = GameObject.Find("valueKills").GetComponent<UILabel>();
        m_textMatchesPlayed = GameObject.Find("valueMatchesPlayed").GetComponent<UILabel>();
        m_textSuicides = GameObject.Find("valueSuicides").GetComponent<UILabel>();
        m_nameInput = GameObject.Find("playerNameInput").GetComponent<UIInput>();
        m_textHandedness = GameObject.Find("valueHandedness").GetComponent<UILabel>();

        // Get name label buttons
        for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; ++i)
        {
            // For i = 2 this finds buttonPlayer2/Label.
            m_textPlayerName[i] = GameObject.Find("buttonPlayer" + i + "/Label").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Initialize script
    /// </summary>
    void Start()
    {
        // Find all pointer colliders
        Object[] colliders = Object.FindObjectsOfType(typeof(scriptDisableColliders));

        // Handle sub panels
        SetColorSelection(false);
        // The sub-panels close before colliders are enabled and the list is drawn, and
        // UpdatePlayer(0) selects the first profile.
        SetConfirmationState(false);

        // Enable colliders
        foreach (scriptDisableColliders collider in colliders)
        {
            collider.Active = true;
        }

        InitiatePlayerList();
        UpdatePlayer(0);
    }   

    void Update()
    {
        // Set current hilighted color for the color selection, also for gamepads
        if (UICamera.selectedObject != m_colorSelectionCurrent && m_selectedPlayerIndex > -1)
        {
            m_colorSelectionCurrent.GetComponent<Renderer>().material.color = 
                scriptPlayerProfiles.sm_colors[m_selectedPlayerIndex];
            TweenColor tween = m_colorSelectionCurrent.GetComponent<TweenColor>();
            if (tween)
            {
                tween.to = scriptPlayerProfiles.sm_colors[m_selectedPlayerIndex];
            }
        }

        if (m_selectingColor)
        {
            Vector3 inputPos = UICamera.lastTouchPosition;

            // Joystick support
            m_gamepadOverride = false;
            if (m_colorSelectionSprite != null)
            {
                float xAxis = Input.GetAxis("Joy1 - Axis5");
                float yAxis = Input.GetAxis("Joy1 - Axis4");
                // Stick values beyond 0.5 move the sprite in world units scaled by frame time:
                // axis 4 moves it along x and axis 5 along negative y, so with an axis at 1 and
                // 0.02 s frames it moves 0.02 units. The moved point is converted back to screen
                // space so it follows the same raycast path as a touch.
                if (Mathf.Abs(xAxis) > 0.5f || Mathf.Abs(yAxis) > 0.5f)
                {
                    m_gamepadOverride = true;

                    float dt = Time.deltaTime;
                    Vector3 pos = m_colorSelectionSprite.transform.position;
                    Vector3 movedPos = new Vector3(
                        pos.x + dt * yAxis, pos.y - dt * xAxis, pos.z);
                    inputPos = m_camera.WorldToScreenPoint(movedPos);
                }
            }
            
            bool raycast = DoRaycasting(inputPos);
            if (raycast)
            {
                // The candidate color changes only while touching or using the stick, not on mere
                // hover.
                if (m_gamepadOverride || UICamera.touchCount > 0)
                {

                    OnButtonMessageChangeColor();
                }
            }
        }
    }

    /// <summary>
    /// Button callback methods
    /// </summary>
    void OnButtonMessageBack() 
    {
        // Save state
        scriptSaveGameManager.NNUKE_SaveGame(false);
        Application.LoadLevel("sceneMainMenu");
    }
    /// <summary>
    /// Shows the selection sprite and previews m_hoveredColor, the last color DoRaycasting sampled.
    /// Update calls this as well as the button message.
    /// </summary>
    void OnButtonMessageChangeColor()
    {
        if (m_colorSelectionSprite != null)
        {
            NGUITools.SetActive(m_colorSelectionSprite, true);
        }

        m_colorSelectionCandinate.GetComponent<Renderer>().material.color = m_hoveredColor;
    }
    void OnButtonMessageSelectColor()
    {
        // Opening the picker starts the candidate at the profile's current color.
        if (m_selectedPlayerIndex > -1)
        {
            m_colorSelectionCandinate.GetComponent<Renderer>().material.color =
                scriptPlayerProfiles.sm_colors[m_selectedPlayerIndex];
        }

        SetColorSelection(true);
        UICamera.ClearTouchCaches();
    }
    void OnButtonMessageColorCancel() 
    {
        SetColorSelection(false);
    }
    void OnButtonMessageColorSelect() 
    {
        // Closing restores focus first; then the candidate becomes both the swatch color and the
        // profile's stored color. Cancelling leaves the stored color unchanged.
        SetColorSelection(false);

        m_colorSelectionCurrent.GetComponent<Renderer>().material.color = 
            m_colorSelectionCandinate.GetComponent<Renderer>().material.color;

        scriptPlayerProfiles.sm_colors[m_selectedPlayerIndex] = 
            m_colorSelectionCurrent.GetComponent<Renderer>().material.color;

        UpdatePlayer(m_selectedPlayerIndex);
    }
    
    /// <summary>
    /// Each handler selects a fixed profile index, with Player1 being index 0.
    /// </summary>
    void OnButtonMessagePlayer1() { UpdatePlayer(0); }
    void OnButtonMessagePlayer2() { UpdatePlayer(1); }
    void OnButtonMessagePlayer3() { UpdatePlayer(2); }
    void OnButtonMessagePlayer4() { UpdatePlayer(3); }
    void OnButtonMessagePlayer5() { UpdatePlayer(4); }

    void OnButtonMessageHandednessLeft()
    { 
        // Handedness changes are written immediately and shown through UpdatePlayer.
        scriptPlayerProfiles.sm_handedness[m_selectedPlayerIndex] = 
            scriptPlayerProfiles.Handedness.Left;
        UpdatePlayer(m_selectedPlayerIndex);
    }
    void OnButtonMessageHandednessRight()
    {
        scriptPlayerProfiles.sm_handedness[m_selectedPlayerIndex] =
            scriptPlayerProfiles.Handedness.Right;
        UpdatePlayer(m_selectedPlayerIndex);
    }

    void OnButtonMessageClear() 
    { 
        // Clearing a profile only opens the confirmation; the reset happens in
        // OnButtonMessageClearOk.
        SetConfirmationState(true); 
    }
    void OnButtonMessageClearOk()
    {
        scriptPlayerProfiles.InitializeProfile(m_selectedPlayerIndex, true);
        SetConfirmationState(false);
        UpdatePlayer(m_selectedPlayerIndex);
    }
    void OnButtonMessageClearCancel() { SetConfirmationState(false); }

    /// <summary>
    /// Message callback for input field editing
    /// </summary>
    /// <param name="input">Input typed in the field</param>
    public void OnMessageDoChangeName(string input)
    {
        // Empty or null input is ignored, and UpdatePlayer then puts the stored name back in the
        // field.
        bool empty = string.IsNullOrEmpty(input);
        if (!empty)
        {
            scriptPlayerProfiles.sm_names[m_selectedPlayerIndex] = input;
            m_textPlayerName[m_selectedPlayerIndex].text = input;
        }

        UpdatePlayer(m_selectedPlayerIndex);
    }

    /// <summary>
    /// Open or close confirmation panel
    /// </summary>
    /// <param name="state">Open or close</param>
    void SetConfirmationState(bool state)
    {
        // Opening focuses the cancel button and remembers the earlier focus, and closing restores
        // it. Focus is saved after the swap: with focus on the clear button, opening stores that
        // button, and closing restores it while the cancel button becomes the remembered focus.
        GameObject currentObject = UICamera.selectedObject;

        NGUITools.SetActive(m_panelConfirmation, state);
        UICamera.selectedObject = state
            ? scriptMisc.FindChildRecursive(m_panelConfirmation, "buttonCancel", true)
            : m_previousFocus;

        m_previousFocus = currentObject;

        // Gamepad support
        if (scriptAssignGamepadButtons.Instance != null)
        {
            scriptAssignGamepadButtons.Instance.AssignButtons(true);
        }
    }

    /// <summary>
    /// Open or close color panel
    /// </summary>
    /// <param name="state">Open or close</param>
    void SetColorSelection(bool state)
    {
        GameObject currentObject = UICamera.selectedObject;

        // Works like SetConfirmationState with the select button as the default focus. The flag
        // enables sampling in Update, and the selection sprite is hidden on both open and close.
        m_selectingColor = state;
        NGUITools.SetActive(m_panelColor, state);
        UICamera.selectedObject = state
            ? scriptMisc.FindChildRecursive(m_panelColor, "buttonSelect", true)
            : m_previousFocus;

        m_previousFocus = currentObject;

        if (m_colorSelectionSprite != null)
        {
            NGUITools.SetActive(m_colorSelectionSprite, false);
        }

        // Gamepad support
        if (scriptAssignGamepadButtons.Instance != null)
        {
            scriptAssignGamepadButtons.Instance.AssignButtons(true);
        }
    }
    /// <summary>
    /// Initialize player name list
    /// </summary>
    void InitiatePlayerList()
    {
        for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; ++i)
        {
            bool nameNotAssigned =
                string.IsNullOrEmpty(scriptPlayerProfiles.sm_names[i]);

            // Unnamed profiles show the placeholder text at half alpha.
            m_textPlayerName[i].text = nameNotAssigned
                ? m_emptyPlayerName
                : scriptPlayerProfiles.sm_names[i];

            m_textPlayerName[i].alpha = nameNotAssigned ? 0.5f : 1.0f;
        }
    }

    /// <summary>
    /// Update selected player
    /// </summary>
    /// <param name="index">Which player profile to select</param>
    void UpdatePlayer(int index)
    {
        m_selectedPlayerIndex = index;

        // Gray out all names
        for (int i = 0; i < scriptPlayerProfiles.MAX_PROFILES; ++i)
        {
            // All names are greyed, then the selected one is drawn white below.
            m_textPlayerName[i].color = new Color(0.7f, 0.7f, 0.7f, 1.0f);
        }

        m_textHandedness.text = 
            scriptPlayerProfiles.sm_handedness[index] == scriptPlayerProfiles.Handedness.Right
            ? "RIGHT" : "LEFT";

        m_colorSelectionCurrent.GetComponent<Renderer>().material.color = 
            scriptPlayerProfiles.sm_colors[index];

        string name = scriptPlayerProfiles.sm_names[index];
        // An empty name shows the placeholder, while a null name stays null.
        if (name == string.Empty)
        {
            name = m_emptyPlayerName;
        }

        if (name != null)
        {
            // A caret is shown as a hyphen in the list and in the input field; the stored name
            // keeps the caret until it is edited.
            name = name.Replace('^', '-');
        }
        m_textPlayerName[m_selectedPlayerIndex].text = name;

        m_textPlayerName[index].color = new Color(1, 1, 1, 1);

        m_nameInput.text = name;

        // Additional statistics
        int matchesPlayed = scriptPlayerProfiles.sm_matchesPlayed[index];
        // The divisor is at least one, so a profile with no matches shows its total play time as
        // the average.
        if (matchesPlayed < 1)
        {
            matchesPlayed = 1;
        }
        m_textAverageLifeTime.text = string.Format("{0:0} s",
            scriptPlayerProfiles.sm_playTimeS[index] / matchesPlayed);

        m_textDeaths.text = string.Format("{0}", 
            scriptPlayerProfiles.sm_deaths[index]);
        m_textKills.text = string.Format("{0}", 
            scriptPlayerProfiles.sm_kills[index]);
        m_textMatchesPlayed.text = string.Format("{0}", 
            scriptPlayerProfiles.sm_matchesPlayed[index]);
        m_textSuicides.text = string.Format("{0}", 
            scriptPlayerProfiles.sm_suicides[index]);
    }

    /// <summary>
    /// Handle raycasting
    /// </summary>
    /// <param name="screenPoint">Current screen point</param>
    /// <returns>Is the raycast is over the collider</returns>
    bool DoRaycasting(Vector2 screenPoint)
    {
        RaycastHit hit;
        hit = new RaycastHit();

        // Converts the screen point to a world point at depth -1, then casts a ray along positive
        // z toward the picker.
        Vector3 pos = m_camera.ScreenToWorldPoint(
            new Vector3(screenPoint.x, screenPoint.y, -1)
        );

        // "Debug"
        Debug.DrawRay(pos, 2.0f * Vector3.forward, Color.red);

        bool rc = Physics.Raycast(new Ray(pos, Vector3.forward), out hit);
        if (rc && hit.collider)
        {
            // Only a hit on the picker's own collider counts; any other hit returns false.
            if (hit.collider && m_colorPicker && hit.collider.gameObject == m_colorPicker)
            {
                if (m_colorSelectionSprite != null)
                {
                    if (UICamera.touchCount > 0 || m_gamepadOverride)
                    {
                        m_colorSelectionSprite.transform.position = pos;
                    }
                }

                // Maps the hit's world x and y from minus to plus the collider's half size onto 0
                // to 1, so x = 0 gives 0.5 and x equal to the extent gives 1. This lines up with
                // the texture edges when the collider is centered on the world origin.
                float tx = 0.5f * (1.0f + hit.point.x / hit.collider.bounds.extents.x);
                float ty = 0.5f * (1.0f + hit.point.y / hit.collider.bounds.extents.y);

                Color color = m_colorPickerTexture.GetPixelBilinear(tx, ty);
                // Alpha is forced to 1 so the previewed color is opaque whatever the texture
                // holds.
                m_hoveredColor = new Color(color.r, color.g, color.b, 1.0f);

                return true;
            }
        }

        return false;
    }
}
