/*
 * Each frame, copies the CanvasGroup alpha into the _Color alpha of the materials on this object's
 * and its children's MeshRenderers, and into their VertexColor components. RGB values are left
 * unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Brimerel.Utility;

namespace Brimerel.UI {
    [RequireComponent(typeof(CanvasGroup))]
    public class CanvasGroupMaterialLinker : MonoBehaviour {

        CanvasGroup canvasGroup;
        bool secondInit;
        List<Material> materials = new List<Material>();
        List<VertexColor> vertexColors = new List<VertexColor>();

        // Use this for initialization
        void Start() {
            canvasGroup = GetComponent<CanvasGroup>();

            MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
            // sharedMaterials are used, so the alpha written in Update reaches every renderer that
            // shares those materials.
            if (meshRenderer != null) materials.AddRange(meshRenderer.sharedMaterials);

            foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>()) materials.AddRange(r.sharedMaterials);

            VertexColor vertexColor = GetComponent<VertexColor>();
            if (vertexColor != null) vertexColors.Add(vertexColor);

            foreach (VertexColor v in GetComponentsInChildren<VertexColor>()) vertexColors.Add(v);




        }

        // Update is called once per frame
        void Update() {
            // On the first Update, Start runs again to collect renderers and VertexColors present
            // by then. The lists are not cleared, so earlier entries repeat the same alpha write.
            if (!secondInit) {
                Start();
                secondInit = true;
            }
            foreach (Material M in materials) {
                // Multiplying by (1,1,1,0) keeps RGB and zeroes alpha, then the group alpha is
                // added: (1,0.5,0,0.3) with alpha 0.8 becomes (1,0.5,0,0.8).
                M.SetColor("_Color", M.GetColor("_Color") * new Color(1, 1, 1, 0) + new Color(0, 0, 0, canvasGroup.alpha));
            }
            foreach (VertexColor vC in vertexColors) {
                vC.color = vC.color * new Color(1, 1, 1, 0) + new Color(0, 0, 0, canvasGroup.alpha);
            }
        }
    }

}
