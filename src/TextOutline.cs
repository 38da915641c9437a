/*
 * Draws an outline behind a TextMesh. Start adds eight child TextMesh objects, each with its own
 * copy of the parent's material. Every frame, LateUpdate copies the parent's text and style onto
 * them and shifts each one pixelSize pixels in one of eight screen directions. OnDestroy releases
 * the copied materials.
 */
using UnityEngine;

[RequireComponent (typeof (TextMesh))]
public class TextOutline : MonoBehaviour {

    private TextMesh	textMesh;
    private Material[]	outlineMaterials = new Material[8];
    public float		pixelSize = 1f;
    public Color		outlineColor = Color.black;
	
	void Start(){

        textMesh = GetComponent<TextMesh>();
        MeshRenderer r0 = GetComponent<MeshRenderer>();


        for (int i = 0; i < 8; i++)
        {
            GameObject go = new GameObject("outline", typeof(TextMesh));
            go.transform.parent = transform;
            go.transform.localScale = new Vector3(1, 1, 1);
            MeshRenderer r1 = go.GetComponent<MeshRenderer>();
            // Each child gets a separate material instance, kept in outlineMaterials so OnDestroy
            // can destroy it.
            r1.material = outlineMaterials[i] = new Material(r0.material);
            r1.castShadows = false;
            r1.receiveShadows = false;
        }
	}

    void OnDestroy()
    {
        // Releases the material instances made in Start.
        foreach (Material material in outlineMaterials)
        {
            Destroy(material);
        }
    }

    void LateUpdate()
    {
        // Offsets are applied in screen space and converted back at the same depth, so the outline
        // stays pixelSize pixels wide at any distance from the camera.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);
        // The outline fades with the text by sharing its alpha.
        outlineColor.a = textMesh.color.a;

        for (int i = 0; i < transform.childCount; i++)
        {
            TextMesh t = transform.GetChild(i).GetComponent<TextMesh>();
            t.color = outlineColor;
            t.text = textMesh.text;
            t.alignment = textMesh.alignment;
            t.anchor = textMesh.anchor;
            t.characterSize = textMesh.characterSize;
            t.font = textMesh.font;
            t.fontSize = textMesh.fontSize;
            t.fontStyle = textMesh.fontStyle;
            t.richText = textMesh.richText;
            t.tabSize = textMesh.tabSize;
            t.lineSpacing = textMesh.lineSpacing;
            t.offsetZ = textMesh.offsetZ;

            Vector3 additionalPixelOffset = GetOffset(i) * pixelSize;
            Vector3 worldPointInPixel = Camera.main.ScreenToWorldPoint(screenPoint + additionalPixelOffset);
            t.transform.position = worldPointInPixel;
        }
    }

    /// <summary>
    /// Returns the screen-space direction for child i, clockwise from up: 0 is up, 1 up-right, 2
    /// right, through 7 up-left. Indices wrap every 8.
    /// </summary>
    private Vector3 GetOffset(int i)
    {
        switch (i % 8)
        {
        case 0:
            return new Vector3(0, 1);
        case 1:
            return new Vector3(1, 1);
        case 2:
            return new Vector3(1, 0);
        case 3:
            return new Vector3(1, -1);
        case 4:
            return new Vector3(0, -1);
        case 5:
            return new Vector3(-1, -1);
        case 6:
            return new Vector3(-1, 0);
        case 7:
            return new Vector3(-1, 1);
        }
        return Vector3.zero;
    }
}
