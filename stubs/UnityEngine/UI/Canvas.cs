// Stand-in for the Unity engine: Canvas, RenderMode and CanvasGroup.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    // A root canvas in a screen-space mode sizes its RectTransform to the screen (divided by
    // scaleFactor). Overlay: one unit per pixel, origin at the screen's lower left. Camera: the plane
    // at planeDistance in front of worldCamera, scaled so it fills the view.
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// Unity exposes planeDistance as a settable property that defaults to 100. Here it is
        /// fixed at 100.
        /// </summary>
        const float planeDistance = 100f;
        RenderMode mode;
        Camera cam;
        /// <summary>
        /// Never changed, so sizes are divided by 1. In Unity, scaleFactor can be set, and a
        /// CanvasScaler sets it.
        /// </summary>
        float scale = 1f;
        bool driving;

        public RenderMode renderMode { get { return mode; } set { mode = value; Drive(); } }
        public Camera worldCamera { get { return cam; } set { cam = value; Drive(); } }
        public int sortingOrder { get; set; }
        public Rect pixelRect { get { return new Rect(0f, 0f, Screen.width, Screen.height); } }

        internal bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        public static void ForceUpdateCanvases()
        {
            foreach (Canvas c in FindObjectsOfType(typeof(Canvas))) c.Drive();
        }

        internal void Drive()
        {
            RectTransform rt = gameObject == null ? null : transform as RectTransform;
            if (driving || rt == null || mode == RenderMode.WorldSpace || !isRootCanvas) return;
            float w = Screen.width, h = Screen.height;
            if (w <= 0f || h <= 0f) return;
            driving = true;
            try { Place(rt, w, h); }
            finally { driving = false; }
        }

        void Place(RectTransform rt, float w, float h)
        {
            rt.aMin = rt.aMax = Vector2.zero;
            rt.piv = new Vector2(0.5f, 0.5f);
            rt.size = new Vector2(w / scale, h / scale);
            Camera c = mode == RenderMode.ScreenSpaceCamera ? cam : null;
            if (c == null)
            {
                rt.position = new Vector3(w / 2f, h / 2f, 0f);
                rt.rotation = Quaternion.identity;
                rt.localScale = Vector3.one * scale;
            }
            else
            {
                Vector3 forward = c.transform.forward;
                Vector3 onPlane = c.transform.position + forward * planeDistance;
                Vector3 mid = OnPlane(c.ScreenPointToRay(new Vector3(w / 2f, h / 2f, 0f)), onPlane, forward);
                Vector3 top = OnPlane(c.ScreenPointToRay(new Vector3(w / 2f, h, 0f)), onPlane, forward);
                rt.position = mid;
                rt.rotation = c.transform.rotation;
                rt.localScale = Vector3.one * ((top - mid).magnitude / (h / 2f) * scale);
            }
        }

        static Vector3 OnPlane(Ray ray, Vector3 point, Vector3 normal)
        {
            float denom = Vector3.Dot(ray.direction, normal);
            return denom == 0f ? point : ray.origin + ray.direction * (Vector3.Dot(point - ray.origin, normal) / denom);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float a = 1f;

        public float alpha { get { return a; } set { a = Mathf.Clamp01(value); } }
        public bool blocksRaycasts { get; set; } = true;
    }
}
