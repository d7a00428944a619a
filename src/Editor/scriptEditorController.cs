/*
 * Runs the in-scene level editor. Each frame, Update reads the pointer, joystick and keyboard,
 * along with the button code the NGUI layer writes into m_guiButtonPressed. It switches between
 * select, add, delete and clone modes, and moves, scales, rotates, flips or retypes the selected
 * object by branching on its GameObject tag. Levels are flattened into a separator-delimited token
 * string by GetLevelAsString and GetGameObjectAsString, and rebuilt by LoadLevelFromString and
 * ParseObjectFromArray; both directions create objects through AddNewObject from the prefabs on a
 * scriptLevelItemPrefabs component. Static sm_ fields keep settings and a level backup across
 * scene loads, which lets Start restore the level when the editor scene is entered again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptEditorController : MonoBehaviour
{	
	/// <summary>
	/// Scroll flags and sm_gravity are written to the level string under "scr" and "gra" and
	/// overwritten whenever a level string is parsed.
	/// </summary>
	public static bool sm_scrollX = true;
	public static bool sm_scrollY = true;
	/// <summary>
	/// Mirrors of the selected physics object's flags, refreshed every frame in Update so the
	/// editor UI toggles can show them.
	/// </summary>
	public static bool sm_useGravity = true;
	public static bool sm_isStatic = false;
	/// <summary>
	/// Button codes in this list are skipped by Update's dispatch, so another component can take
	/// over their handling while the code stays in m_guiButtonPressed.
	/// </summary>
	public static List<int> sm_handledExternally = new List<int>();
	/// <summary>
	/// Filled when leaving for the main menu; Start rebuilds the level from it and then sets it
	/// back to null.
	/// </summary>
	public static string sm_levelBackup = null;
	public static float sm_gravity = 10f;
	public static bool sm_addVertices = false;
	public static float sm_depth = 0f;
	public static int sm_backgroundID = 0;
	public static int sm_bgmID = 0;
	/// <summary>
	/// The three contest strings are set by the UI input callbacks below; SubmitToContest replaces
	/// any null or empty one with "?".
	/// </summary>
	private static string sm_submitToContestName = string.Empty;
	private static string sm_submitToContestEMail = string.Empty;
	private static string sm_submitToContestLevelName = string.Empty;
	/// <summary>
	/// Static, so it survives scene reloads; once it is above zero, Start hides the submit button
	/// whenever the editor scene is entered again.
	/// </summary>
	public static int sm_submitToContestCounter = 0;
	private string m_noteText = "Welcome to Editor";
	private string m_noteTitle = "HELLO";
	/// <summary>
	/// Token delimiter for every level string written here; the parsers fall back to splitting on a
	/// space when the data contains no ';'.
	/// </summary>
	private const string LEVEL_DATA_SEPARATOR = ";";//when string length is limited use  ";"
	
	/// <summary>
	/// m_selectedObject is the current selection; m_movingObject is the object that follows the
	/// pointer until the press is released.
	/// </summary>
	public Transform m_selectedObject;
	public Transform m_movingObject;
	
	public Transform m_camera;
	public Transform m_cameraBackground;
	public Transform m_light;
	
	/// <summary>
	/// Bounds for the camera's orthographic size, enforced by CameraZoom and also used to scale pan
	/// speed in Update.
	/// </summary>
	public const float ZOOM_MIN = 500f;
	public const float ZOOM_MAX = 3000f;
	
	
	private const int MODE_SELECT = 0;
	private const int MODE_ADD = 1;
	private const int MODE_DELETE = 2;
	private const int MODE_CLONE = 3;
	
	private int m_mode = MODE_SELECT;
	/// <summary>
	/// 0 while waiting for the user to pick the object to copy, 1 while each click on empty space
	/// places another copy.
	/// </summary>
	private int m_cloneMode = 0;
	private string m_clonedObjectString = null;
	/// <summary>
	/// The editor plane at z = 0, facing -z; GetMouseOnEditorPlane intersects pointer rays with it
	/// to turn screen positions into level coordinates.
	/// </summary>
	private Plane m_plane = new Plane(new Vector3(0.0f,0.0f,-1.0f), new Vector3(0.0f,0.0f,0.0f));
	
	private const int ADD_NONE = -1;
	private const int ADD_POLYGON = 0;
	private const int ADD_SPAWN_POINT = 1;
	private const int ADD_BASE = 2;
	private const int ADD_PHYSICS_OBJECT = 3;
	private const int ADD_POLYGON_VERTEX = 4;
	private const int ADD_DECORATION = 5;	
	/// <summary>
	/// Frame countdown for a pending add; -1 means nothing is pending. The else branch in Update
	/// resets it to -1, so a GUI button press or a mode change before it runs out cancels the add.
	/// </summary>
	private int m_addObjectDelay = -1;
	/// <summary>
	/// Snapshot of m_adding taken at the click, so the delayed add acts on what was chosen at that
	/// moment.
	/// </summary>
	private int m_addObjectType = -1;
	private Vector2 m_addObjectPos = new Vector2(0f,0f);
	/// <summary>
	/// Kind of object the next add-mode click creates; the polygon button sets the vertex kind,
	/// whose first click also creates the polygon.
	/// </summary>
	private int m_adding = ADD_NONE;
	
	public const int GUI_BUTTON_NONE = -1;
	public const int GUI_BUTTON_MAIN = 0;
	public const int GUI_BUTTON_CLEAR = 1;
	public const int GUI_BUTTON_LOAD = 2;
	public const int GUI_BUTTON_SAVE = 3;
	public const int GUI_BUTTON_TEST = 4;
	public const int GUI_BUTTON_DELETE = 5;
	public const int GUI_BUTTON_SELECT = 6;
	public const int GUI_BUTTON_POLYGON = 7;
	public const int GUI_BUTTON_SPAWN_POINT = 8;
	public const int GUI_BUTTON_BASE = 9;
	public const int GUI_BUTTON_PHYSICS = 10;
	public const int GUI_BUTTON_UP = 11;
	public const int GUI_BUTTON_DOWN = 12;
	public const int GUI_BUTTON_LEFT = 13;
	public const int GUI_BUTTON_RIGHT = 14;
	public const int GUI_BUTTON_ZOOM_IN = 15;
	public const int GUI_BUTTON_ZOOM_OUT = 16;
	public const int GUI_BUTTON_SCALE_UP = 17;
	public const int GUI_BUTTON_SCALE_DOWN = 18;
	public const int GUI_BUTTON_TYPE_PREV = 19;
	public const int GUI_BUTTON_TYPE_NEXT = 20;
	public const int GUI_BUTTON_BACKGROUND_PREV = 21;
	public const int GUI_BUTTON_BACKGROUND_NEXT = 22;
	public const int GUI_BUTTON_BGM_PREV = 23;
	public const int GUI_BUTTON_BGM_NEXT = 24;
	public const int GUI_BUTTON_ROTATE_LEFT = 25;
	public const int GUI_BUTTON_ROTATE_RIGHT = 26;	
	public const int GUI_BUTTON_USE_GRAVITY = 27;
	public const int GUI_BUTTON_ADD_VERTICES = 28;
	public const int GUI_BUTTON_CLONE = 29;
	public const int GUI_BUTTON_FLIP_X = 30;
	public const int GUI_BUTTON_FLIP_Y = 31;
	public const int GUI_BUTTON_DECORATIONS = 32;
	public const int GUI_BUTTON_IS_STATIC = 33;
	
	/// <summary>
	/// Written by the UI and by UpdateKeyboard. Held actions such as pan, zoom, scale and rotate
	/// leave it set and repeat every frame, while one-shot actions reset it to GUI_BUTTON_NONE
	/// after running.
	/// </summary>
	public int m_guiButtonPressed = GUI_BUTTON_NONE;
	/// <summary>
	/// Value carried by toggle buttons (gravity, static, add vertices) alongside their code in
	/// m_guiButtonPressed.
	/// </summary>
	public bool m_guiButtonBool	  = false;
	private bool m_clearPressed		= false;
	
	public Transform m_levelItemPrefabs;	
	/// <summary>
	/// While true, Update ignores scene clicks and skips keyboard polling, so pressing a GUI button
	/// does not also act on the level behind it.
	/// </summary>
	public bool m_mouseInsideGUIButton = false;
	
	/// <summary>
	/// Lets UpdateKeyboard clear the button code only on the frame its own axis input stops,
	/// leaving codes set by the UI alone.
	/// </summary>
	private bool m_lastFrameKeyboardPressed;
	private scriptEditorNGUI m_editorNGUI;

	/// <summary>
	/// When true, Update returns before doing anything, including the UI refresh.
	/// </summary>
	public bool ControlsDisabled = false;
	
	// A pretty bad way of keeping track of what the physics object was created as
	private int m_previousPhysicsObjectType = 0;
	/// <summary>
	/// Both values are copied from the selected physics object every frame in Update and reused by
	/// the next delayed add; the scale is passed for every kind added there, with 45 applying until
	/// a physics object has been selected.
	/// </summary>
	private float m_previousPhysicsObjectScale = 45f;
	
	/// <summary>
	/// sm_backgroundID and sm_bgmID index into these arrays and wrap around at both ends when
	/// cycled.
	/// </summary>
	public readonly string[] BACKGROUND_NAMES = new string[] { "BG IMAGE 1", "BG IMAGE 2", "BG IMAGE 3", "BG IMAGE 4" };
	public readonly string[] BGM_NAMES = new string[] { "BGM 1", "BGM 2", "BGM 3", "BGM 4", "BGM SILENT" };

	public Transform m_quickResultBox;
	public Transform m_submitToContestButton;
	
	/// <summary>
	/// True from press to release; Update uses it to start drags.
	/// </summary>
	private bool m_mousePressedDown	  = false;
	/// <summary>
	/// Pointer position at the last selecting click; a drag begins once the pointer moves more than
	/// 10 pixels from it.
	/// </summary>
	private Vector3 m_selectionMousePos	= new Vector3();
	
	private void Start()
	{
		// Returning from the main menu: rebuild the saved level. LoadLevelFromString also starts
		// the music, so only a fresh editor session needs the Play call in the else branch.
		if (sm_levelBackup != null)
		{
			LoadLevelFromString(sm_levelBackup, m_levelItemPrefabs);
			// Cleared so a later entry without a fresh backup starts empty instead of reloading
			// stale data.
			sm_levelBackup = null;
			scriptBackgroundManager.RepositionAll();
		}
		else
		{
			scriptBGMManager.Play(sm_bgmID);
		}
		
		// Looked up once here; Update and GetPointerPosition both use this reference.
		m_editorNGUI = (scriptEditorNGUI)GameObject.FindObjectOfType(typeof(scriptEditorNGUI));		
		if (sm_submitToContestCounter > 0)
		{
			NGUITools.SetActive(m_submitToContestButton.gameObject, false);
		}
	}
	public void OnSubmitToContestName(string s)
	{
		sm_submitToContestName = s;
	}
	
	public void OnSubmitToContestEMail(string s)
	{
		sm_submitToContestEMail = s;
	}
	
	public void OnSubmitToContestLevelName(string s)
	{
		sm_submitToContestLevelName = s;
	}
	
	[Obfuscar.ObfuscateAttribute]
	public void SubmitToContest()
	{
		// Counted and hidden before the request is sent; nothing here shows the button again, so a
		// failed request still uses up the submission.
		sm_submitToContestCounter++;
		NGUITools.SetActive(m_submitToContestButton.gameObject, false);		
		
		string name = sm_submitToContestName;
		// Null or empty fields are sent as "?" so the form never carries an empty value.
		if (name == null || name.Length < 1)
		{
			name = "?";
		}
		
		string eMail = sm_submitToContestEMail;
		if (eMail == null || eMail.Length < 1)
		{
			eMail = "?";
		}
		
		string levelName = sm_submitToContestLevelName;
		if (levelName == null || levelName.Length < 1)
		{
			levelName = "?";
		}
		
		WWWForm form = new WWWForm();
		form.AddField("name", name);
		form.AddField("eMail", eMail);
		form.AddField("levelName", levelName);
		// Uses the same serializer as saving and testing, so the posted data can be loaded with
		// LoadLevelFromString.
		form.AddField("levelData", GetLevelAsString(m_levelItemPrefabs));// uber long... hope it works...
		// Giving WWW a form makes it send a POST; the coroutine below polls it to completion.
		WWW www = new WWW("http://multispace.example/Multispace/multiSpace-eMail.php", form);
		StartCoroutine(WaitForRequestSubmitToContest(www));
	}
	
	[Obfuscar.ObfuscateAttribute]
	IEnumerator WaitForRequestSubmitToContest(WWW www)
	{
		// Suspends the coroutine until the request has finished or failed.
		yield return www;
		// check for errors
		if (www.error == null)
		{			
			// Success requires no transport error and a body of exactly "OK"; any other body,
			// including one with extra whitespace, is reported as failed.
			if (www.text == "OK")
			{
				ShowSubmitToContestResult(true, "RESULT - SUCCESS");
			}
			else
			{
				ShowSubmitToContestResult(false, "RESULT - FAILED");
			}
		}
		else
		{
			ShowSubmitToContestResult(false, "RESULT - FAILED");
		}    
	}	
	
	[Obfuscar.ObfuscateAttribute]
	void ShowSubmitToContestResult(bool success, string message)
	{
		// The result is shown under the fixed title "SUBMIT"; only the message text differs
		// between outcomes.
		scriptQuickResultBox box = m_quickResultBox.GetComponent<scriptQuickResultBox>();
		box.Show("SUBMIT", message, -1.0f);
	}		
	
	[Obfuscar.ObfuscateAttribute]
	public void ClearLevel(bool deselect)
	{
		// Scans every active GameObject and destroys those with level-content tags. Destroy is
		// deferred to the end of the frame, so the objects can still be found later in this frame.
		GameObject[] allObjects = GameObject.FindObjectsOfType( typeof(GameObject) ) as GameObject[];
		foreach (GameObject obj in allObjects)
		{
			string t = obj.tag;			
			if (t == "Polygon" || t == "PolygonVertex" || t == "SpawnPoint" || t == "Base" || t == "BaseBuilding" || t == "Land" || t == "PhysicsObject" || t == "Effect" || t == "Decoration")
			{
				Destroy(obj);
			}
		}
		
		// Passing false keeps the current selection, mode and note.
		if (deselect)
		{
			SelectObject(null);
			m_mode = MODE_SELECT;
			SetNote("HELLO", "Welcome to Editor");
		}		
	}
	
	[Obfuscar.ObfuscateAttribute]
	public void Release()
	{
		// Called when a GUI button is let go; clearing both fields lets scene clicks and keyboard
		// polling resume on the next Update.
		m_guiButtonPressed = GUI_BUTTON_NONE;
		m_mouseInsideGUIButton = false;
	}	
	
	[Obfuscar.ObfuscateAttribute]
	public void DeSelect()
	{		
		// Same effect as the select button plus clearing the selection.
		SetNote("SELECT MODE", "Touch on the object you want to select");		
		m_mode = MODE_SELECT;
		SelectObject(null);
	}
	
	[Obfuscar.ObfuscateAttribute]
	void UpdateKeyboard()
	{
		bool somethingPressed = false;
		
		// Xbox 360 stuff
		float xboxHeadingX = Input.GetAxis("Joy1 - Axis4");
		// Negated so that pushing the stick up gives a positive value, matching the keyboard's
		// vertical axis.
		float xboxHeadingY = -1f * Input.GetAxis("Joy1 - Axis5");
		// Dead zone of 0.2 on both stick axes; when the stick is centred, the keyboard axes are
		// read instead.
		if (Math.Abs(xboxHeadingX) < 0.2f && Math.Abs(xboxHeadingY) < 0.2f)
		{
			xboxHeadingX = Input.GetAxis("Keyboard - Horizontal");
			xboxHeadingY = Input.GetAxis("Keyboard - Vertical");
		}
		
		// The horizontal axis is handled first, so when both axes pass the threshold the vertical
		// result overwrites it. Example: x = -0.5 and y = 0.8 set LEFT, then UP, and UP wins.
		if (Math.Abs(xboxHeadingX) > 0.2f)		
		{
			if (xboxHeadingX < 0)
			{
				m_guiButtonPressed = GUI_BUTTON_LEFT;
				somethingPressed = true;
			}
			else if (xboxHeadingX > 0)
			{
				m_guiButtonPressed = GUI_BUTTON_RIGHT;
				somethingPressed = true;
			}
		}
		
		if (Math.Abs(xboxHeadingY) > 0.2f)
		{
			if (xboxHeadingY < 0)
			{
				m_guiButtonPressed = GUI_BUTTON_DOWN;
				somethingPressed = true;
			}
			else if (xboxHeadingY > 0)
			{
				m_guiButtonPressed = GUI_BUTTON_UP;
				somethingPressed = true;
			}
		}

		// Resets the code only on the first idle frame after keyboard input, so a button held
		// through the UI is not wiped every frame.
		if (m_lastFrameKeyboardPressed && !somethingPressed)
		{
			m_guiButtonPressed = GUI_BUTTON_NONE;
		}
		m_lastFrameKeyboardPressed = somethingPressed;
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void SetNote(string title, string text)
	{
		// An empty title keeps the current title and changes only the text.
		if (title != string.Empty)
		{
			m_noteTitle = title;
		}
		m_noteText = text;
	}
	
	private void Update()
	{
		if (ControlsDisabled)
		{
			return;
		}
		// Pushes the selection and note to the UI before input is processed, so changes made later
		// in this frame appear on the next frame.
		m_editorNGUI.UpdateSelectedObject(m_selectedObject, m_noteText, m_noteTitle);
		
		bool guiButtonPressedThisFrame = false;
		// The left mouse button and joystick button 2 both act as the pointer press and release.
		bool releasePressed = Input.GetMouseButtonUp(0) || (Input.GetKeyUp(KeyCode.JoystickButton2));
		bool pressPressed = Input.GetMouseButtonDown(0) || (Input.GetKeyDown(KeyCode.JoystickButton2));		
		
		if (pressPressed) m_mousePressedDown = true;
		if (releasePressed) m_mousePressedDown = false;
		
		// Pushes the depth slider value (sm_depth) into the selected polygon or decoration at the
		// start of the frame. The block at the end of Update pulls depth back from whatever is
		// selected after this frame's changes, so a newly selected object's depth updates the
		// slider rather than being overwritten by it.
		if (m_selectedObject != null)
		{
			GameObject go = m_selectedObject.gameObject;		
			if (go.tag == "PhysicsObject")
			{
				scriptEditorPhysicsObject op = go.GetComponent<scriptEditorPhysicsObject>();
				m_previousPhysicsObjectType = op.m_type;
				m_previousPhysicsObjectScale = op.m_scale;
			}
			else if (go.tag == "Polygon")
			{
				scriptEditorPolygon ep = go.GetComponent<scriptEditorPolygon>();
				ep.m_depth = sm_depth;
			}
			else if (go.tag == "Decoration")
			{
				scriptDecoration dp = go.GetComponent<scriptDecoration>();
				dp.m_depth = sm_depth;
			}			
		}
		
		// The dragged object follows the pointer projected onto the z = 0 plane until the press is
		// released.
		if (m_movingObject != null)
		{	
			if (releasePressed)
			{
				m_movingObject = null;	
			}						
			else
			{
				Vector2 mPoint = GetMouseOnEditorPlane();
				MoveToNewPosition(m_movingObject, new Vector3(mPoint.x, mPoint.y, 0.0f));
			}			
		}
		
		// The countdown only runs while in add mode with no GUI button held and the pointer off
		// the GUI; otherwise the else branch cancels any pending add.
		if (m_mode == MODE_ADD && m_guiButtonPressed == GUI_BUTTON_NONE && !m_mouseInsideGUIButton)
		{
			if (m_addObjectDelay >= 0)
			{
				m_addObjectDelay--;
				if (m_addObjectDelay < 0)
				{
					Vector2 addPos = m_addObjectPos;
					// The remembered physics type is used only for physics objects; the remembered
					// scale is passed for every kind.
					Transform t = AddNewObject(m_adding, addPos, m_levelItemPrefabs, m_adding == ADD_PHYSICS_OBJECT ? m_previousPhysicsObjectType : 0, m_previousPhysicsObjectScale);
					if (m_addObjectType == ADD_POLYGON)
					{
						m_adding = ADD_POLYGON_VERTEX;
						SelectObject(t);
						SetNote(string.Empty, "Now place the vertices");
					}
					else if (m_addObjectType == ADD_POLYGON_VERTEX)
					{
						if (m_selectedObject == null)
						{
							SelectObject(AddNewObject(ADD_POLYGON, addPos, m_levelItemPrefabs, m_previousPhysicsObjectType, m_previousPhysicsObjectScale));
						}
						scriptEditorPolygon ep = m_selectedObject.GetComponent<scriptEditorPolygon>();
						ep.AddVertex(t, true);
						ep.RecreateMesh();
						SetNote(string.Empty, "Now place the other vertices");
					}					
				}
			}
		}
		else
		{
			m_addObjectDelay = -1;
		}
		
		// Keyboard and stick are ignored while the pointer is over a GUI button, so they cannot
		// replace the button code the UI set.
		if (!m_mouseInsideGUIButton)
		{
			UpdateKeyboard();
		}		
		
		if (m_guiButtonPressed != GUI_BUTTON_NONE && !sm_handledExternally.Contains(m_guiButtonPressed))
		{
			// Pan and zoom speed grow with zoom. The size is normalized to 0..1 across
			// ZOOM_MIN..ZOOM_MAX and mapped to 5..15. Example: size 1750 gives 0.5, then 10, so
			// step = deltaTime * 1000.
			float zoomStep = (m_camera.GetComponent<Camera>().orthographicSize - ZOOM_MIN)/(ZOOM_MAX - ZOOM_MIN);
			zoomStep = 5f + zoomStep * 10.0f;
			
			float step = Time.deltaTime * 100f * zoomStep;
			
			if (m_guiButtonPressed == GUI_BUTTON_MAIN)
			{
				// The level is stored in the static backup before the scene change, so Start can
				// restore it when the editor is opened again.
				sm_levelBackup = GetLevelAsString(m_levelItemPrefabs);
				scriptSaveGameManager.NNUKE_SaveGame(false);
				Application.LoadLevel("sceneMainMenu");
			}
			else if (m_guiButtonPressed == GUI_BUTTON_CLEAR)
			{
				m_clearPressed = true;
			}
			
			else if (m_guiButtonPressed == GUI_BUTTON_TEST)
			{
				// Testing needs at least one player spawn point. The level travels to the test
				// scene through the static sm_testLevel, and the loading screen then loads it.
				if (scriptSpawnPoint.sm_instancesPlayer.Count <= 0)
				{
					SetNote("ERROR", "The level has no player spawn points!");					
				}
				else
				{
					scriptGameController.sm_testLevel = GetLevelAsString(m_levelItemPrefabs);
					scriptLoadingScreenManager.sm_loadNextSceneName = "sceneTestLevel";
					Application.LoadLevel("sceneLoadingScreen");
				}
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DELETE)
			{				
				SetNote("DELETE MODE", "Touch on the object you want to delete");
				m_mode = MODE_DELETE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_CLONE)
			{
				SetNote("CLONE MODE", "Touch on the object you want to clone");
				m_mode = MODE_CLONE;
				// Entering clone mode always starts at the picking step, with no copied data.
				m_cloneMode = 0;
				m_clonedObjectString = null;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SELECT)
			{				
				SetNote("SELECT MODE", "Touch on the object you want to select");
				m_mode = MODE_SELECT;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_POLYGON)
			{
				SetNote("CREATE POLYGON", "Touch on the screen to create a new polygon");
				m_mode = MODE_ADD;
				m_adding = ADD_POLYGON_VERTEX;
				// Every add button clears the selection; for polygons, this makes the first click
				// create a new polygon instead of extending the selected one.
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SPAWN_POINT)
			{
				SetNote("CREATE SPAWN POINT", "Touch on the screen to create a new spawn point");
				m_mode = MODE_ADD;
				m_adding = ADD_SPAWN_POINT;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BASE)
			{				
				SetNote("CREATE BASE", "Touch on the screen to create a new base");
				m_mode = MODE_ADD;
				m_adding = ADD_BASE;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_PHYSICS)
			{
				SetNote("CREATE PHYSICS OBJECT", "Touch on the screen to create a new loose, physics object");
				m_mode = MODE_ADD;
				m_adding = ADD_PHYSICS_OBJECT;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DECORATIONS)
			{
				SetNote("CREATE A DECORATION", "Touch on the screen to create a new decoration sprite");
				m_mode = MODE_ADD;
				m_adding = ADD_DECORATION;
				SelectObject(null);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_UP)
			{                
				// Pan, zoom, scale and rotate are multiplied by Time.deltaTime and keep the button
				// code set, so they repeat smoothly for as long as the button is held.
				m_camera.position += new Vector3(0.0f, step, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_DOWN)
			{               
				m_camera.position += new Vector3(0.0f, -step, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_LEFT)
			{                
				m_camera.position += new Vector3(-step, 0.0f, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_RIGHT)
			{                
				m_camera.position += new Vector3(step, 0.0f, 0.0f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ZOOM_OUT)
			{				
				// Zoom uses half the pan step; a larger orthographic size shows more of the level,
				// and CameraZoom clamps the result.
				CameraZoom(step*0.5f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ZOOM_IN)
			{				
				CameraZoom(-step*0.5f);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SCALE_UP)
			{	
				// Scaling multiplies by 1 plus this amount on each frame, which compounds.
				// Example: at deltaTime 0.02, the factor is 1.01 per frame.
				ScaleObject(m_selectedObject, 0.5f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_SCALE_DOWN)
			{	
				ScaleObject(m_selectedObject, -0.5f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ROTATE_LEFT)
			{	
				RotateObject(m_selectedObject, 40f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ROTATE_RIGHT)
			{	
				RotateObject(m_selectedObject, -40f * Time.deltaTime);
			}
			else if (m_guiButtonPressed == GUI_BUTTON_FLIP_X)			
			{
				// Flips reset the code at once, so one press flips only once.
				FlipObject(m_selectedObject, -1f, 1f);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_FLIP_Y)			
			{
				FlipObject(m_selectedObject, 1f, -1f);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_TYPE_PREV)
			{
				// ChangeType may destroy the object and return a replacement, so the selection is
				// set again to the transform it returns.
				SelectObject(ChangeType(m_selectedObject, -1));				
			}
			else if (m_guiButtonPressed == GUI_BUTTON_TYPE_NEXT)
			{
				SelectObject(ChangeType(m_selectedObject, 1));	
			}	
			else if (m_guiButtonPressed == GUI_BUTTON_BACKGROUND_PREV)
			{
				// Wraps from 0 to the last index (3 for four names); the value is stored in the
				// level string under "bim".
				sm_backgroundID--;
				if (sm_backgroundID < 0)
				{
					sm_backgroundID = BACKGROUND_NAMES.Length - 1;
				}
				
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BACKGROUND_NEXT)
			{
				sm_backgroundID++;
				if (sm_backgroundID >= BACKGROUND_NAMES.Length)
				{
					sm_backgroundID = 0;
				}			
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BGM_PREV)
			{
				sm_bgmID--;
				if (sm_bgmID < 0)
				{
					sm_bgmID = BGM_NAMES.Length - 1;
				}
				// Music changes are heard immediately; the index is saved under "bgm".
				scriptBGMManager.Play(sm_bgmID);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_BGM_NEXT)
			{
				sm_bgmID++;
				if (sm_bgmID >= BGM_NAMES.Length)
				{
					sm_bgmID = 0;
				}
				scriptBGMManager.Play(sm_bgmID);
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}	
			else if (m_guiButtonPressed == GUI_BUTTON_USE_GRAVITY)
			{				
				// The toggle value goes to the selected object only if it is a physics object;
				// otherwise the press is consumed with no effect.
				if (m_selectedObject != null)
				{
					GameObject go = m_selectedObject.gameObject;
					if (go.tag == "PhysicsObject")
					{
						scriptEditorPhysicsObject po = go.GetComponent<scriptEditorPhysicsObject>();
						po.m_useGravity = m_guiButtonBool;
					}
				}
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_IS_STATIC)
			{				
				if (m_selectedObject != null)
				{
					GameObject go = m_selectedObject.gameObject;
					if (go.tag == "PhysicsObject")
					{
						scriptEditorPhysicsObject po = go.GetComponent<scriptEditorPhysicsObject>();
						po.m_isStatic = m_guiButtonBool;
					}
				}
				m_guiButtonPressed = GUI_BUTTON_NONE;
			}
			else if (m_guiButtonPressed == GUI_BUTTON_ADD_VERTICES)
			{
				// While this is on, clicking one vertex and then a neighbouring vertex of the same
				// polygon in select mode inserts a new vertex between them.
				sm_addVertices = m_guiButtonBool;
				m_guiButtonPressed = GUI_BUTTON_NONE;
				if (sm_addVertices)
				{
					SetNote(m_noteTitle, "Touch on two adjacent vertices to create a new vertex between them");	
				}
			}
		}
		else if (!m_mouseInsideGUIButton && !guiButtonPressedThisFrame)
		{
			if (m_mode == MODE_SELECT)
			{				
				if (pressPressed)
				{
					Transform t = GetObjectUnderMouse();
					// Vertex insertion needs two different vertices of the same polygon, the
					// selected one and the clicked one; the polygon creates the new vertex.
					if (t != null && m_selectedObject != null && t != m_selectedObject)
					{
						if (t.gameObject.tag == "PolygonVertex" && 
						    m_selectedObject.gameObject.tag == "PolygonVertex" && 
						    sm_addVertices)
						{
							scriptEditorPolygonVertex pv = t.GetComponent<scriptEditorPolygonVertex>();
							scriptEditorPolygonVertex pv2 = m_selectedObject.GetComponent<scriptEditorPolygonVertex>();
							if (pv.m_polygon == pv2.m_polygon)
							{
								scriptEditorPolygon p = pv.m_polygon.GetComponent<scriptEditorPolygon>();
								p.CreateNewVertex(t, m_selectedObject, m_levelItemPrefabs);
							}
							
						}
					}
					
					// A click on empty space passes null and clears the selection.
					SelectObject(t);
					m_selectionMousePos = GetPointerPosition();
					
					if (m_selectedObject == null)
					{
						SetNote("SELECT MODE", "Touch on the object you want to select");
					}
					else
					{			
						SetNote("SELECT MODE", "Object selected");
					}
				}
				
				// When nothing is selected, holding the press and sliding onto an object selects
				// it and starts dragging it at once.
				if (!pressPressed && m_mousePressedDown && m_selectedObject == null)
				{
					Transform t = GetObjectUnderMouse();
					if (t != null)
					{
						SelectObject(t);
						m_movingObject = t;
						SetNote("SELECT MODE", "Object selected");
					}
				}
				
				if (m_mousePressedDown && m_selectedObject != null &&  m_movingObject == null)
				{
					// A selected object starts following the pointer once the held pointer has
					// moved more than 10 screen pixels from where it was selected.
					if ((m_selectionMousePos - GetPointerPosition()).magnitude > 10f)
					{
						m_movingObject = m_selectedObject;
					}
				}
			}
			else if (m_mode == MODE_DELETE)
			{				
				if (pressPressed)
				{
					DeleteObjectAtMousePosition();
				}			
			}
			else if (m_mode == MODE_CLONE)
			{				
				if (m_cloneMode == 0)
				{
					if (pressPressed)
					{
						Transform t = GetObjectUnderMouse();
						if (t != null)
						{
							SelectObject(t);
							// An empty string means the object has no serialized form (for example
							// a polygon with fewer than three vertices), so it cannot be cloned.
							m_clonedObjectString = GetGameObjectAsString(t.gameObject, LEVEL_DATA_SEPARATOR);
							if (m_clonedObjectString == null || m_clonedObjectString == string.Empty)
							{
								m_clonedObjectString = null;
								SetNote(m_noteTitle, "Error! The object cannot be cloned. Please try another one...");
							}
							else
							{
								SetNote(m_noteTitle, "Now touch on the screen where you want a clone to appear");
								m_cloneMode = 1;
							}
						}
					}
				}
				else
				{					
					if (pressPressed)
					{
						Transform t = GetObjectUnderMouse();
						if (t != null)
						{
							// Clicking an object while placing copies selects it and leaves clone
							// mode.
							SelectObject(t);
							m_mode = MODE_SELECT;
							SetNote("SELECT MODE", "Object selected");
						}						
						else
						{
							// The selection is serialized again before each copy, so edits made
							// since picking the source are included.
							m_clonedObjectString = GetGameObjectAsString(m_selectedObject.gameObject, LEVEL_DATA_SEPARATOR);
							CreateCloneFromString(m_clonedObjectString, GetMouseOnEditorPlane(), m_levelItemPrefabs);													
						}
					}
				}				
			}
			else if (m_mode == MODE_ADD)
			{				
				if (pressPressed)
				{
					// Clicking an existing object selects it instead of adding. In polygon-vertex
					// mode, hits on polygon land count as empty, so vertices can still be placed
					// over an existing polygon.
					Transform t = GetObjectUnderMouse(m_adding != ADD_POLYGON_VERTEX);
					if (t != null)
					{
						SelectObject(t);
						m_mode = MODE_SELECT;
						SetNote("SELECT MODE", "Object selected");
					}			
					else
					{
						m_addObjectPos = GetMouseOnEditorPlane();
						// Stores the click point and starts the countdown that the add block above
						// finishes.
						m_addObjectDelay = 6;
						m_addObjectType = m_adding;
					}	
				}
			}
		}
		
		// Pulls the settings of the selection as it stands after this frame's changes back into
		// the static fields and refreshes the matching UI controls.
		if (m_selectedObject != null)
		{	
			string selectedTag = m_selectedObject.gameObject.tag;
			if (selectedTag == "Polygon")
			{
				scriptEditorPolygon p = m_selectedObject.GetComponent<scriptEditorPolygon>();				
				if (sm_depth != p.m_depth)
				{
					sm_depth = p.m_depth;
					scriptEditorNGUI.SetDepthSliderValue();
				}
			}
			else if (selectedTag == "PhysicsObject")
			{
				scriptEditorPhysicsObject po = m_selectedObject.GetComponent<scriptEditorPhysicsObject>();
				sm_useGravity = po.m_useGravity;
				sm_isStatic = po.m_isStatic;
				scriptEditorNGUI.SetUseGravityValue();
				scriptEditorNGUI.SetIsStaticValue();
			}
			else if (selectedTag == "Decoration")
			{
				scriptDecoration d = m_selectedObject.GetComponent<scriptDecoration>();				
				if (sm_depth != d.m_depth)
				{
					sm_depth = d.m_depth;
					scriptEditorNGUI.SetDepthSliderValue();
				}
			}
		}
		
		// The Delete key removes whatever is under the pointer in any mode.
		if (Input.GetKeyDown(KeyCode.Delete))
		{
			DeleteObjectAtMousePosition();
		}
		
		Vector3 pos = m_camera.transform.position;
		// The light follows the camera in x and y while keeping its own z.
		m_light.transform.position = new Vector3(pos.x, pos.y, m_light.transform.position.z);
		
		Vector3 bgPos = m_cameraBackground.transform.position;
		// Parallax: the background moves at 0.3 of the camera's x and y. Example: a camera at x =
		// 1000 puts the background at x = 300.
		bgPos.x = pos.x * 0.3f;
		bgPos.y = pos.y * 0.3f;
		m_cameraBackground.transform.position = bgPos;
	}
	
	[Obfuscar.ObfuscateAttribute]
	private static void MoveToNewPosition(Transform objT, Vector3 pos)
	{
		Vector3 oldPos = objT.position;
		// The movement delta is kept so a base's separate building can be moved by the same
		// amount.
		Vector3 diff = pos - oldPos;		
		
		objT.position = pos;		
		GameObject go = objT.gameObject;
		
		if (go.tag == "Polygon")
		{
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			// Polygons and vertices refresh their derived data after the move, so the mesh matches
			// the new position.
			p.UpdateChanges();
		}
		else if (go.tag == "PolygonVertex")
		{
			scriptEditorPolygonVertex p = go.GetComponent<scriptEditorPolygonVertex>();			
			p.RecalculateOffset(true);
			scriptEditorPolygon pol = p.m_polygon.GetComponent<scriptEditorPolygon>();
			pol.Update();
		}
		else if (go.tag == "Base")
		{
			scriptBase baseScript = go.GetComponent<scriptBase>();
			if (baseScript.m_building != null)
			{
				// The building is a separate object, so it is moved by the same delta to keep its
				// offset. Example: a base moving from (0,0) to (100,20) moves its building by
				// (100,20).
				baseScript.m_building.position += diff;				
			}
		}
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void DeleteObjectAtMousePosition()
	{
		Transform t = GetObjectUnderMouse();
		if (t != null)
		{
			string tag = t.gameObject.tag;
			if (tag == "Polygon")
			{
				scriptEditorPolygon p = t.GetComponent<scriptEditorPolygon>();
				// A polygon is reset before it is destroyed; a vertex is first removed from its
				// polygon's list and the mesh is rebuilt, so the polygon no longer refers to it.
				p.Reset();
			}
			else if (tag == "PolygonVertex")
			{
				scriptEditorPolygonVertex pv = t.GetComponent<scriptEditorPolygonVertex>();
				Transform poly = pv.m_polygon;
				scriptEditorPolygon p = poly.GetComponent<scriptEditorPolygon>();
				p.RemoveVertex(t);
				p.RecreateMesh();
			}
			
			if (m_selectedObject == t.transform)
			{
				// The selection is cleared before Destroy so it never points at the object being
				// destroyed.
				SelectObject(null);
			}
			
			Destroy(t.gameObject);
		}
	}
	
	
	[Obfuscar.ObfuscateAttribute]
	private void SelectObject(Transform t)
	{
		// The old selection is hidden first and the new one shown after. When both belong to the
		// same polygon, this order leaves the vertices visible.
		SelectObjectInternal(m_selectedObject, false);
		
		SelectObjectInternal(t, true);
		
		m_selectedObject = t;
	}	
	
	[Obfuscar.ObfuscateAttribute]
	private void SelectObjectInternal(Transform t, bool selected)
	{
		// Null clears or sets nothing; only polygons and their vertices change visibly when
		// selected.
		if (t == null)
		{
			return;
		}
		
		string tag = t.gameObject.tag;
		if (tag == "Polygon")
		{
			scriptEditorPolygon p = t.GetComponent<scriptEditorPolygon>();
			p.SetVerticesVisibility(selected);
		}
		else if (tag == "PolygonVertex")
		{
			scriptEditorPolygonVertex pv = t.GetComponent<scriptEditorPolygonVertex>();
			scriptEditorPolygon p = pv.m_polygon.GetComponent<scriptEditorPolygon>();
			p.SetVerticesVisibility(selected);
		}		
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void CameraZoom(float zoomAdder)
	{                      
		Camera cam = m_camera.GetComponent<Camera>();
		
		// Clamped to ZOOM_MIN..ZOOM_MAX. Example: 2990 + 20 gives 3010, which is cut to 3000.
		cam.orthographicSize += zoomAdder;
		if (cam.orthographicSize < ZOOM_MIN)
		{	
			cam.orthographicSize = ZOOM_MIN;
		}
		else if (cam.orthographicSize > ZOOM_MAX)
		{	
			cam.orthographicSize = ZOOM_MAX;
		}
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void RotateObject(Transform objT, float rotation)
	{		
		GameObject go = objT.gameObject;	
		if (go.tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject op = go.GetComponent<scriptEditorPhysicsObject>();
			op.Rotate(rotation);
		}
		else if (go.tag == "Polygon")
		{
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			p.Rotate(rotation);
		}
		else if (go.tag == "Decoration")
		{
			scriptDecoration d = go.GetComponent<scriptDecoration>();
			d.Rotate(rotation);
		}
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void FlipObject(Transform objT, float xMul, float yMul)
	{
		GameObject go = objT.gameObject;	
		if (go.tag == "Polygon")
		{
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			p.Flip(xMul, yMul);
		}
		else if (go.tag == "Decoration")
		{
			scriptDecoration d = m_selectedObject.GetComponent<scriptDecoration>();
			d.Flip(xMul, yMul);
		}
	}
	
	[Obfuscar.ObfuscateAttribute]
	private void ScaleObject(Transform objT, float direction)
	{
		float scale = 1.0f + direction;
		GameObject go = objT.gameObject;	
		
		if (go.tag == "Polygon")
		{
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			p.Scale(scale);
		}
		else if (go.tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject op = go.GetComponent<scriptEditorPhysicsObject>();
			op.Scale(scale);
		}
		else if (go.tag == "Base")
		{
			scriptBase b = go.GetComponent<scriptBase>();
			b.Scale(scale);
		}
		else if (go.tag == "Decoration")
		{
			scriptDecoration d = go.GetComponent<scriptDecoration>();
			d.Scale(scale);
		}
	}
	
	[Obfuscar.ObfuscateAttribute]
	private Transform ChangeType(Transform objT, int direction)
	{
		GameObject go = objT.gameObject;		
		string tag = go.tag;
		// Polygons change type in place. Bases, decorations, physics objects and spawn points are
		// destroyed and rebuilt from a different prefab, carrying over the state read before
		// Destroy.
		if (tag == "Polygon")
		{
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			p.ChangeType(direction);
		}
		else if (tag == "Base")
		{			
			scriptBase b = go.GetComponent<scriptBase>();
			int newType = b.ChangeType(direction);
			
			
			Vector3 pos = objT.position, bPos = pos;
			bool hasBuilding = b.m_building != null;
			if (hasBuilding)
			{
				bPos = b.m_building.position;				
			}
			float scale = b.m_scale;
			Destroy(go);
			
			// The base keeps its position and scale. Its building is moved back to where it was,
			// or removed if the old base had none.
			objT = AddNewObject(ADD_BASE, pos, m_levelItemPrefabs, newType, scale, 0f, true);
			b = objT.GetComponent<scriptBase>();			
			if (hasBuilding)
			{
				b.m_building.position = bPos;
			}
			else
			{
				b.RemoveBuilding();
			}
		}
		else if (tag == "Decoration")
		{
			scriptDecoration d = go.GetComponent<scriptDecoration>();
			int newType = d.ChangeType(direction);
			
			
			Vector3 pos = objT.position;			
			float scale = d.m_scale;
			float depth = d.m_depth;
			float rotation = objT.rotation.eulerAngles.z;
			float fX = d.m_flipX;
			float fY = d.m_flipY;
			Destroy(go);
			
			objT = AddNewObject(ADD_DECORATION, pos, m_levelItemPrefabs, newType, scale, rotation, false);
			d = objT.GetComponent<scriptDecoration>();
			// Depth and flip are not parameters of AddNewObject, so they are copied onto the new
			// decoration afterwards.
			d.m_depth = depth;
			d.m_flipX = fX;
			d.m_flipY = fY;
		}
		else if (tag == "PhysicsObject")
		{
			scriptEditorPhysicsObject p = go.GetComponent<scriptEditorPhysicsObject>();
			int newType = p.ChangeType(direction);
			
			
			Vector3 pos = objT.position;			
			float scale = p.m_scale;
			bool useGravity = p.m_useGravity;
			bool isStatic = p.m_isStatic;
			float rotation = objT.rotation.eulerAngles.z;
			Destroy(go);
			
			// While a network session runs as server or client, AddNewObject returns null for
			// physics objects, so the caller ends up selecting nothing.
			objT = AddNewObject(ADD_PHYSICS_OBJECT, pos, m_levelItemPrefabs, newType, scale, rotation, useGravity, isStatic);
		}
		else if (tag == "SpawnPoint")
		{
			scriptSpawnPoint p = go.GetComponent<scriptSpawnPoint>();			
			int type = p.m_type;
			int newType = p.ChangeType(direction);			
			p.m_type = type;
			
			Vector3 pos = objT.position;			
			Destroy(go);
			
			objT = AddNewObject(ADD_SPAWN_POINT, pos, m_levelItemPrefabs, newType);			
		}
		
		// Resetting the code makes one press change the type only once.
		m_guiButtonPressed = GUI_BUTTON_NONE;
		return objT;
	}
	
	[Obfuscar.ObfuscateAttribute]
	public string GetTypeString(Transform objT)
	{
		GameObject go = objT.gameObject;		
		string tag = go.tag;
		// Tags not handled here produce an empty string.
		string ret = string.Empty;
		if (tag == "Polygon")
		{			
			scriptEditorPolygon p = go.GetComponent<scriptEditorPolygon>();
			ret = p.GetTypeString();
		}
		else if (tag == "Base")
		{
			scriptBase s = go.GetComponent<scriptBase>();
			ret = s.GetTypeString();
		}
		else if (tag == "PhysicsObject")
		{			
			scriptEditorPhysicsObject p = go.GetComponent<scriptEditorPhysicsObject>();
			ret = p.GetTypeString();
		}
		else if (tag == "Decoration")
		{			
			scriptDecoration d = go.GetComponent<scriptDecoration>();
			ret = d.GetTypeString();
		}
		else if (tag == "SpawnPoint")
		{			
			scriptSpawnPoint sp = go.GetComponent<scriptSpawnPoint>();
			ret = sp.GetTypeString();
		}
		return ret;
	}
	
	[Obfuscar.ObfuscateAttribute]
	public static string GetLevelAsString(Transform prefabsT)
	{
		scriptLevelItemPrefabs levelItemPrefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
		string allData = string.Empty;
		const string sep = LEVEL_DATA_SEPARATOR;
		
		// Only the first camera's position and size are saved.
		Transform camT = levelItemPrefabs.m_cameras[0];
		Vector3 pos = camT.position;
		
		// We support multiple cameras as we have multiple quality sets but only one cam will be valid at a time
		// =>  ALL CAMERAS WILL BE SET IF LOADING A LEVEL
		
		allData += "cam" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep + f2S(camT.GetComponent<Camera>().orthographicSize, 3) + sep;
		// Every value is followed by the separator, so the string ends with one. Splitting it
		// leaves a trailing empty token, which the parser's default case consumes.
		allData += "scr" + sep + scriptMisc.BoolToInt(sm_scrollX) + sep + scriptMisc.BoolToInt(sm_scrollY) + sep;
		allData += "gra" + sep + sm_gravity + sep;
		allData += "bim" + sep + sm_backgroundID + sep;
		allData += "bgm" + sep + sm_bgmID + sep; 

		GameObject[] allObjects = GameObject.FindObjectsOfType(typeof(GameObject)) as GameObject[];
		foreach (GameObject obj in allObjects)
		{
			// Vertices and base buildings have no records of their own; they are written inside
			// their polygon's or base's record. Records appear in the order FindObjectsOfType
			// returns the objects.
			if (obj.tag == "SpawnPoint" || obj.tag == "Base" || obj.tag == "PhysicsObject" || obj.tag == "Polygon" || obj.tag == "Decoration")
			{
				allData += GetGameObjectAsString(obj, sep);
			}
		}
		
		return allData;
	}
	
	[Obfuscar.ObfuscateAttribute]
	public static Transform CloneObject(Transform objT, Vector3 pos, Transform prefabsT)
	{
		string objData = GetGameObjectAsString(objT.gameObject, LEVEL_DATA_SEPARATOR);
		// Serialize, then rebuild at the new position; this reuses the save and load path, so
		// clones follow the same rules as loading.
		if (objData == null)
		{
			return null;
		}
		
		return CreateCloneFromString(objData, pos, prefabsT);
	}
	
	[Obfuscar.ObfuscateAttribute]
	public static Transform CreateCloneFromString(string data, Vector3 pos, Transform prefabsT)
	{
		char usedSep = ' ';
		// With no ';' anywhere in the data, the words are split on spaces instead.
		if (data.Contains(LEVEL_DATA_SEPARATOR)) usedSep = LEVEL_DATA_SEPARATOR[0];
		
		string[] words = data.Split(new char[] { usedSep });
		
		int i = 0;
		// Only the first record is parsed, because a clone string holds a single object.
		Transform t = ParseObjectFromArray(words, 0, out i, prefabsT);
		if (t == null)
		{
			return null;
		}
		
		// Moving the rebuilt root to the target also runs the same tag-specific follow-up as a
		// drag.
		MoveToNewPosition(t, pos);
		return t;
	}
	
	[Obfuscar.ObfuscateAttribute]
	public static void LoadLevelFromString(string data, Transform prefabsT)
	{
		char usedSep = ' ';
		if (data.Contains(LEVEL_DATA_SEPARATOR)) usedSep = LEVEL_DATA_SEPARATOR[0];
		
		string[] words = data.Split(new char[] { usedSep });        
		
		// Each call consumes one record and reports the next index through i. Unknown tokens
		// consume one word, so the loop always advances. Example: "bim;2;" splits into
		// "bim","2","" and takes two calls. Objects already in the scene are left in place.
		int max = words.Length, i = 0;
		while (i < max)
		{
			ParseObjectFromArray(words, i, out i, prefabsT);			
		}
		// Starts the music for the bgm index read from the data, or the current index if the data
		// had none.
		scriptBGMManager.Play(sm_bgmID);
	}
	
	[Obfuscar.ObfuscateAttribute]
	public static Transform ParseObjectFromArray(string[] words, int start, out int i, Transform prefabsT)
	{
		Transform newT = null;		
		float x, y, scale, rotation;
		bool useGravity, isStatic;
		float mulObj = 1f;
		
		i = start;
		
		// The first word selects the record type; each case consumes exactly the words its writer
		// emitted.
		switch (words[i++])
		{
			case "scr": sm_scrollX = scriptMisc.IntToBool(int.Parse(words[i++])); sm_scrollY = scriptMisc.IntToBool(int.Parse(words[i++])); break;
			case "cam": 
				x = float.Parse(words[i++]); y = float.Parse(words[i++]); float size = float.Parse(words[i++]);
				scriptLevelItemPrefabs levelItemPrefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
				foreach (Transform t in levelItemPrefabs.m_cameras)
				{
					// All cameras receive the same position at z = -1100 and the same orthographic
					// size.
					t.position = new Vector3(x, y, -1100f);
					t.GetComponent<Camera>().orthographicSize = size;
				}
				break;
			case "gra": sm_gravity = float.Parse(words[i++]); break;			
			case "bim": sm_backgroundID = int.Parse(words[i++]); break;
			case "bgm": sm_bgmID = int.Parse(words[i++]); break;
			
			// "a0" has no depth and absolute vertex positions; "a0+" adds depth; "aA" adds depth
			// and stores vertices relative to the origin. Example: aA origin (100,50) and offset
			// (10,0) give a vertex at (110,50).
			case "a0": 
			case "a0+":
			case "aA":
				// a = polygon
				x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;				
				newT = AddNewObject(ADD_POLYGON, new Vector3(x, y, 0.0f), prefabsT);
				
				scriptEditorPolygon po = newT.GetComponent<scriptEditorPolygon>();
				
				po.m_type = int.Parse(words[i++]);
				if (words[start] != "a0")
				{
					po.m_depth = float.Parse(words[i++]);
				}	
				
				int verts = int.Parse(words[i++]);
				List<Transform> vs = new List<Transform>();
				// A new list replaces any vertex list from the prefab before vertices are added.
				po.m_vertices = vs;
				if (words[start] == "aA")
				{
					for (int k = 0; k < verts; k++)
					{
						float dx = float.Parse(words[i++]) * mulObj; float dy = float.Parse(words[i++]) * mulObj;                        
						po.AddVertex(AddNewObject(ADD_POLYGON_VERTEX, 
						                          new Vector3(x + dx, y + dy, 0.0f), 
						                          prefabsT), false);
					}
				}
				else
				{
					for (int k = 0; k < verts; k++)
					{
						// In the absolute forms, x and y are reused for each vertex; the polygon
						// origin has already been used to place the polygon.
						x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;				
						po.AddVertex(AddNewObject(ADD_POLYGON_VERTEX, 
						                          new Vector3(x, y, 0.0f), 
						                          prefabsT), false);
					}
				}				
				
				po.RecreateMesh();
				break;
			case "a1":
			case "a1+":
				// spawn point
				x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;
				int spawnPointType = 0;
				// Plain "a1" records carry no type and create spawn point type 0.
				if (words[start] == "a1+")
				{
					spawnPointType = int.Parse(words[i++]);
				}
				newT = AddNewObject(ADD_SPAWN_POINT, new Vector3(x, y, 0.0f), prefabsT, spawnPointType);
				break;
			case "a2":
				// base
				x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;
				int type = int.Parse(words[i++]);
				scale = float.Parse(words[i++]) * mulObj;
				newT = AddNewObject(ADD_BASE, new Vector3(x, y, 0.0f), prefabsT, type, scale);
				
				scriptBase sb = newT.GetComponent<scriptBase>();
				// After scale comes either "!b", which removes the building, or a marker followed
				// by the building's x and y. Any word other than "!b" is read as having a
				// building, and i += 1 steps over the marker.
				if (words[i] == "!b")
				{
					i += 1;
					sb.RemoveBuilding();
				}
				else
				{
					i += 1;
					x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;
					sb.m_building.position = new Vector3(x, y, 0.0f);
				}
				break;
			case "a3":
			case "a3+":
				// physics object
				x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;
				type = int.Parse(words[i++]);
				scale = float.Parse(words[i++]) * mulObj;
				rotation = float.Parse(words[i++]);
				// Plain "a3" records default to gravity on and not static; "a3+" reads both from a
				// bit field.
				useGravity = true;
				isStatic = false;
				if (words[start] == "a3+")
				{
					int bits = int.Parse(words[i++]);
					useGravity = (bits & scriptEditorPhysicsObject.MISC_BITS_USE_GRAVITY) != 0;
					isStatic = (bits & scriptEditorPhysicsObject.MISC_BITS_IS_STATIC) != 0;
				}
				newT = AddNewObject(ADD_PHYSICS_OBJECT, new Vector3(x, y, 0.0f), prefabsT, type, scale, rotation, useGravity, isStatic);
				break;
			case "a4"://decoration
				x = float.Parse(words[i++]) * mulObj; y = float.Parse(words[i++]) * mulObj;
				type = int.Parse(words[i++]);
				// Field order is x, y, type, depth, scale, rotation, flipX, flipY, matching the
				// "a4" writer.
				float depth = float.Parse(words[i++]);
				scale = float.Parse(words[i++]) * mulObj;
				rotation = float.Parse(words[i++]);
				newT = AddNewObject(ADD_DECORATION, new Vector3(x, y, 0.0f), prefabsT, type, scale, rotation, false);
				scriptDecoration d = newT.GetComponent<scriptDecoration>();
				d.m_depth = depth;
				d.m_flipX = float.Parse(words[i++]);
				d.m_flipY = float.Parse(words[i++]);
				
				break;
			// Unknown tokens, including the trailing empty one, consume only themselves and return
			// null.
			default: break;
		}
		
		return newT;
	}
	
	[Obfuscar.ObfuscateAttribute]
	private static string GetGameObjectAsString(GameObject gO, string sep)
	{
		Transform objT = gO.transform;
		Vector3 pos = objT.position;
		
		string objStr = string.Empty;
		switch (gO.tag)
		{
			case "Polygon":
				{
					scriptEditorPolygon p = gO.GetComponent<scriptEditorPolygon>();
					List<Transform> verts = p.m_vertices;
					// Polygons with two or fewer vertices produce an empty string, so they are
					// dropped from saves and cannot be cloned. Larger ones are always written in
					// the relative "aA" form.
					if (verts.Count > 2)
					{
						float posOrgX = pos.x, posOrgY = pos.y;
						
						// orgX : orgY : COUNT*{vertX : vertY}
						objStr += "aA" + sep + f2S(posOrgX, 3) + sep + f2S(posOrgY, 3) + sep + p.m_type + sep + f2S(p.m_depth, 3) + sep + verts.Count + sep;
						foreach (Transform t in verts)
						{
							pos = t.position;
							objStr += f2S(pos.x - posOrgX, 3) + sep + f2S(pos.y - posOrgY, 3) + sep;
						}
					}
					break;
				}
			case "SpawnPoint":
				{
					scriptSpawnPoint s = gO.GetComponent<scriptSpawnPoint>();
					// x : y : TYPE
					objStr += "a1+" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep + s.m_type + sep;
					break;
				}
			case "Decoration":
				{
					scriptDecoration d = gO.GetComponent<scriptDecoration>();
					objStr += "a4" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep + d.m_type + sep + f2S(d.m_depth, 3) + sep + f2S(d.m_scale, 3) + sep;
					objStr += f2S(objT.rotation.eulerAngles.z, 3) + sep + f2S(d.m_flipX, 3) + sep + f2S(d.m_flipY, 3) + sep;
					break;				
				}
			case "Base":
				{
					scriptBase s = gO.GetComponent<scriptBase>();
					// x : y : TYPE : SCALE : b : (x2 : y2 | !b)
					objStr += "a2" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep + s.m_type + sep + f2S(s.m_scale, 3) + sep;
					// Writes the "!b" or "b" marker that the "a2" parser checks.
					if (s.m_building == null)
					{
						objStr += "!b" + sep;
					}
					else
					{
						pos = s.m_building.position;
						objStr += "b" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep;
					}
					break;
				}
			case "PhysicsObject":
				{					
					scriptEditorPhysicsObject p = gO.GetComponent<scriptEditorPhysicsObject>();					
					// PrepareForSave runs before the fields are read, so the record reflects the
					// object's state at save time.
					p.PrepareForSave();
					// x : y : TYPE : SCALE : ROTATION : MISCBITS
					objStr += "a3+" + sep + f2S(pos.x, 3) + sep + f2S(pos.y, 3) + sep + p.m_type + sep + f2S(p.m_scale, 3) + sep
						+ f2S(objT.rotation.eulerAngles.z, 3) + sep + p.GetMiscBits() + sep;
					break;
				}
			default: break;
		}
		
		return objStr;
	}
	
	[Obfuscar.ObfuscateAttribute]
	private static string f2S(float val, int decimals = 3)
	{
		// Every coordinate, scale, depth and angle is written with 3 decimals.
		return scriptMisc.FloatToString(val, decimals);
	}
	
	[Obfuscar.ObfuscateAttribute]
	private static Transform AddNewObject(int type, Vector3 position, Transform prefabsT, int subType = -1, float scale = 1, float rotation = 0f, bool useGravity = true, bool isStatic = false)
	{
		scriptLevelItemPrefabs levelItemPrefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
		Transform newT = null;
		
		// The rotation is applied only to decorations and physics objects; every other kind is
		// created unrotated.
		Quaternion q = Quaternion.Euler(0.0f, 0.0f, rotation);
		
		switch (type)
		{
			case ADD_BASE:
				
				if (subType == scriptBase.TYPE_BASE)
				{
					// TYPE_BASE picks the base prefabs and any other subtype picks the repair-shop
					// prefabs, both for the base and for its building.
					newT = (Transform)Instantiate(levelItemPrefabs.m_baseBasePrefab, position, Quaternion.identity);
				}
				else
				{
					newT = (Transform)Instantiate(levelItemPrefabs.m_baseRepairShopPrefab, position, Quaternion.identity);
				}
				
				scriptBase sb = newT.GetComponent<scriptBase>();
				sb.SetScale(scale);
				
				// The building is created 50 units above the base and linked through m_building,
				// which callers later move or remove.
				position.y += 50f;
				Transform building = null;
				if (subType == scriptBase.TYPE_BASE)
				{
					building = (Transform)Instantiate(levelItemPrefabs.m_baseBaseBuildingPrefab, position, Quaternion.identity);
				}
				else
				{
					building = (Transform)Instantiate(levelItemPrefabs.m_baseRepairShopBuildingPrefab, position, Quaternion.identity);
				}                
				
				sb.m_building = building;				                
				break;
			case ADD_DECORATION:
				// Decoration types are validated before indexing the prefab array; spawn point
				// subtypes index their array directly.
				subType = scriptDecoration.ValidateType(subType);
				newT = (Transform)Instantiate(levelItemPrefabs.m_decorationPrefabs[subType], position, q);
				scriptDecoration sd = newT.GetComponent<scriptDecoration>();
				sd.SetScale(scale);
				break;
			case ADD_POLYGON:
				newT = (Transform)Instantiate(levelItemPrefabs.m_polygonPrefab, position, Quaternion.identity);
				break;
			case ADD_SPAWN_POINT:
				newT = (Transform)Instantiate(levelItemPrefabs.m_spawnPointPrefabs[subType], position, Quaternion.identity);
				break;
			case ADD_PHYSICS_OBJECT:
				const bool CLIENTS_IMMEDIATE_RELEASE_VIEW_ALLOCATED_OBJECT_AFTER_DESTROY = false; // true when compiling a level server for your clients
				int miscBits = scriptEditorPhysicsObject.GetMiscBits(useGravity, isStatic);
				// As server, creation is broadcast through SendCreateObject and newT stays null.
				// As client, nothing is created. Only with no network session is the object
				// created and returned here.
				if (Network.isServer)
				{
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, subType, position, scale, q, 
					                                            Vector3.zero, miscBits, 
					                                            scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[subType],
					                                            Network.player.ToString(), CLIENTS_IMMEDIATE_RELEASE_VIEW_ALLOCATED_OBJECT_AFTER_DESTROY ? 0 : -100);
				}
				else if (!Network.isClient)
				{
					newT = scriptGameController.NNUKE_CreatePhysicsObject(subType, position, scale, q, miscBits, prefabsT);
				}
				break;
			case ADD_POLYGON_VERTEX:
				newT = (Transform)Instantiate(levelItemPrefabs.m_polygonVertexPrefab, position, Quaternion.identity);
				break;
			default: break;
		}		
		return newT;
	}
	
	
	
	
	[Obfuscar.ObfuscateAttribute]
	private bool IsLandCloser(Transform t1, Transform t2)
	{
		string tag = t1.gameObject.tag;
		// Applies only when both transforms are Land or Decoration.
		if (tag != "Land" && tag != "Decoration")
		{
			return false;
		}
		
		tag = t2.gameObject.tag;
		if (tag != "Land" && tag != "Decoration")
		{
			return false;
		}
		
		// Returns true when t1's render queue is not higher than t2's. A higher queue draws later,
		// on top, so the tie-break prefers the object drawn over the other.
		if (t1.GetComponent<Renderer>().material.renderQueue > t2.GetComponent<Renderer>().material.renderQueue)
		{
			return false;
		}

		return true;
	}
	
	[Obfuscar.ObfuscateAttribute]
	private Transform GetObjectUnderMouse(bool processLands = true)
	{
		// RaycastAll returns every hit along the ray, not only the first, so the closest valid one
		// is picked below.
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(GetPointerPosition());
		
		RaycastHit[] hits = Physics.RaycastAll(ray);		
		if (hits != null && hits.Length > 0)
		{
			// Find the closest
			int closest = -1;
			float closestDistance = 0f;
			Transform closestT = null;
			
			for (int i = 0; i < hits.Length; ++i)
			{	
				bool valid = false;
				Transform t = hits[i].collider.transform;	
				
				// Must be visible
				if (t.GetComponent<Renderer>() != null && t.GetComponent<Renderer>().enabled)
				{
					valid = true;					
				}				
				
				// Relay?
				if (t.gameObject.tag == "CollisionTransmitter")
				{
					scriptCollisionTransmitter ct = t.GetComponent<scriptCollisionTransmitter>();
					t = ct.m_parent.transform;
					valid = true;
				}	
				
				if (valid)
				{
					if (closest < 0 || hits[i].distance < closestDistance)
					{
						closestDistance = hits[i].distance;
						closest = i;
						closestT = t;
					}
					else if (Math.Abs(hits[i].distance - closestDistance) < 0.001 && IsLandCloser(hits[closest].collider.transform, t))
					{
						closestDistance = hits[i].distance;
						closest = i;
						closestT = t;
					}
				}
			}		
			
			if (closestT == null)
			{
				return null;
			}
			
			string tag = closestT.gameObject.tag;
			
			// Map it to Polygon if Land...
			if (tag == "Land")
			{
				// Land hits are mapped to the polygon whose m_land matches; if no polygon matches,
				// the land transform itself is returned. With processLands false, a closest hit on
				// land gives null even if other objects lie behind it.
				if (processLands)
				{
					GameObject[] allObjects = GameObject.FindObjectsOfType( typeof(GameObject) ) as GameObject[];
					foreach (GameObject obj in allObjects)
					{
						if (obj.tag == "Polygon")
						{
							scriptEditorPolygon p = obj.GetComponent<scriptEditorPolygon>();
							if (p.m_land == closestT)
							{
								closestT = obj.transform;
								break;
							}
						}
					}
				}
				else
				{
					closestT = null;
				}
			}
			
			return closestT;
		}
		
		return null;
	}

	[Obfuscar.ObfuscateAttribute]
	private Vector3 GetPointerPosition()
	{
		Vector3 mousePos = Input.mousePosition;
		
		Vector3 nguiGuiPosition = Vector3.zero;
		// While NGUI has a selected object and the editor UI reports its selector sprite's screen
		// position, that position replaces the mouse position as the pointer.
		if (UICamera.selectedObject != null && m_editorNGUI.GetSelectorSpriteScreenPosition(ref nguiGuiPosition))
		{
			mousePos = nguiGuiPosition;
		}
		
		return mousePos;
	}
	
	
	[Obfuscar.ObfuscateAttribute]
	private Vector2 GetMouseOnEditorPlane()
	{
		Vector3 mousePos = GetPointerPosition();	
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(mousePos);
		float dist = 0f;
		
		// The ray is intersected with the z = 0 plane, and the hit point is returned as a Vector2,
		// dropping z.
		m_plane.Raycast(ray, out dist);
		return ray.origin + ray.direction * dist;
	}
}
