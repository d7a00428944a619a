/*
 * Loads SceneNameToSwitch once DelayToSwitchSceneSeconds have passed since Start.
 */
using UnityEngine;

public sealed class scriptChangeScene : MonoBehaviour
{
	public float DelayToSwitchSceneSeconds;
	public string SceneNameToSwitch;
	
	private float m_timeToSwithScene;
	
	void Start()
	{
		m_timeToSwithScene = Time.time + DelayToSwitchSceneSeconds;
	}
	
	void Update()
	{
		if (Time.time > m_timeToSwithScene)
		{
			Application.LoadLevel(SceneNameToSwitch);
		}
	}
}
