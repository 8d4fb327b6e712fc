// Stand-in for Unity's EventSystems: the current EventSystem with its selection, the input modules and
// the pointer event data that the widgets receive.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private GameObject m_Selected;

        public static EventSystem current
        {
            get => s_Current != null ? s_Current : null;
            set => s_Current = value;
        }

        public GameObject currentSelectedGameObject => m_Selected != null ? m_Selected : null;

        public bool alreadySelecting { get; private set; }

        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        /// <summary>
        /// Only the stored selection changes here; Unity also sends deselect to the old object and
        /// select to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            alreadySelecting = true;
            m_Selected = selected;
            alreadySelecting = false;
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) => SetSelectedGameObject(selected);

        protected virtual void OnEnable()
        {
            if (s_Current == null) s_Current = this;
        }

        protected virtual void OnDisable()
        {
            if (s_Current == this) s_Current = null;
        }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        public BaseInput input => GetComponent<BaseInput>() ?? gameObject.AddComponent<BaseInput>();
    }

    // What an input module reads its input from; there is no touch screen here.
    public class BaseInput : UIBehaviour
    {
        public virtual bool touchSupported => false;
    }

    public class StandaloneInputModule : BaseInputModule
    {
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored, so currentInputModule is always null, unlike
        /// Unity, which reads it from the given EventSystem.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { currentInputModule = null; }

        public BaseInputModule currentInputModule { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
