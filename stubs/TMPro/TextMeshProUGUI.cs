// Stands in for TextMesh Pro's UI text (TMPro): the text and colour of a label.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = "";

        public string text { get { return _text; } set { _text = value ?? ""; } }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
