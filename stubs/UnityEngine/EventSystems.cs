// Stand-in for UnityEngine.EventSystems: the pointer event data and handler interfaces; a test or the host
// delivers a pointer event by calling the handler, as the engine's event system would.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        public static EventSystem current
        {
            get { return _current != null ? _current : (_current = FindObjectOfType<EventSystem>()); }
            set { _current = value; }
        }
        public GameObject currentSelectedGameObject { get; private set; }
        public bool alreadySelecting { get { return false; } }
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }

        // The UI graphics under the pointer, front to back: an active raycast target whose rect (in the
        // screen-space canvas's units) holds the position; later in the hierarchy is drawn on top.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<RaycastResult> hits = new List<RaycastResult>();
            int order = 0;
            foreach (GameObject root in EngineLoop.SceneObjects())
                if (root.transform.parent == null) Collect(root.transform, eventData.position, hits, ref order);
            hits.Sort((a, b) => b.index.CompareTo(a.index));
            raycastResults.AddRange(hits);
        }

        static void Collect(Transform t, Vector2 p, List<RaycastResult> hits, ref int order)
        {
            if (!t.gameObject.activeInHierarchy) return;
            order++;
            UI.Graphic g = t.GetComponent<UI.Graphic>();
            if (g != null && g.enabled && g.raycastTarget)
            {
                Vector3[] c = new Vector3[4];
                ((RectTransform)t).GetWorldCorners(c);
                if (p.x >= c[0].x && p.x <= c[2].x && p.y >= c[0].y && p.y <= c[2].y)
                    hits.Add(new RaycastResult { gameObject = t.gameObject, index = order });
            }
            foreach (Transform child in t) Collect(child, p, hits, ref order);
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public float index { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public GameObject selectedObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public int pointerId { get; set; }
        public int clickCount { get; set; } = 1;
        public InputButton button { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerEnter { get; set; }
        public bool dragging { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, BeginDrag = 13, EndDrag = 14 }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
        void Fire(EventTriggerType type, BaseEventData data)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == type) e.callback.Invoke(data);
        }
        public virtual void OnPointerClick(PointerEventData eventData) { Fire(EventTriggerType.PointerClick, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Fire(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Fire(EventTriggerType.PointerUp, eventData); }
    }
}
