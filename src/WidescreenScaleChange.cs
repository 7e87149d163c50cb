/*
 * On start, sets standardScreenScale only when Helpers reports a non-widescreen display; otherwise
 * the scale is left as it is.
 */
using UnityEngine;

public class WidescreenScaleChange : MonoBehaviour
{
    public Vector3 standardScreenScale;

    public void Start()
    {
        if (!Helpers.isWidescreen())
        {
            transform.localScale = standardScreenScale;
        }
    }
}
