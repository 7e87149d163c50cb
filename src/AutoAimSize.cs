/*
 * Sizes an aim reticle by pushing its four arms out from the centre along up, left, down and
 * right, in two matching groups under the second child.
 */
using UnityEngine;

public class AutoAimSize : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

    public void SetReticleSize(float size)
    {
        // Size is clamped to 0 to 3 and each arm sits at half of it, so 2 puts arms 1 unit out and
        // 5 is cut to 3 for 1.5 units.
        size = Mathf.Clamp(size, 0, 3);
        // Within each group, children 0 to 3 are moved up, left, down and right in that order.
        base.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).transform.localPosition = Vector3.up * 0.5f * size;
        base.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(0).transform.localPosition = Vector3.up * 0.5f * size;

        base.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(1).transform.localPosition = Vector3.left * 0.5f * size;
        base.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(1).transform.localPosition = Vector3.left * 0.5f * size;

        base.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(2).transform.localPosition = Vector3.down * 0.5f * size;
        base.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(2).transform.localPosition = Vector3.down * 0.5f * size;
        
        base.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(3).transform.localPosition = Vector3.right * 0.5f * size;
        base.transform.GetChild(1).GetChild(0).GetChild(1).GetChild(3).transform.localPosition = Vector3.right * 0.5f * size;
    }
}
