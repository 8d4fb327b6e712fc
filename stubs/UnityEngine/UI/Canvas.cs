// Stand-in for Unity's Canvas: the root of a UI, drawing nothing; its pixel rect is its RectTransform's size.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        // The camera a world-space canvas is seen (and pointed at) through.
        public Camera worldCamera { get; set; }

        public Rect pixelRect => new Rect(Vector2.zero, ((RectTransform)transform).sizeDelta);
    }
}
