// Plain stand-in for TextMeshPro (TMPro): texts and an input field holding strings, drawing nothing; not the real package.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
