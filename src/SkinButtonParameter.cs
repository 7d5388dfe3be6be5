using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A skin grid button. IsLocked is stored only here, and the title and sprite pass straight through
/// to the UI.
/// </summary>
public partial class SkinButtonParameter : MonoBehaviour {
}
