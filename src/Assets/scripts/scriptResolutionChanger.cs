/*
 * On Awake, sets the screen to Width × Height in the chosen mode, but only when HardSetResolution
 * is on.
 */
using UnityEngine;

public sealed class scriptResolutionChanger : MonoBehaviour
{
	public bool HardSetResolution;
	public bool Fullscreen;
	public int  Width = 1280;
	public int  Height = 720;

	//-----------------------------------------------------------------------
	private void Awake ()
	{
		if(HardSetResolution)
			Screen.SetResolution(Width, Height, Fullscreen);
	}
}
