using UnityEngine;
using static StartScenes;

// sceneEditor as it held the level editor (the scene is a Unity asset that is not part of the
// source): the controller with its camera (Camera.main), background camera and light, the level
// item prefabs of the in-game scene (InGameScene) with "Polygon Manager", the background manager,
// and the NGUI front-end (scriptEditorNGUI) with its labels, context controls, depth slider and
// check boxes, the contest panel and the quick result box.
public static class EditorScenes
{
	public const string EDITOR = "sceneEditor";

	// Registers sceneEditor on prefabs made once; more builds extra objects into the scene.
	public static InGameScene.Prefabs Register(System.Action more = null)
	{
		// The prefabs are made here, outside the scene builder, so every load of sceneEditor after
		// this call builds on the same set.
		InGameScene.Prefabs p = InGameScene.BuildPrefabs();
		Engine.RegisterScene(EDITOR, () =>
		{
			Build(p);
			if (more != null)
				more();
		});
		return p;
	}

	// "Polygon Manager" and the level item prefabs: what the level loader builds a level with.
	public static Transform LevelItems(InGameScene.Prefabs p, params Transform[] cameras)
	{
		InGameScene.PolygonManager(p);
		return InGameScene.LevelItemPrefabs(p, cameras).transform;
	}

	public static scriptEditorController Build(InGameScene.Prefabs p)
	{
		// The "MainCamera" tag is what makes Camera.main return this camera, which the tests use
		// to turn level points into screen points.
		GameObject cam = InGameScene.Go("Main Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0f, 0f, -1100f);
		cam.AddComponent<Camera>().orthographicSize = 1000f;
		scriptEditorController editor = InGameScene.Go("EditorController").AddComponent<scriptEditorController>();
		editor.m_camera = cam.transform;
		editor.m_cameraBackground = Child(null, "BackgroundCamera");
		editor.m_light = Child(null, "Light");
		editor.m_levelItemPrefabs = LevelItems(p, cam.transform);
		// Takes the background camera, so it has to come after m_cameraBackground is set.
		InGameScene.BackgroundManager("Background Manager", editor.m_cameraBackground);

		Transform root = Child(null, "UI Root (2D)");
		editor.m_quickResultBox = QuickResultBox(root);
		scriptEditorNGUI gui = Child(root, "EditorNGUI").gameObject.AddComponent<scriptEditorNGUI>();
		gui.m_guiCamera = Child(root, "Camera").gameObject.AddComponent<Camera>();
		gui.m_labelNoteTitle = Label(root, "LabelNoteTitle", "").GetComponent<UILabel>();
		gui.m_labelNoteText = Label(root, "LabelNoteText", "").GetComponent<UILabel>();
		gui.m_labelType = Label(root, "LabelType", "").GetComponent<UILabel>();
		gui.m_labelBackground = Label(root, "LabelBackground", "").GetComponent<UILabel>();
		gui.m_labelBGM = Label(root, "LabelBGM", "").GetComponent<UILabel>();
		gui.m_controlsScale = Child(root, "ControlsScale").gameObject;
		gui.m_controlsRotate = Child(root, "ControlsRotate").gameObject;
		gui.m_controlsType = Child(root, "ControlsType").gameObject;
		gui.m_controlsFlip = Child(root, "ControlsFlip").gameObject;
		gui.m_controlsDepth = Child(root, "ControlsDepth").gameObject;
		gui.m_controlsPhysics = Child(root, "ControlsPhysics").gameObject;
		// The depth slider sits under ControlsDepth, so it shows and hides with that group.
		gui.m_sliderDepth = Child(gui.m_controlsDepth.transform, "SliderDepth").gameObject.AddComponent<UISlider>();
		gui.m_checkboxUseGravity = Checkbox(gui.m_controlsPhysics.transform, "CheckboxUseGravity", gui, true);
		gui.m_checkboxIsStatic = Checkbox(gui.m_controlsPhysics.transform, "CheckboxIsStatic", gui, false);
		// Kept in no field; a tap on it still reaches the front-end as OnCheckboxAddVertices.
		Checkbox(root, "CheckboxAddVertices", gui, false);

		Transform contest = Child(root, "SubmitToContestPanel");
		// The contest text inputs report to the editor controller, while the submit button below
		// messages the front-end.
		TextInput(contest, "InputContestName", "NAME", editor.gameObject, "OnSubmitToContestName");
		TextInput(contest, "InputContestEMail", "E-MAIL", editor.gameObject, "OnSubmitToContestEMail");
		TextInput(contest, "InputContestLevelName", "LEVEL NAME", editor.gameObject, "OnSubmitToContestLevelName");
		editor.m_submitToContestButton = MessageButton(contest, "ButtonSubmitToContest", gui.gameObject, "OnButtonMessageSubmitToContest");
		return editor;
	}

	// A check box "Checkbox<Name>" that sends OnCheckbox<Name>(bool) to the front-end.
	static UICheckbox Checkbox(Transform parent, string name, scriptEditorNGUI gui, bool isChecked)
	{
		UICheckbox box = Child(parent, name).gameObject.AddComponent<UICheckbox>();
		box.startsChecked = isChecked;
		box.eventReceiver = gui.gameObject;
		box.functionName = "On" + name;
		return box;
	}
}
