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
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public InputButton button { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
