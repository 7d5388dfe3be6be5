using UnityEngine;

/// <summary>
/// The colour theme chosen in the settings; it is kept in PlayerPrefs and lasts between scenes.
/// </summary>
public class ThemeManager : MonoBehaviour
{
    #region Singleton
    private static ThemeManager _instance;
    public static ThemeManager Instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ThemeManager>();
            }

            if (_instance == null) {
                var singleton = new GameObject("Theme Manager");
                _instance = singleton.AddComponent<ThemeManager>();
            }

            return _instance;
        }
    }
    #endregion

    // background of each theme; the settings slider maps five of them
    private static readonly Color32[] _themeColors = {
        new Color32(255, 244, 214, 255),
        new Color32(214, 236, 255, 255),
        new Color32(222, 255, 214, 255),
        new Color32(255, 214, 230, 255),
        new Color32(60, 60, 72, 255)
    };

    public int CurrentTheme;

    public int MaxTheme {
        get {
            return _themeColors.Length - 1;
        }
    }

    // paints the current theme, and keeps it for the next start when argSave is set
    public void Theme(bool argSave)
    {
        if (Camera.main != null) {
            Camera.main.backgroundColor = _themeColors [CurrentTheme];
        }

        if (argSave) {
            PlayerPrefs.SetInt("Theme", CurrentTheme);
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        if (!PlayerPrefs.HasKey("Theme")) {
            PlayerPrefs.SetInt("Theme", 0);
        }

        CurrentTheme = Mathf.Clamp(PlayerPrefs.GetInt("Theme"), 0, MaxTheme);
        Theme(false);
    }
}
