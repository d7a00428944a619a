// Stand-in for NGUI 2.x's widgets and layout helpers: UIWidget, UILabel, UISprite, UISlicedSprite,
// UITexture, UIAtlas, UIRoot, UIAnchor, TweenColor. They hold the state the game sets
// and reads; nothing is drawn or laid out.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] Color m_color = Color.white;
	[SerializeField] Pivot m_pivot = Pivot.Center;

	public Color color { get { return m_color; } set { m_color = value; } }
	public float alpha { get { return m_color.a; } set { m_color.a = value; } }
	public Pivot pivot { get { return m_pivot; } set { m_pivot = value; } }
}

public class UILabel : UIWidget
{
	[SerializeField] string m_text = "";

	// The text as set, NGUI colour codes ("[RRGGBB]...[-]") included; null is ignored.
	public string text
	{
		get { return m_text; }
		set { if (value != null) m_text = value; }
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas m_atlas;
	[SerializeField] string m_spriteName = "";

	public UIAtlas atlas { get { return m_atlas; } set { m_atlas = value; } }
	public string spriteName { get { return m_spriteName; } set { m_spriteName = value ?? ""; } }

	// The atlas entry of spriteName (made on demand, so never null).
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return m_atlas != null ? m_atlas.GetSprite(m_spriteName) : new UIAtlas.Sprite { name = m_spriteName };
	}
}

public class UISlicedSprite : UISprite { }

public class UITexture : UIWidget { }

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = "";
		public Rect inner = new Rect(0f, 0f, 0.125f, 0.125f);	// normalized texture coordinates
	}

	public Texture texture;
	public List<Sprite> spriteList = new List<Sprite>();

	// The sprite of that name; an atlas made by the host need not list every sprite, so a missing
	// one is added with default rectangles.
	public Sprite GetSprite(string name)
	{
		foreach (Sprite s in spriteList)
			if (s.name == name)
				return s;
		Sprite added = new Sprite { name = name };
		spriteList.Add(added);
		return added;
	}
}

public class UIRoot : MonoBehaviour
{
	// The virtual height of the UI in widget units.
	public int manualHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	public Side side = Side.Center;
}

// Tweens are not run: nothing is drawn, and the game only sets their targets.
public class TweenColor : MonoBehaviour
{
	public Color to = Color.white;
}
