/*
 * Settings screen that copies shared static settings into NGUI sliders and checkboxes and reads
 * them back. Start copies the current values into the widgets, sets the preview objects' materials
 * and calls Update once so the labels are right immediately. Update then runs every frame. It
 * pulls each widget value into its static and applies side effects (volume, graphics quality, star
 * recreation, resolution, safe zone) only when a value changed. It also keeps vSyncCount in step,
 * spins three preview objects and refreshes an FPS label once a second.
 */
using UnityEngine;

public sealed class scriptSettingsManager : MonoBehaviour
{
	public Transform m_sliderBGMVolume = null;
	public Transform m_sliderSFXVolume = null;
	public Transform m_sliderGFXQuality = null;
	
	public Transform m_labelBGMVolume = null;
	public Transform m_labelSFXVolume = null;
	public Transform m_labelGFXQuality = null;
	public Transform m_labelFPS = null;
	
	public Transform m_checkBoxBackgroundStars = null;	
	public Transform m_checkBoxShowNetStatus = null;
	public Transform m_checkBoxShowPlayersNames = null;
	public Transform m_checkBoxHalveResolution = null;
	public Transform m_checkBoxVSync = null;
	public Transform m_checkBoxOverscan = null;
	public Transform m_checkBoxForceUseNAT = null;
	
	/// <summary>
	/// Starts at 1 so the FPS label fills on the first frame with any elapsed time; after that it
	/// refreshes once per second.
	/// </summary>
	private float m_fpsUpdateTimer = 1.0f;
	public Transform m_3DObject1 = null;
	public Transform m_3DObject2 = null;
	public Transform m_3DObject3 = null;
	/// <summary>
	/// Material sets for quality level 0, level 1 and any other level; see SetObjectsMaterials.
	/// </summary>
	public Material[] m_materialsHighQuality;
	public Material[] m_materialsMediumQuality;
	public Material[] m_materialsLowQuality;
	
	
	void Start()
	{
		// set its initial position
	    UISlider slider = m_sliderBGMVolume.gameObject.GetComponent<UISlider>();
		slider.sliderValue = scriptBGMManager.sm_bgmVolume;

	    slider = m_sliderSFXVolume.gameObject.GetComponent<UISlider>();
		slider.sliderValue = scriptSFXManager.sm_sfxVolume;
		
		slider = m_sliderGFXQuality.gameObject.GetComponent<UISlider>();
		slider.sliderValue = scriptSaveGameManager.sm_gfxQuality;
		
		SetObjectsMaterials();
		
		
		
		UICheckbox box = m_checkBoxBackgroundStars.GetComponent<UICheckbox>();
		box.isChecked = scriptBackgroundManager.sm_backgroundStars;
		
		
		box = m_checkBoxShowNetStatus.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_showNetStatus;
		
		
		box = m_checkBoxShowPlayersNames.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_showPlayersNames;
		
		
		box = m_checkBoxHalveResolution.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_halfResolution;
		
		
		box = m_checkBoxVSync.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_vsync;
				
		box = m_checkBoxOverscan.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_overscan;
		
		box = m_checkBoxForceUseNAT.GetComponent<UICheckbox>();
		box.isChecked = scriptSaveGameManager.sm_forceUseNAT;
		
		
		
		// The half-resolution checkbox is hidden after its value is loaded, but Update still reads
		// it.
		NGUITools.SetActive( m_checkBoxHalveResolution.gameObject, false );
		
		// Runs one Update pass now so the labels and derived state are set before the first frame.
		Update();
	}
	
