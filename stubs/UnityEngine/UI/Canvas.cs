// Stand-in for Unity's Canvas: the root of a UI, drawing nothing; its pixel rect is its RectTransform's size.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public Rect pixelRect => new Rect(Vector2.zero, ((RectTransform)transform).sizeDelta);
    }
}
