/*
 * Once the field generator's texture exists, hands it to this renderer's material as "_HeightMap"
 * together with a scale vector. The textureSet flag makes this happen only once, and
 * ExecuteInEditMode lets it run in the editor as well.
 */
using UnityEngine;
using Brimerel.GenerationScripts;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class SetCloudHightmap : MonoBehaviour
{
    public Vector3 offset = new Vector3(-15,-3,15);
    public Vector3 rotation = new Vector3(90,0,0);
    public float scale = 128f;
    MeshRenderer mr;
    public bool textureSet = false;

    void Start()
    {
        mr = GetComponent<MeshRenderer>();
    }

    void Update()
    {
        if(FieldGeneration.main!=null)
        if (FieldGeneration.main.texture != null && !textureSet)
        {
            Vector2 textureDim = new Vector2(FieldGeneration.main.texture.width, FieldGeneration.main.texture.height);
            mr.material.SetTexture("_HeightMap", FieldGeneration.main.texture);
            // The scale terms are inverse texture sizes divided by 10, with y negated; a 256 px
            // width gives 1/2560.
            mr.material.SetVector("_WpS", new Vector4(0,0, 1/textureDim.x/10, -1/textureDim.y/10));
            textureSet = true;
        } 

    }

}
