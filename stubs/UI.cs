// Stand-in of Unity's UI (not Unity itself): the Button, Image and Text that src/ sets; nothing is drawn. See README.md.
namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}
