// Stand-in for TextMeshPro, the Unity text package: only the text that the project sets.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
