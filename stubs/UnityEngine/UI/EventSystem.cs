// Stand-in for the Unity engine: UnityEngine.EventSystems (EventSystem, event data, handlers, ExecuteEvents).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Start() { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped. Unity's BaseEventData keeps it and reads members
        /// such as currentInputModule through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // The start program does the input module's part: it clicks UI elements through ExecuteEvents
    // and sets PointerOverUI while the pointer is on the element it clicked.
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public static bool PointerOverUI { get; set; }

        void OnEnable() { current = this; }
        void OnDisable() { if (ReferenceEquals(current, this)) current = null; }

        /// <summary>
        /// Both overloads return the flag the start program sets and ignore the pointer id. Unity
        /// asks the current input module about that pointer.
        /// </summary>
        public bool IsPointerOverGameObject() { return PointerOverUI; }
        public bool IsPointerOverGameObject(int pointerId) { return PointerOverUI; }

        // The graphics under the point on active canvases, topmost first: overlay canvases above the
        // others, then higher sortingOrder, then later in the hierarchy (drawn later).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<KeyValuePair<List<int>, Graphic>> hits = new List<KeyValuePair<List<int>, Graphic>>();
            // Unity gathers hits from each active raycaster, such as a canvas's GraphicRaycaster,
            // and orders them by sorting layer, sorting order and depth among other keys. Here
            // every Graphic is scanned, so a canvas needs no raycaster, and the order comes from
            // the key built below.
            foreach (Graphic g in FindObjectsOfType(typeof(Graphic)))
            {
                if (!g.isActiveAndEnabled || !g.raycastTarget || g.rectTransform == null) continue;
                Canvas root = null;
                for (Transform t = g.transform; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null && c.isActiveAndEnabled) root = c;
                }
                if (root == null) continue;
                Camera cam = EventCamera(root);
                if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
                if (!PassesFilters(g, eventData.position, cam)) continue;
                List<int> key = new List<int> { cam == null ? 1 : 0, root.sortingOrder };
                key.AddRange(DrawPath(g.transform));
                hits.Add(new KeyValuePair<List<int>, Graphic>(key, g));
            }
            hits.Sort((a, b) => Compare(b.Key, a.Key));
            foreach (KeyValuePair<List<int>, Graphic> h in hits) raycastResults.Add(new RaycastResult { gameObject = h.Value.gameObject });
        }

        static Camera EventCamera(Canvas root)
        {
            if (root.renderMode == RenderMode.ScreenSpaceOverlay) return null;
            if (root.renderMode == RenderMode.ScreenSpaceCamera || root.worldCamera != null) return root.worldCamera;
            return Camera.main;
        }

        static bool PassesFilters(Graphic g, Vector2 point, Camera cam)
        {
            for (Transform t = g.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                    if (c is CanvasGroup group && !group.blocksRaycasts) return false;
                    if (c is ICanvasRaycastFilter filter && !filter.IsRaycastLocationValid(point, cam)) return false;
                }
            }
            return true;
        }

        static List<int> DrawPath(Transform t)
        {
            List<int> path = new List<int>();
            for (; t.parent != null; t = t.parent)
            {
                Transform p = t.parent;
                for (int i = 0; i < p.childCount; i++) if (p.GetChild(i) == t) { path.Insert(0, i); break; }
            }
            return path;
        }

        static int Compare(List<int> a, List<int> b)
        {
            for (int i = 0; i < a.Count && i < b.Count; i++) if (a[i] != b[i]) return a[i].CompareTo(b[i]);
            return a.Count.CompareTo(b.Count);
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, e) => h.OnPointerClick(e as PointerEventData);

        // Calls the functor on every component of the target that implements T and is active and
        // enabled; true when one was found.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            bool handled = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler) || (c is Behaviour b && !b.isActiveAndEnabled)) continue;
                handled = true;
                try { functor(handler, eventData); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return handled;
        }

        // Sends the event to the target or its nearest parent that handles it, as a tap does; returns
        // the object that handled it.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }
}
