// Stands in for TMPro, Unity's text package: the text is kept, nothing is drawn.
namespace TMPro {
    public class TMP_Text : UnityEngine.Behaviour {
        public string text;
    }
}
