using UnityEngine;
using ClipperLib;

/// <summary>
/// Marker component; Start and Update are empty.
/// </summary>
public class scriptEditorSpawnPoint : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}
}
