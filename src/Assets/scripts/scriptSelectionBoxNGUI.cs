/*
 * A reusable NGUI selection box that shows up to a fixed number of slots, each with a name label,
 * a text input and a button. Awake validates the parallel per-mode inspector arrays, caches each
 * slot's child widgets and links their keyboard navigation. OnMessageOpenInMode then picks a mode
 * by name and shows the box. Button and submit messages run DoSelection or UpdateSelectionName,
 * which forward the slot index and its text to that mode's handler through SendMessage. Closing
 * hides the children and notifies every closing handler.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class scriptSelectionBoxNGUI : MonoBehaviour
{
    /// <summary>
    /// Modes is indexed in parallel with ModeSelectionButtonLabels, ModeInputHandlers,
    /// ModeSelectionFunctions, ModeInputChangedFunctions and TextInputEnabledInMode, and Awake
    /// requires all six to have equal length. ModeTitles may be shorter, because only titles inside
    /// its range are applied.
    /// </summary>
    public string[] Modes;
    public string[] ModeTitles;
    public string[] ModeSelectionButtonLabels;
    public GameObject[] ModeInputHandlers;
    public string[] ModeSelectionFunctions;
    public string[] ModeInputChangedFunctions;
    public bool[] TextInputEnabledInMode;
    public Color InputDisabledColor;
    /// <summary>
    /// Parallel with WhenClosingFunctions: entry i receives message i when the box closes.
    /// </summary>
    public GameObject[] WhenClosingHandlers;
    public string[] WhenClosingFunctions;
    public int ElementEnabledCount;
    public bool CloseAfterSelection;
    public bool DeselectAllOtherInScene;
    public GameObject[] Slots;
    private UILabel m_title;
    /// <summary>
    /// Index into Modes, where -1 means no mode is open. It is still 0 (the int default) while
    /// Awake lays out the slots.
    /// </summary>
    private int m_selectedMode;
    private int m_enabledSlots;

    private Color m_originalTextInputLabelColor;
    /// <summary>
    /// Index of the slot button focused on open; -1 or any value outside the button list skips
    /// focusing.
    /// </summary>
    public int m_giveInitialFocusTo = -1;
    public int InitiallySelectedIndex = -1;

    public int MaximumNumberOfSlotsInUI = 10;

    List<GameObject> m_slots = new List<GameObject>();
    List<UILabel> m_nameLabels = new List<UILabel>();
    List<UIInput> m_nameInputs = new List<UIInput>();
    List<UISlicedSprite> m_bgSpriteInputs = new List<UISlicedSprite>();
    List<UILabel> m_buttonLabels = new List<UILabel>();
    List<UIButton> m_buttons = new List<UIButton>();
    List<UIButtonKeys> m_inputKeys = new List<UIButtonKeys>();
    List<UIButtonKeys> m_buttonKeys = new List<UIButtonKeys>();

    List<GameObject> m_selectedSprites = new List<GameObject>();
    /// <summary>
    /// Slot whose selection sprite is shown, where -1 means none; it is reapplied whenever slot
    /// visibility changes.
    /// </summary>
    int m_currentSelection = -1;

    void Awake()
    {
        // Any failed check returns before the slot lists are filled, so later calls that index
        // those lists will fail.
        if (ElementEnabledCount > MaximumNumberOfSlotsInUI)
        {
            string Error = "scriptSelectionBoxNGUI.Awake - too many elements for selection box (maximum is 10).";
            UnityEngine.Debug.LogError(string.Format("{0} Current size={1}", Error, ElementEnabledCount));
            return;
        }

        if (Modes.Length != ModeSelectionButtonLabels.Length
            || Modes.Length != ModeInputHandlers.Length ||
            Modes.Length != ModeSelectionFunctions.Length ||
            Modes.Length != TextInputEnabledInMode.Length ||
            Modes.Length != ModeInputChangedFunctions.Length)
        {
            string Error = "scriptSelectionBoxNGUI.Awake - these Property array-sizes need to be the same (=current):";
            UnityEngine.Debug.LogError(string.Format("{0} Modes={1}, ModeSelectionButtonLabels={2}, ModeSelectionHandlers={3}, ModeSelectionFunctions={4}, TextInputEnabledInMode={5}, ModeInputChangedFunctions={6}"
                , Error
                , Modes.Length
                , ModeSelectionButtonLabels.Length
                , ModeInputHandlers.Length
                , ModeSelectionFunctions.Length
                , TextInputEnabledInMode.Length
                , ModeInputChangedFunctions.Length));
            return;
        }

        if (WhenClosingHandlers.Length != WhenClosingFunctions.Length)
        {
            string Error = "scriptSelectionBoxNGUI.Awake - sizes do not Match!";
            UnityEngine.Debug.LogError(string.Format("{0} WhenClosingHandlers={1}, WhenClosingFunctions={2}"
                , Error
                , WhenClosingHandlers.Length
                , WhenClosingFunctions.Length));

            return;
        }

        var titleObject = GameObject.Find(string.Format("labelTitle"));
        if (titleObject)
        {
            m_title = titleObject.GetComponent<UILabel>();
        }

        UIButtonKeys lastUpInput = null;
        UIButtonKeys lastUpButton = null;

        // m_selectedMode is still 0 here, so navigation and the first layout follow the first
        // mode's text-input setting.
        bool InputEnabled = TextInputEnabledInMode[m_selectedMode];
        for (int ii = 0; ii < Slots.Length; ++ii)
        {
            var go = Slots[ii];
            m_slots.Add(go);

            // Each slot must have children at "root/name", "root/input", "button" and
            // "button/label"; the selection sprite is optional and stored as null when absent.
            var childGO = go.transform.Find("root/name").gameObject;
            m_nameLabels.Add(childGO.GetComponent<UILabel>());

            childGO = go.transform.Find("root/input").gameObject;
            m_nameInputs.Add(childGO.GetComponent<UIInput>());

            childGO = go.transform.Find("root/input").gameObject;
            m_bgSpriteInputs.Add(childGO.GetComponent<UISlicedSprite>());

            childGO = go.transform.Find("button/label").gameObject;
            m_buttonLabels.Add(childGO.GetComponent<UILabel>());

            var selectedSpriteTransform = go.transform.Find("selectionBoxSelectedSprite");
            m_selectedSprites.Add(selectedSpriteTransform != null ? selectedSpriteTransform.gameObject : null);

            var inputKeys = go.transform.Find("root/input").gameObject.GetComponent<UIButtonKeys>();
            var button = go.transform.Find("button").GetComponent<UIButton>();
            m_buttons.Add(button);
            var buttonKeys = button.GetComponent<UIButtonKeys>();
            m_inputKeys.Add(inputKeys);
            m_buttonKeys.Add(buttonKeys);

            // Each input links right to its button, and the button links back left only when text
            // input is enabled. The previous slot's widgets are chained to this slot's widgets
            // through up/down links.
            if (inputKeys != null)
                inputKeys.selectOnRight = buttonKeys;
            if (buttonKeys != null)
                buttonKeys.selectOnLeft = inputKeys;
            if (!InputEnabled && buttonKeys != null)
                buttonKeys.selectOnLeft = null;

            if (lastUpInput != null)
                lastUpInput.selectOnDown = inputKeys;
            if (inputKeys != null && lastUpInput != null)
                inputKeys.selectOnUp = lastUpInput;

            if (lastUpButton != null)
                lastUpButton.selectOnDown = buttonKeys;
            if (buttonKeys != null && lastUpButton != null)
                buttonKeys.selectOnUp = lastUpButton;
            lastUpButton = buttonKeys;
            lastUpInput = inputKeys;
        }

        UpdateSelectedSprites(InitiallySelectedIndex);

        // Needs at least one slot. This colour is restored whenever a label is re-enabled.
        m_originalTextInputLabelColor = m_nameLabels[0].color;

        // Runs while the mode index is still 0, so slots are laid out as open; setting -1
        // afterwards marks the box as having no mode open.
        SetSelectionCountEnabled(ElementEnabledCount);
        m_selectedMode = -1;
    }

    /// <summary>
    /// Shows the first number slots and hides the rest, unless no mode is open, in which case every
    /// slot is hidden. Example: with a mode open, number 3 and 10 slots, slots 0-2 are shown and
    /// 3-9 are hidden. The `open &amp;&amp;` guards keep index -1 out of the per-mode arrays.
    /// </summary>
    public void SetSelectionCountEnabled(int number)
    {
        m_enabledSlots = number;
        bool open = m_selectedMode != -1;

        for (int ii = 0; ii < MaximumNumberOfSlotsInUI && ii < m_slots.Count; ++ii)
        {
            NGUITools.SetActiveChildren(m_slots[ii], open && ii < m_enabledSlots);


            UILabel ButtonLabel = m_buttonLabels[ii];

            NGUITools.SetActiveChildren(ButtonLabel.gameObject, open && ii < m_enabledSlots);


            ButtonLabel.text = open ? ModeSelectionButtonLabels[m_selectedMode] : string.Empty;

            UIInput input = m_nameInputs[ii];
            input.GetComponent<Collider>().enabled = open && TextInputEnabledInMode[m_selectedMode];
            // Left navigation from the button reaches the input only while its collider accepts
            // clicks.
            m_buttonKeys[ii].selectOnLeft = input.GetComponent<Collider>().enabled ? m_inputKeys[ii] : null;
            UISlicedSprite bgSprite = m_bgSpriteInputs[ii];
            bgSprite.enabled = open && TextInputEnabledInMode[m_selectedMode];

            if (open)
            {
                ButtonLabel.color = m_originalTextInputLabelColor;
            }
            else
            {
                ButtonLabel.color = InputDisabledColor;
            }
        }

        UpdateSelectedSprites(m_currentSelection);
    }

    /// <summary>
    /// the Editbox
    /// </summary>
    public string GetInputValue(int index)
    {
        // Returns an empty string for a negative or too-large index instead of throwing.
        return index < m_nameInputs.Count && index > -1 ? m_nameInputs[index].text : string.Empty;
    }

    public void OnButtonSelectionBoxCancel()
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.OnButtonSelectionBoxCancel(), name={0}", gameObject.name));
        CloseMyself();
    }

    /// <summary>
    /// Matches mode against Modes by exact string comparison and takes the first hit. An unknown
    /// mode is logged, and the box stays unchanged except that the mode index is cleared.
    /// </summary>
    public void OnMessageOpenInMode(string mode)
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.OnMessageOpenInMode( mode = {0}), name={1}", mode, gameObject.name));
        m_selectedMode = -1;

        for (int ii = 0; ii < Modes.Length; ++ii)
        {
            if (Modes[ii] == mode)
            {
                m_selectedMode = ii;
                break;
            }
        }
        if (m_selectedMode == -1)
        {
            UnityEngine.Debug.LogError(string.Format("scriptSelectionBoxNGUI.OnMessageOpenInMode - tried to switch to invalid mode: {0}", mode));
            return;
        }

        NGUITools.SetActiveChildren(gameObject, true);

        if (m_title && m_selectedMode < ModeTitles.Length)
        {
            m_title.text = ModeTitles[m_selectedMode];
        }

        // Reapplies the stored slot count now that a mode is selected, which also refreshes the
        // button captions and input states.
        SetSelectionCountEnabled(m_enabledSlots);

        if (m_buttons.Count > 0 && m_giveInitialFocusTo > -1 && m_giveInitialFocusTo < m_buttons.Count)
        {
            // Clears other highlights first so only the focused button appears selected.
            DeselectOtherElements();
            UICamera.selectedObject = m_buttons[m_giveInitialFocusTo].gameObject;
        }
    }

    /// <summary>
    /// Clears the NGUI selection and resets the colours of every scriptAddSelectionColorToButtons
    /// in the scene.
    /// </summary>
    public static void DeselectOtherElements()
    {
        UICamera.selectedObject = null;

        var otherScripts = (scriptAddSelectionColorToButtons[])FindObjectsOfType(typeof(scriptAddSelectionColorToButtons));
        if (otherScripts != null)
        {
            foreach (var otherScript in otherScripts)
            {
                otherScript.ResetColors();
            }
        }
    }

    /// <summary>
    /// Takes the index as a string and ignores text that does not parse. Slots at or after the
    /// index get a clickable input and normal colour, while earlier ones are greyed. Example: "2"
    /// disables slots 0 and 1 and enables 2 onward, whatever the mode's text-input setting.
    /// </summary>
    public void SetInputEnabledFromSlotIndex(string indexAsString)
    {
        int index;
        if (!int.TryParse(indexAsString, out index))
        {
            return;
        }

        for (int ii = 0; ii < MaximumNumberOfSlotsInUI && ii < m_slots.Count; ++ii)
        {
            bool enableInput = ii >= index;
            UIInput input = m_nameInputs[ii];
            input.GetComponent<Collider>().enabled = enableInput;

            if (enableInput)
            {
                m_nameLabels[ii].color = m_originalTextInputLabelColor;
            }
            else
            {
                m_nameLabels[ii].color = InputDisabledColor;
            }

            UISlicedSprite bgSprite = m_bgSpriteInputs[ii];
            bgSprite.enabled = enableInput;
        }
    }

    /// <summary>
    /// Fills every slot. Slots beyond the array, or with a null entry, are blanked. This goes
    /// through SetValue, so no change handler is notified.
    /// </summary>
    public void UpdateSelectionNames(string[] selectionEntryNames)
    {
        for (int ii = 0; ii < m_nameLabels.Count; ++ii)
        {
            var name = (ii < selectionEntryNames.Length && selectionEntryNames[ii] != null) ? selectionEntryNames[ii] : string.Empty;
            SetValue(ii, name);
        }
    }

    /// <summary>
    /// Shows only the sprite of slot index and stores it as the current selection; -1 hides all of
    /// them.
    /// </summary>
    public void UpdateSelectedSprites(int index)
    {
        m_currentSelection = index;
        for (int ii = 0; ii < m_selectedSprites.Count; ++ii)
        {
            if (m_selectedSprites[ii] != null)
            {
                NGUITools.SetActiveChildren(m_selectedSprites[ii], ii == index);
            }
        }
    }

    /// <summary>
    /// Sends the mode's selection function a string array of the slot index and that slot's input
    /// text. It then optionally clears the highlight in every other selection box, highlights this
    /// slot and closes if CloseAfterSelection is set.
    /// </summary>
    void DoSelection(int slot)
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.DoSelection( slot: {0})", slot));

        GameObject handler = ModeInputHandlers[m_selectedMode];
        string function = ModeSelectionFunctions[m_selectedMode];
        string val = slot.ToString();
        string valString = m_nameInputs[slot].text;

        if (handler == null || string.IsNullOrEmpty(function) || string.IsNullOrEmpty(val))
        {
            Debug.LogError(string.Format("scriptSelectionBoxNGUI.DoSelection - error, handler==null=>{0}, func:\"{1}\", val=\"{2}\""
                       , handler == null
                       , function, val));
            return;
        }

        handler.SendMessage(function, new string[] { val, valString }, SendMessageOptions.DontRequireReceiver);

        if (DeselectAllOtherInScene)
        {
            var otherScripts = (scriptSelectionBoxNGUI[])FindObjectsOfType(typeof(scriptSelectionBoxNGUI));
            foreach (var otherScript in otherScripts)
            {
                if (otherScript != this)
                {
                    otherScript.UpdateSelectedSprites(-1);
                }
            }
        }

        UpdateSelectedSprites(slot);

        if (CloseAfterSelection)
        {
            CloseMyself();
        }
    }

    /// <summary>
    /// Hides the box's children, then sends each closing function, without arguments, to its
    /// handler in array order.
    /// </summary>
    void CloseMyself()
    {
        Debug.Log(string.Format("scriptSelectionBoxNGUI.CloseMyself()"));
        NGUITools.SetActiveChildren(gameObject, false);

        for (int ii = 0; ii < WhenClosingHandlers.Length; ++ii)
        {
            WhenClosingHandlers[ii].SendMessage(WhenClosingFunctions[ii], SendMessageOptions.DontRequireReceiver);
        }

    }

    /// <summary>
    /// Writes the text to the input, to the input's own label and to the slot's name label so they
    /// stay in sync.
    /// </summary>
    void SetValue(int index, string val)
    {
        m_nameInputs[index].text = val;

        // set label so that we can see the value without having the input box selected
        m_nameInputs[index].label.text = val;

        m_nameLabels[index].text = val;
    }

    /// <summary>
    /// Stores the value, then notifies the mode's change function with the index and value. An
    /// empty function name means no notification; a missing handler is logged.
    /// </summary>
    void UpdateSelectionName(int index, string val)
    {
        SetValue(index, val);

        GameObject handler = ModeInputHandlers[m_selectedMode];
        string function = ModeInputChangedFunctions[m_selectedMode];

        if (string.IsNullOrEmpty(function))
        {
            return;
        }

        string[] vals = { index.ToString(), val };

        bool invalid = !(handler != null);
        if (invalid)
        {
            UnityEngine.Debug.LogError(string.Format("scriptSelectionBoxNGUI.UpdateSelectionName - error, handler==null=>{0}, func:{1}, vals[0]=\"{2}\", vals[1]=\"{3}\""
                       , handler == null
                       , function, vals[0], vals[1]));
            return;
        }

        handler.SendMessage(function, vals, SendMessageOptions.DontRequireReceiver);

    }

    /// <summary>
    /// Fixed per-slot entry points, one for each of slots 0-9, because each message carries only
    /// the value and not the slot.
    /// </summary>
    public void OnSubmitSelectionName_00(string nameValue)
    {
        UpdateSelectionName(0, nameValue);
    }
    public void OnSubmitSelectionName_01(string nameValue)
    {
        UpdateSelectionName(1, nameValue);
    }
    public void OnSubmitSelectionName_02(string nameValue)
    {
        UpdateSelectionName(2, nameValue);
    }
    public void OnSubmitSelectionName_03(string nameValue)
    {
        UpdateSelectionName(3, nameValue);
    }
    public void OnSubmitSelectionName_04(string nameValue)
    {
        UpdateSelectionName(4, nameValue);
    }
    public void OnSubmitSelectionName_05(string nameValue)
    {
        UpdateSelectionName(5, nameValue);
    }
    public void OnSubmitSelectionName_06(string nameValue)
    {
        UpdateSelectionName(6, nameValue);
    }
    public void OnSubmitSelectionName_07(string nameValue)
    {
        UpdateSelectionName(7, nameValue);
    }
    public void OnSubmitSelectionName_08(string nameValue)
    {
        UpdateSelectionName(8, nameValue);
    }
    public void OnSubmitSelectionName_09(string nameValue)
    {
        UpdateSelectionName(9, nameValue);
    }

    /// <summary>
    /// Per-slot button messages for slots 0-9 that forward the slot index to DoSelection.
    /// </summary>
    public void OnButtonMessageSelection_00()
    {
        DoSelection(0);
    }
    public void OnButtonMessageSelection_01()
    {
        DoSelection(1);
    }
    public void OnButtonMessageSelection_02()
    {
        DoSelection(2);
    }
    public void OnButtonMessageSelection_03()
    {
        DoSelection(3);
    }
    public void OnButtonMessageSelection_04()
    {
        DoSelection(4);
    }
    public void OnButtonMessageSelection_05()
    {
        DoSelection(5);
    }
    public void OnButtonMessageSelection_06()
    {
        DoSelection(6);
    }
    public void OnButtonMessageSelection_07()
    {
        DoSelection(7);
    }
    public void OnButtonMessageSelection_08()
    {
        DoSelection(8);
    }
    public void OnButtonMessageSelection_09()
    {
        DoSelection(9);
    }
}
