// Stand-in for the Unity engine: RectTransform and RectTransformUtility (UI rectangles and screen geometry).
namespace UnityEngine
{
    // localPosition (kept by Transform) is the stored state; anchoredPosition is read and written
    // through it, relative to the anchor reference point in the parent's rect.
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The anchors are reachable only inside the assembly, where the Canvas sets them. Unity's
        /// RectTransform has public anchorMin and anchorMax.
        /// </summary>
        internal Vector2 aMin = new Vector2(0.5f, 0.5f), aMax = new Vector2(0.5f, 0.5f);
        internal Vector2 piv = new Vector2(0.5f, 0.5f), size = new Vector2(100f, 100f);

        public Vector2 pivot { get { Drive(); return piv; } set { piv = value; } }
        public Vector2 sizeDelta { get { Drive(); return size; } set { size = value; } }

        public Rect rect
        {
            get
            {
                Drive();
                Rect p = ParentRect();
                Vector2 s = new Vector2(p.width * (aMax.x - aMin.x) + size.x, p.height * (aMax.y - aMin.y) + size.y);
                return new Rect(-piv.x * s.x, -piv.y * s.y, s.x, s.y);
            }
        }

        public Vector2 anchoredPosition
        {
            get { Vector3 l = localPosition; return new Vector2(l.x, l.y) - AnchorReference(); }
            set { Vector2 r = AnchorReference() + value; localPosition = new Vector3(r.x, r.y, localPosition.z); }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 d = value - offsetMin;
                size -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - piv);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 d = value - offsetMax;
                size += d;
                anchoredPosition += Vector2.Scale(d, piv);
            }
        }

        Rect ParentRect()
        {
            RectTransform p = parent as RectTransform;
            return p != null ? p.rect : new Rect(0f, 0f, 0f, 0f);
        }

        Vector2 AnchorReference()
        {
            Drive();
            Rect p = ParentRect();
            return new Vector2(p.x + p.width * (aMin.x + (aMax.x - aMin.x) * piv.x),
                p.y + p.height * (aMin.y + (aMax.y - aMin.y) * piv.y));
        }

        // A root screen-space canvas sets its own rectangle from the screen, as Unity does.
        internal void Drive()
        {
            Canvas c = GetComponent<Canvas>();
            if (c != null) c.Drive();
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPoint(rect, screenPoint, cam, out world)) return false;
            Vector3 l = rect.InverseTransformPoint(world);
            localPoint = new Vector2(l.x, l.y);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>
        /// Internal here, while Unity's RectTransformUtility.RectangleContainsScreenPoint is
        /// public.
        /// </summary>
        internal static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 p;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out p) && rect.rect.Contains(p);
        }

        // Casts the screen point (straight along +z without a camera) onto the rectangle's plane.
        static bool ScreenPointToWorldPoint(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 world)
        {
            world = Vector3.zero;
            rect.Drive();
            Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, 0f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
            Vector3 normal = rect.rotation * -Vector3.forward;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            float t = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            if (cam != null && t < 0f) return false;
            world = ray.origin + ray.direction * t;
            return true;
        }
    }
}