	void Update()
	{
		float newBGM = UpdateSlider( m_sliderBGMVolume, m_labelBGMVolume );
		// BGM volume is written directly, while SFX volume goes through SetVolume.
		if( newBGM != scriptBGMManager.sm_bgmVolume )
		{
			scriptBGMManager.sm_bgmVolume = newBGM;
		}
		
		float newSFX = UpdateSlider( m_sliderSFXVolume, m_labelSFXVolume );
		if( scriptSFXManager.sm_sfxVolume != newSFX )
		{
			scriptSFXManager.SetVolume( newSFX );
		}



		UILabel labelText = m_labelGFXQuality.GetComponent<UILabel>();		
		UISlider slider =  m_sliderGFXQuality.GetComponent<UISlider>();
		// Exact float comparison, so only a moved slider triggers the quality change, material
		// swap and star rebuild.
		if( scriptSaveGameManager.sm_gfxQuality != slider.sliderValue )
		{
			scriptSaveGameManager.SetGFXQuality( slider.sliderValue );
			SetObjectsMaterials();
			scriptBackgroundManager.RecreateStars();
		}
		// The quality label is refreshed every frame, whether or not the quality changed.
		labelText.text = scriptSaveGameManager.GetGFXQualityString();
		
		
		
		
		UICheckbox box = m_checkBoxBackgroundStars.GetComponent<UICheckbox>();
		bool newBool = box.isChecked;
		if( newBool != scriptBackgroundManager.sm_backgroundStars )
		{
			scriptBackgroundManager.sm_backgroundStars = newBool;
			scriptBackgroundManager.RecreateStars();
		}
		
		
		
		
		// The net status, player names, VSync and NAT flags are copied every frame with no side
		// effect here.
		box = m_checkBoxShowNetStatus.GetComponent<UICheckbox>();
		scriptSaveGameManager.sm_showNetStatus = box.isChecked;
		
		
		
		
		box = m_checkBoxShowPlayersNames.GetComponent<UICheckbox>();
		scriptSaveGameManager.sm_showPlayersNames = box.isChecked;
		
		
		
		
		box = m_checkBoxHalveResolution.GetComponent<UICheckbox>();
		if( box.isChecked != scriptSaveGameManager.sm_halfResolution )
		{
			scriptSaveGameManager.sm_halfResolution = box.isChecked;
			
			// Resolution is re-applied only when the checkbox differs from the saved flag.
			scriptSaveGameManager.NNUKE_UpdateResolution();
		}
		
		
		box = m_checkBoxVSync.GetComponent<UICheckbox>();
		scriptSaveGameManager.sm_vsync = box.isChecked;
		
		
		
		
		box = m_checkBoxForceUseNAT.GetComponent<UICheckbox>();
		scriptSaveGameManager.sm_forceUseNAT = box.isChecked;


		
		box = m_checkBoxOverscan.GetComponent<UICheckbox>();
		if( scriptSaveGameManager.sm_overscan != box.isChecked )
		{
			scriptSaveGameManager.sm_overscan = box.isChecked;
			// The safe zone is re-applied only when overscan is toggled.
			SafeZoneManagerScript.ApplySafeZone( 1 );
		}	
		
		
		
		
		// vSyncCount is written only when it differs: 1 with VSync on, 0 with it off.
		if( scriptSaveGameManager.sm_vsync )
		{
			if( QualitySettings.vSyncCount != 1 )
			{
				QualitySettings.vSyncCount = 1;
			}
		}
		else
		{
			if( QualitySettings.vSyncCount != 0 )
			{
				QualitySettings.vSyncCount = 0;
			}
		}
		
	   	// Each preview object spins about its own fixed axis at a rate scaled by frame time.
	   	Vector3 axis = new Vector3( 0.2f, 1.0f, 0.0f );
		m_3DObject1.RotateAround( axis.normalized, Time.deltaTime * 0.1f );

		axis = new Vector3( 1.0f, 0.1f, 0.2f );
		m_3DObject2.RotateAround( axis.normalized, Time.deltaTime * 0.07f );

		// The y term is 0.1f - 0.1f, which is zero, so the axis is (0.5, 0, 0.3) before
		// normalizing. The negative angle turns this object the other way.
		axis = new Vector3( 0.5f, 0.1f - 0.1f, 0.3f );
		m_3DObject3.RotateAround( axis.normalized, -Time.deltaTime * 0.1f );
			
		
		m_fpsUpdateTimer += Time.deltaTime;
		if( m_fpsUpdateTimer > 1.0f )
		{
			// Subtracting 1 keeps the remainder. The FPS value is truncated, so 59.8 shows as "FPS
			// = 59".
			m_fpsUpdateTimer -= 1.0f;
			
			labelText = m_labelFPS.gameObject.GetComponent<UILabel>();
			labelText.text = "FPS = " + (int)scriptFSPCounter.sm_this.m_fps;
		}
	}

	
	/// <summary>
	/// Applies the material set for GetMaterialQualityLevel to the first and third preview objects:
	/// level 0 picks high, 1 picks medium, and anything else picks low. The second object is not
	/// changed. The renderer's main material is then set to the first entry of the new array, so
	/// each set needs at least one material.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void SetObjectsMaterials()
	{
		int qualityLevel = scriptSaveGameManager.GetMaterialQualityLevel();
	
		GameObject go = m_3DObject1.gameObject;
		if( qualityLevel == 0 )
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsHighQuality;
		}
		else if( qualityLevel == 1 )
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsMediumQuality;
		}
		else
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsLowQuality;
		}
		
		go.GetComponent<UnityEngine.Renderer>().material = go.GetComponent<UnityEngine.Renderer>().materials[ 0 ];
		
		go = m_3DObject3.gameObject;
		if( qualityLevel == 0 )
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsHighQuality;
		}
		else if( qualityLevel == 1 )
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsMediumQuality;
		}
		else
		{
			go.GetComponent<UnityEngine.Renderer>().materials = m_materialsLowQuality;
		}		
		
		go.GetComponent<UnityEngine.Renderer>().material = go.GetComponent<UnityEngine.Renderer>().materials[ 0 ];
	}
	
	/// <summary>
	/// Reads a slider value, writes its label and returns the value unchanged. Exactly 0 shows
	/// "OFF"; otherwise the percentage is truncated, so 0.456 shows "45%" and 0.009 shows "0%".
	/// </summary>
	[Obfuscar.Obfuscate]
	private float UpdateSlider( Transform sliderT, Transform labelT )
	{
		UILabel labelText = labelT.GetComponent<UILabel>();		
		UISlider slider =  sliderT.GetComponent<UISlider>();
		float volume = slider.sliderValue;
		if( volume == 0.0f )
		{
			labelText.text = "OFF";
		}
		else
		{
			labelText.text = "" + (int)( volume * 100.0f ) + "%";
		}
		
		return volume;
	}
}
