/*
 * Keeps an inspector-assigned array of mode sprites for the mode selection content.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ModeContentParameter : MonoBehaviour {
    [SerializeField]
    private Sprite[] _mode;
}
