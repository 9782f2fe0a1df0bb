// Stand-in of UnityEngine.EventSystems (Unity's engine API: UIBehaviour, event data, pointer handler interfaces)
// for running the scripts under plain .NET. Nothing raycasts; tests call the handlers (see UnityStandIn.Pointer).
namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnDestroy()
        {
        }
    }

    public class EventSystem : UIBehaviour
    {
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        /// <summary>No raycaster here: null, as for a screen-space overlay canvas.</summary>
        public Camera pressEventCamera => null;
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
