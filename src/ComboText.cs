/*
 * Shows a combo count with drop shadows, writing the same digits to the number text and to its
 * shadow text.
 */
using UnityEngine;

public class ComboText : MonoBehaviour
{
    public MeshRenderer shadow;
    public MeshRenderer shadow2;
    public TextMesh comboNumText;
    public TextMesh comboShadowNumText;

    private void Awake()
    {
        shadow.sortingLayerName = GetComponent<MeshRenderer>().sortingLayerName;
        // Each shadow takes this renderer's layer at one order lower, so order 5 gives 4 and it
        // draws behind.
        shadow.sortingOrder = GetComponent<MeshRenderer>().sortingOrder - 1;

        shadow2.sortingLayerName = GetComponent<MeshRenderer>().sortingLayerName;
        shadow2.sortingOrder = GetComponent<MeshRenderer>().sortingOrder - 1;
    }

    public void SetNum(int num)
    {
        comboNumText.text = num.ToString();
        comboShadowNumText.text = num.ToString();
    }
}
