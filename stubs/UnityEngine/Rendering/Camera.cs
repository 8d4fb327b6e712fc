// Stand-in for Unity's Camera: a component that marks where the view is rendered from (nothing is drawn).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
    }
}
