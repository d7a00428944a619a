/*
 * Removes its own GameObject as soon as it wakes.
 */
using UnityEngine;

public class scriptDestroyIfFullVersion : MonoBehaviour
{
	private void Awake()
	{
		Destroy(gameObject);
	}
}
