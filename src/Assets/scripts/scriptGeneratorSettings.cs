/*
 * Turns the six on-screen selector choices into level settings. Each accessor reads the current
 * index from a TwoButtonSelectorManager on the assigned transform. GetLevelData passes those
 * values to the level generator, GetSettingsAsString joins them into one string, and GetLevelName
 * builds a display label. Nothing is cached, so every call reads the selectors as they are at that
 * moment.
 */
using UnityEngine;

/// <summary>
/// Stores the currently selected generator settings
/// </summary>
public class scriptGeneratorSettings : MonoBehaviour {

	// All two button selectors

    public Transform m_twoButtonSelectorTheme;
	/// <summary>
	/// Each selector transform must carry a TwoButtonSelectorManager, because the accessor for that
	/// setting looks it up on every call.
	/// </summary>
	public Transform m_twoButtonSelectorSize;
	public Transform m_twoButtonSelectorPlayerCount;
	public Transform m_twoButtonSelectorGunTurrets;
	public Transform m_twoButtonSelectorRocketTurrets;
	public Transform m_twoButtonSelectorUFOs;
    
    // Enumerator values

    public const int THEME_ALIEN_WORLD = 0;
    public const int THEME_DEEP_SPACE  = 1;
    public const int THEME_DARK_CAVE   = 2;
	public const int THEME_TOY_LAND    = 3;


    public const int SIZE_SMALL  = 0;
    public const int SIZE_MEDIUM = 1;
    public const int SIZE_LARGE  = 2;

    public const int AMOUNT_NONE   = 0;
    public const int AMOUNT_A_FEW  = 1;
    public const int AMOUNT_SOME   = 2;
    public const int AMOUNT_A_LOT  = 3;

    /// <summary>
    /// These two tables pair up by AMOUNT_* index and give a minimum and maximum count. For
    /// example, AMOUNT_SOME (2) maps to a range of 3 to 5, and AMOUNT_NONE maps to 0 to 0.
    /// </summary>
    public static readonly int[] AMOUNTS_MIN = new int[] { 0, 1, 3, 6 };
    public static readonly int[] AMOUNTS_MAX = new int[] { 0, 2, 5, 8 };

    //
    // Accessor methods
    //

    public int GetTheme()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorTheme.GetComponent<TwoButtonSelectorManager>();

        return l_tBSelectorScript.GetSelection();
    }

    public int GetSize()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorSize.GetComponent<TwoButtonSelectorManager>();

        return l_tBSelectorScript.GetSelection();
    }


    public int GetPlayerCount()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorPlayerCount.GetComponent<TwoButtonSelectorManager>();

        // Selection index 0 stands for two players, so the result is always at least 2. For
        // example, selection 1 gives 3.
        return l_tBSelectorScript.GetSelection() + 2;
    }

    public int GetGunTurrets()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorGunTurrets.GetComponent<TwoButtonSelectorManager>();

        return l_tBSelectorScript.GetSelection();
    }

    public int GetRocketTurrets()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorRocketTurrets.GetComponent<TwoButtonSelectorManager>();

        return l_tBSelectorScript.GetSelection();
    }

    public int GetUFOs()
    {
        TwoButtonSelectorManager l_tBSelectorScript = m_twoButtonSelectorUFOs.GetComponent<TwoButtonSelectorManager>();

        return l_tBSelectorScript.GetSelection();
    }

    //
    // Level generation methods
    // 

    public string GetLevelData()
    {
        // Get the level data for the current game settings

        int l_size         = GetSize();
        int l_playerCount  = GetPlayerCount();
        int l_theme        = GetTheme();
        int l_gunTurrets   = GetGunTurrets();
        int l_rocketTurret = GetRocketTurrets();
        int l_ufos         = GetUFOs();

        // The arguments go in the order size, players, theme, gun turrets, rocket turrets, UFOs,
        // which matches the field order of GetSettingsAsString.
        return scriptPlayerProfiles.GenerateLevel(l_size, l_playerCount, l_theme, l_gunTurrets, l_rocketTurret, l_ufos);
    }

	public string GetSettingsAsString()
	{
		// Get the current settings as a string.

		int size         = GetSize();
		int playerCount  = GetPlayerCount();
		int theme        = GetTheme();
		int gunTurrets   = GetGunTurrets();
		int rocketTurret = GetRocketTurrets();
		int ufos         = GetUFOs();

		// Values are joined with semicolons in a fixed order. For example, medium size, 3 players,
		// theme 0, 2 gun turrets, 1 rocket turret and no UFOs gives "1;3;0;2;1;0".
		return
			size + ";" +
			playerCount + ";" +
			theme + ";" +
			gunTurrets + ";" +
			rocketTurret + ";" +
			ufos;
	}
	
	//
	// This method gets the current default level name based on the parameteres
	//

	public string GetLevelName()
	{
		//
		// Get the level data for the current game settings

		int l_size         = GetSize();
		int l_playerCount  = GetPlayerCount();
		int l_theme        = GetTheme();

        // If the theme matches no THEME_* constant, the name stays empty and the text starts at
        // the size suffix.
        string l_levelName = string.Empty;

        // Add theme/world/location

        if (l_theme == THEME_ALIEN_WORLD)
        {
            l_levelName = "ALIEN WORLD";
        }
        else if (l_theme == THEME_DEEP_SPACE)
        {
            l_levelName = "DEEP SPACE";
        }
        else if (l_theme == THEME_DARK_CAVE)
        {
            l_levelName = "DARK CAVE";
        }
        else if (l_theme == THEME_TOY_LAND)
        {
            l_levelName = "TOY LAND";
        }

        // Add size 
        if (l_size == SIZE_SMALL)
        {
            l_levelName += " / S";
        }
        else if (l_size == SIZE_MEDIUM)
        {
            l_levelName += " / M";
        }
        else if (l_size == SIZE_LARGE)
        {
            l_levelName += " / L";
        }

        // Add style
        l_levelName += ";  /  ";

        // Add player count

        if (l_playerCount <= 2)
        {
            // A count of 2 or less is shown on its own, such as "2P".
            l_levelName += l_playerCount + "P";
        }
        else
        {
            // Larger counts are shown as a range starting at 2. For example, theme 1, size 2 and 4
            // players give "DEEP SPACE / L;  /  2-4P".
            l_levelName += "2-" + l_playerCount + "P";
        }

		return l_levelName;
	}
}
