/*
 * Lists the title menu's CanvasGroups, which TitleManager reactivates by name after reconnecting.
 */
using System.Collections.Generic;
using UnityEngine;

public class TitleMenuParameter : MonoBehaviour {
    public delegate void SkinChangeEvent ();

    public List<CanvasGroup> ObjectList;
    private SkinChangeEvent _skinChange;
}
