/*
 * Plain data for one path finder grid node: coordinates, costs, open and closed flags, and links.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////		

public class scriptMapNode
{
	public scriptMapNode m_next;
	public scriptMapNode m_cameFrom;
	
	public float m_g;
	public float m_f;
	public bool m_inClosed;
	public bool m_inOpen;
	
	public int m_x;
	public int m_y;
}
