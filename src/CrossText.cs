/*
 * Puts the shadow in this renderer's sorting layer at one order lower, so it draws behind.
 */
using UnityEngine;

public class CrossText : MonoBehaviour
{
    public MeshRenderer shadow;

    private void Awake()
    {
        shadow.sortingLayerName = GetComponent<MeshRenderer>().sortingLayerName;
        shadow.sortingOrder = GetComponent<MeshRenderer>().sortingOrder - 1;
    }
}
