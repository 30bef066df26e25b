// Stand-in for the Unity engine (not rebuilt here): canvas and layout components; no layout is computed.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor => 1;
    }
}

namespace UnityEngine.UI
{
    public class AspectRatioFitter : MonoBehaviour
    {
        [SerializeField] float m_AspectRatio = 1;

        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
