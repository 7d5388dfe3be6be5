/*
 * Holds the connection menu's CanvasGroups, which TitleManager matches by name against its menu
 * history.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConnectionMenuParameter : MonoBehaviour {
    public List<CanvasGroup> ObjectList;
}
