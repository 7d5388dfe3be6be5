/*
 * Holds inspector references to the main menu's Play, Exit and Settings buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuParameter : MonoBehaviour {
    public Button Play_Button;
    public Button Exit_Button;
    public Button Settings_Button;
}
