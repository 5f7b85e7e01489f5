/*
 * Draws a UI graphic shaped as a diamond or a pointed bar inside its RectTransform, and limits
 * pointer hits to that shape. Each serialized setting has a property whose setter marks vertices
 * dirty when the value changes, so the canvas rebuild later calls OnPopulateMesh, which picks one
 * of four generators by orientation. Each generator builds vertices in a throwaway VertexHelper,
 * offsets them by the pivot, and copies them into the supplied mesh. The layout members ask for no
 * size. IsRaycastLocationValid tests the hit point against the diamond for the uniform shape and
 * against the whole rect for the others.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Brimerel.Utility;

namespace Brimerel.UI
{
    /// <summary>
    /// A MaskableGraphic, so it takes its colour, material and masking from the base class; every
    /// vertex uses Vector2.zero as UV, so the shape is drawn from vertex colours alone.
    /// </summary>
    public class DiamondImage : MaskableGraphic, ILayoutElement, ICanvasRaycastFilter
    {
        /// <summary>
        /// Uniform draws a square diamond sized by the rect's shorter side and honours the fill
        /// settings; Horizontal and Vertical stretch it into a bar with pointed ends; Fill
        /// stretches a plain diamond to the rect's four edge midpoints.
        /// </summary>
        public enum Orientation
        {
            Uniform,
            Horizontal,
            Vertical,
            Fill
        }
        
        /// <summary>
        /// Selects both the generator in OnPopulateMesh and the hit test in IsRaycastLocationValid.
        /// </summary>
        [SerializeField]
        private Orientation m_Orientation;
        /// <summary>
        /// Fill origin, amount and direction are read only by GenerateUniform; the other shapes
        /// ignore them.
        /// </summary>
        [SerializeField]
        private Image.Origin360 m_FillOrigin = Image.Origin360.Top;
        /// <summary>
        /// Any value below exactly 1 takes the partial path in GenerateUniform; 1 draws the whole
        /// diamond.
        /// </summary>
        [Range(0, 1), SerializeField]
        private float m_FillAmount = 1;
        [SerializeField]
        private bool m_FillClockwise = false;
        /// <summary>
        /// When set, the centre vertex gets m_CenterColor, so the colour blends from the edge
        /// colour at the points to the centre colour; GenerateFill does not use it.
        /// </summary>
        [SerializeField]
        private bool m_UseCenterColor;
        [SerializeField]
        private Color m_CenterColor = Color.white;
        
        #region Public Properties
        
        /// How this diamond should be generated: uniform, horizontal, vertical or fill.
        public Orientation orientation
        {
            get
            {
                return m_Orientation;
            }
            set
            {
                // SetVerticesDirty runs only when SetStruct returns true, so assigning the current
                // value schedules no rebuild.
                if (PropertyUtility.SetStruct(ref m_Orientation, value))
                    SetVerticesDirty();
            }
        }
        
        ///
        /// Filling method for the diamond edge (when fillAmount < 1). This is the angle at which the fill amount starts.
        ///
        
        public Image.Origin360 fillOrigin
        {
            get
            {
                return m_FillOrigin;
            }
            set
            {
                if (PropertyUtility.SetStruct(ref m_FillOrigin, value))
                    SetVerticesDirty();
            }
        }
        
        ///
        ///Amount of the radial fill.
        ///
        
        public float fillAmount
        {
            get
            {
                return m_FillAmount;
            }
            set
            {
                if (PropertyUtility.SetStruct(ref m_FillAmount, value))
                    SetVerticesDirty();
            }
        }
        
        ///
        ///Controls the direction of the fill.
        ///
        
        public bool fillClockwise
        {
            get
            {
                return m_FillClockwise;
            }
            set
            {
                if (PropertyUtility.SetStruct(ref m_FillClockwise, value))
                    SetVerticesDirty();
            }
        }
        
        ///
        /// Should the center of the diamond use the center color?
        ///
        
        public bool useCenterColor
        {
            get
            {
                return m_UseCenterColor;
            }
            set
            {
                if (PropertyUtility.SetStruct(ref m_UseCenterColor, value))
                    SetVerticesDirty();
            }
        }
        
        ///
        /// Color of the diamond UI center.
        ///
        public Color centerColor
        {
            get
            {
                return m_CenterColor;
            }
            set
            {
                // Colours go through SetColor rather than SetStruct; a true result again marks
                // vertices dirty.
                if (PropertyUtility.SetColor(ref m_CenterColor, value))
                    SetVerticesDirty();
            }
        }
        
        #endregion
        
        #region Mesh Generation
        
        /// <summary>
        /// Runs during canvas rebuilds after a setter has marked vertices dirty; it only
        /// dispatches, and each generator fills toFill itself.
        /// </summary>
        [Obsolete]
        protected override void OnPopulateMesh(Mesh toFill)
        {
            switch (orientation)
            {
            case Orientation.Uniform:
                GenerateUniform(toFill);
                break;
            case Orientation.Horizontal:
                GenerateHorizontal(toFill);
                break;
            case Orientation.Vertical:
                GenerateVertical(toFill);
                break;
            case Orientation.Fill:
                GenerateFill(toFill);
                break;
            }
        }
        
        private void GenerateUniform(Mesh toFill)
        {
            // Half the shorter side is used for both half-width and half-height, so the diamond
            // stays square: a 100 by 60 rect gives w = h = 30.
            float w = Mathf.Min(rectTransform.rect.width, rectTransform.rect.height) * 0.5f;
            float h = w;
            // Vertices are built around the pivot as origin; r shifts them by the pivot's distance
            // from the centre times the square's side. With pivot (0, 0) and w = 30, r = (30, 30).
            Vector3 r = -(Vector2.Scale(rectTransform.pivot - Vector2.one / 2, new Vector2(w * 2, h * 2)));
            
            // Compared exactly, so any amount even slightly below 1 goes through the partial-fill
            // path.
            if (fillAmount == 1)
            {
                using (var vh = new VertexHelper())
                {
                    // Right, bottom, left and top points, in that order; the triangle indices
                    // below refer to this order.
                    vh.AddVert(new Vector3(w, 0, 0) + r, color, Vector2.zero);
                    vh.AddVert(new Vector3(0, -h, 0) + r, color, Vector2.zero);
                    vh.AddVert(new Vector3(-w, 0, 0) + r, color, Vector2.zero);
                    vh.AddVert(new Vector3(0, h, 0) + r, color, Vector2.zero);
                    // With a centre colour, a fifth vertex at the middle splits the diamond into
                    // four triangles, one per edge; otherwise two triangles across the left-right
                    // diagonal cover it.
                    if (useCenterColor)
                    {
                        vh.AddVert(new Vector3(0, 0, 0) + r, centerColor, Vector2.zero);
                        vh.AddTriangle(0, 1, 4);
                        vh.AddTriangle(1, 2, 4);
                        vh.AddTriangle(2, 3, 4);
                        vh.AddTriangle(3, 0, 4);
                    }
                    else
                    {
                        vh.AddTriangle(0, 1, 2);
                        vh.AddTriangle(2, 3, 0);
                    }
                    vh.FillMesh(toFill);
                }
            }
            else
            {
                // angle is the sweep left empty, measured from the top point towards positive x:
                // fillAmount 0.75 gives (1 - 0.75) * 2π = π/2.
                var angle = (1 - fillAmount) * Mathf.PI * 2; //convert to radians
                // f scales a unit direction so it lands on the diamond's edge instead of a circle,
                // by the law of sines; taking angle modulo π/2 repeats this per quadrant. At angle
                // 0, f = sin45°/sin135° = 1, the top point; at π/4, f = sin45°/sin90° ≈ 0.707, so
                // v3 = (0.5w, 0.5w), which lies on the edge x + y = w.
                var f = Mathf.Sin(Mathf.PI / 4) / Mathf.Sin((Mathf.PI * 3) / 4 - angle % (Mathf.PI / 2));
                
                // v1 is the centre, v2 the top, and v4 to v6 the right, bottom and left points; v3
                // is replaced below by the point where the empty sweep ends.
                Vector3 v1 = new Vector3(0, 0, 0);
                Vector3 v2 = new Vector3(0, h, 0);
                Vector3 v3 = new Vector3(0, h, 0);
                Vector3 v4 = new Vector3(w, 0, 0);
                Vector3 v5 = new Vector3(0, -h, 0);
                Vector3 v6 = new Vector3(-w, 0, 0);
                
                v3 = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), 0) * f * w;
                // Corners inside the empty sweep collapse onto v3 in turn, so the triangles using
                // them shrink to zero area: at 0.5, v3 is the bottom point, v4 and v5 equal it,
                // and only the left half stays drawn.
                if (fillAmount <= 0.75f)
                    v4 = v3;
                if (fillAmount <= 0.5f)
                    v5 = v4;
                if (fillAmount <= 0.25f)
                    v6 = v5;
                
                // Rotates the finished shape so the sweep starts at the chosen point; -90° about
                // the view axis turns the top (0, h) onto the right point (w, 0), and Top keeps
                // the identity.
                var q = Quaternion.identity;
                switch (fillOrigin)
                {
                case Image.Origin360.Right:
                    q = Quaternion.AngleAxis(-90, Vector3.forward);
                    break;
                case Image.Origin360.Bottom:
                    q = Quaternion.AngleAxis(-180, Vector3.forward);
                    break;
                case Image.Origin360.Left:
                    q = Quaternion.AngleAxis(-270, Vector3.forward);
                    break;
                default:
                    break;
                }
                
                // Clockwise mirrors x before rotating, so the empty sweep runs towards negative x
                // and the filled part runs the other way round.
                var s = fillClockwise ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);
                
                // v1 is the origin and needs neither mirroring nor rotation.
                v3 = q * Vector3.Scale(v3, s);
                v2 = q * Vector3.Scale(v2, s);
                v4 = q * Vector3.Scale(v4, s);
                v5 = q * Vector3.Scale(v5, s);
                v6 = q * Vector3.Scale(v6, s);
                
                // The two quads share no vertices, so the centre is added twice: indices 0 to 3
                // are v3, v4, v5 and the centre, covering from v3 round to the bottom; indices 4
                // to 7 are the top, the centre, v5 and v6, covering the left half.
                using (var vh = new VertexHelper())
                {
                    vh.AddVert(v3 + r, color, Vector2.zero);
                    vh.AddVert(v4 + r, color, Vector2.zero);
                    vh.AddVert(v5 + r, color, Vector2.zero);
                    if (useCenterColor)
                        vh.AddVert(v1 + r, centerColor, Vector2.zero);
                    else
                        vh.AddVert(v1 + r, color, Vector2.zero);
                    vh.AddVert(v2 + r, color, Vector2.zero);
                    if (useCenterColor)
                        vh.AddVert(v1 + r, centerColor, Vector2.zero);
                    else
                        vh.AddVert(v1 + r, color, Vector2.zero);
                    vh.AddVert(v5 + r, color, Vector2.zero);
                    vh.AddVert(v6 + r, color, Vector2.zero);
                    
                    vh.AddTriangle(0, 1, 2);
                    vh.AddTriangle(2, 3, 0);
                    vh.AddTriangle(4, 5, 6);
                    vh.AddTriangle(6, 7, 4);
                    vh.FillMesh(toFill);
                }
            }
        }
        
        /// <summary>
        /// Builds a bar along x with pointed ends: a middle rectangle between x = ±(w - h) and two
        /// triangles reaching out to the end points at ±w.
        /// </summary>
        private void GenerateHorizontal(Mesh toFill)
        {
            var w = rectTransform.rect.width;
            var h = rectTransform.rect.height;
            var size = new Vector2(w, h);
            // The pivot offset uses the full rect, so the bar's centre sits at the rect's centre
            // whatever the pivot.
            Vector3 r = -Vector2.Scale(rectTransform.pivot - Vector2.one / 2, size);
            
            // A Clamp whose minimum equals the value only caps it at the width, so h becomes half
            // the shorter side: 200 by 60 gives h = 30, w = 100 and shoulders at x = ±70; 60 by
            // 200 gives h = w = 30, a square diamond.
            h = Mathf.Clamp(h, rectTransform.rect.height, w) / 2;
            w /= 2;
            
            using (var vh = new VertexHelper())
            {
                // Indices 0 to 3 are top-left, top-right, bottom-left and the left point; 4 to 7
                // are top-right, the right point, bottom-right and bottom-left. Triangles 0-1-2
                // and 6-7-4 fill the rectangle, 2-3-0 and 4-5-6 the ends.
                vh.AddVert(new Vector3(-w + h, h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w - h, h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w + h, -h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w, 0, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w - h, h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w, 0, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w - h, -h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w + h, -h, 0) + r, color, Vector2.zero);
                // Centre-coloured vertices on the centre line, 8 at x = w - h and 9 at x = -w + h,
                // turn each region into fans that shade towards the bar's middle line.
                if (useCenterColor)
                {
                    vh.AddVert(new Vector3(w - h, 0, 0) + r, centerColor, Vector2.zero);
                    vh.AddVert(new Vector3(-w + h, 0, 0) + r, centerColor, Vector2.zero);
                    
                    vh.AddTriangle(0, 4, 9);
                    vh.AddTriangle(4, 8, 9);
                    vh.AddTriangle(6, 7, 9);
                    vh.AddTriangle(6, 8, 9);
                    vh.AddTriangle(0, 3, 9);
                    vh.AddTriangle(3, 2, 9);
                    vh.AddTriangle(4, 5, 8);
                    vh.AddTriangle(5, 6, 8);
                }
                else
                {
                    vh.AddTriangle(0, 1, 2);
                    vh.AddTriangle(4, 5, 6);
                    vh.AddTriangle(2, 3, 0);
                    vh.AddTriangle(6, 7, 4);
                }
                vh.FillMesh(toFill);
            }
        }
        
        /// <summary>
        /// Mirrors GenerateHorizontal with the axes swapped: the bar runs along y, with its points
        /// at the top and bottom.
        /// </summary>
        private void GenerateVertical(Mesh toFill)
        {
            var w = rectTransform.rect.width;
            var h = rectTransform.rect.height;
            var size = new Vector2(w, h);
            Vector3 r = -Vector2.Scale(rectTransform.pivot - Vector2.one / 2, size);
            
            // As in the horizontal case, w ends up as half the shorter side: 60 by 200 gives w =
            // 30, h = 100 and shoulders at y = ±70.
            w = Mathf.Clamp(w, rectTransform.rect.width, h) / 2;
            h /= 2;
            
            using (var vh = new VertexHelper())
            {
                // Indices 0 to 3 are upper-right shoulder, top point, upper-left shoulder and
                // lower-left shoulder; 4 to 7 are lower-left shoulder, bottom point, lower-right
                // shoulder and upper-right shoulder. Triangles 0-1-2 and 4-5-6 are the ends, and
                // 2-3-0 and 6-7-4 the rectangle.
                vh.AddVert(new Vector3(w, h - w, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(0, h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w, h - w, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w, -h + w, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w, -h + w, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(0, -h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w, -h + w, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(w, h - w, 0) + r, color, Vector2.zero);
                // Centre-coloured vertices 8 and 9 sit on the centre line at the lower and upper
                // shoulders; with them, each end and each half of the rectangle becomes a fan.
                if (useCenterColor)
                {
                    vh.AddVert(new Vector3(0, -h + w, 0) + r, centerColor, Vector2.zero);
                    vh.AddVert(new Vector3(0, h - w, 0) + r, centerColor, Vector2.zero);
                    
                    vh.AddTriangle(0, 1, 9);
                    vh.AddTriangle(1, 2, 9);
                    vh.AddTriangle(4, 5, 8);
                    vh.AddTriangle(5, 6, 8);
                    vh.AddTriangle(2, 8, 3);
                    vh.AddTriangle(8, 2, 9);
                    vh.AddTriangle(6, 8, 7);
                    vh.AddTriangle(8, 7, 9);
                }
                else
                {
                    vh.AddTriangle(0, 1, 2);
                    vh.AddTriangle(4, 5, 6);
                    vh.AddTriangle(2, 3, 0);
                    vh.AddTriangle(6, 7, 4);
                }
                vh.FillMesh(toFill);
            }
        }
        
        /// <summary>
        /// Fits a plain diamond to the rect's edge midpoints, so it stretches with any aspect
        /// ratio; the fill and centre-colour settings have no effect here.
        /// </summary>
        private void GenerateFill(Mesh toFill)
        {
            var w = rectTransform.rect.width / 2f;
            var h = rectTransform.rect.height / 2f;
            Vector3 r = -Vector2.Scale(rectTransform.pivot - Vector2.one / 2, rectTransform.rect.size);
            
            using (var vh = new VertexHelper())
            {
                vh.AddVert(new Vector3(w, 0, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(0, -h, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(-w, 0, 0) + r, color, Vector2.zero);
                vh.AddVert(new Vector3(0, h, 0) + r, color, Vector2.zero);
                
                vh.AddTriangle(0, 1, 2);
                vh.AddTriangle(2, 3, 0);
                
                vh.FillMesh(toFill);
            }
        }
        
        #endregion
        
        #region Layout
        
        /// Called by the layout system. Also see ILayoutElement
        public virtual void CalculateLayoutInputHorizontal() {}

        /// Called by the layout system. Also see ILayoutElement
        public virtual void CalculateLayoutInputVertical() {}
        
        /// <summary>
        /// Zero minimum and preferred sizes with -1 flexible sizes mean a layout group gets no size
        /// request from this element.
        /// </summary>
        public virtual float minWidth { get { return 0; } }

        public virtual float preferredWidth { get { return 0; } }

        public virtual float flexibleWidth { get { return -1; } }

        public virtual float minHeight { get { return 0; } }

        public virtual float preferredHeight { get { return 0; } }

        public virtual float flexibleHeight { get { return -1; } }

        public virtual int layoutPriority { get { return 0; } }
        
        #endregion
        
        #region ICanvasRaycastFilter
        
        /// <summary>
        /// Given a point and a camera is the raycast valid.
        /// </summary>
        /// <param name="screenPoint">Screen position.</param> 
        /// <returns>Valid.</returns>

        public virtual bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
        {
            // Each branch converts the screen point into the rect's local space, using the
            // eventCamera supplied by the raycaster.
            switch (orientation)
            {
            case Orientation.Uniform:
                Vector2 point;
                // size is the side of the square the uniform diamond occupies, as in
                // GenerateUniform.
                float size = Mathf.Min(rectTransform.rect.width, rectTransform.rect.height);
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out point);
                // Adds (pivot - 0.5) * size, which undoes the mesh's pivot offset so the point is
                // measured from the diamond's centre; with pivot (0.5, 0.5) nothing moves.
                point += (rectTransform.pivot * 2 - Vector2.one) * (size / 2);
                // Inside when |x|/(size/2) + |y|/(size/2) is at most 1: with size 100, (25, 25)
                // gives 0.5 + 0.5 = 1 and counts as a hit; (30, 25) gives 1.1 and does not.
                if (((Mathf.Abs(point.x) / size * 2) + (Mathf.Abs(point.y) / size * 2)) <= 1)
                    return true;
                return false;
            // The other shapes accept any point inside the rect, including the corners outside the
            // drawn shape.
            case Orientation.Horizontal:
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out point);
                return rectTransform.rect.Contains(point);
            case Orientation.Vertical:
            case Orientation.Fill:
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPoint, eventCamera, out point);
                return rectTransform.rect.Contains(point);
            }
            // Reached only for an orientation value outside the four named ones.
            return false;
        }
        
        #endregion
    }
}
