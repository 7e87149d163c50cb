/*
 * Places a hookshot aiming tip every frame. A short upward raycast from the parent sets rayHeight,
 * which a ceiling hit lowers, and lifts this object to that height. A second raycast toward
 * directionTransform then puts the tip at the first hit, or at raySize when nothing is hit. The
 * tip's colour and rotation depend on the hit object's layer, and the line renderer's third point
 * follows the tip.
 */
using UnityEngine;

public class HookshotAim : MonoBehaviour
{

    protected Ray ray;
    [HideInInspector]
    public RaycastHit2D hit;

    public Transform myTransform;
    public Transform directionTransform;
    public Transform tipTransform;
	private SpriteRenderer tipRenderer;

	private LineRenderer myLineRenderer;

    public float raySize;
    public float rayHeight;
    /// <summary>
    /// Holds the inspector value of rayHeight, because Update overwrites rayHeight every frame.
    /// </summary>
    private float baseRayHeight;

    void Awake ()
    {
        baseRayHeight = rayHeight;
    }
	
    public void OnEnable()
    {
		myTransform = transform;
		tipRenderer = tipTransform.GetComponent<SpriteRenderer> ();
		myLineRenderer = GetComponent<LineRenderer> ();
	}
	
	void Update ()
	{

		ray = new Ray (myTransform.parent.position + Vector3.up * 0.05f, Vector3.up);

		hit = Physics2D.Raycast (ray.origin, ray.direction, baseRayHeight, 256);

		if (hit.collider != null) {
			// The height is the hit point minus the 0.05 origin offset. For example, a parent at y
			// 2 and a hit at y 2.8 give a rayHeight of 0.75.
			rayHeight = hit.point.y - myTransform.parent.position.y - 0.05f;
		} else {
			rayHeight = baseRayHeight;
		}

		myTransform.localPosition = Vector3.up * rayHeight;
        
		ray = new Ray (myTransform.position, directionTransform.position - myTransform.position);

		hit = Physics2D.Raycast (ray.origin, ray.direction, raySize, 1052928);

		if (hit.collider != null) {
			tipTransform.position = hit.point;

			if (hit.transform.gameObject.layer == 12 || hit.transform.gameObject.layer == 20) {
				tipTransform.localEulerAngles = Vector3.zero;

				if (tipRenderer.color != Color.red) {
					tipRenderer.color = Color.red;
				}
			}

			if (hit.transform.gameObject.layer == 8) {
				
				// The tip points into the surface at the normal's angle plus 180 degrees, so a
				// normal pointing right (0 degrees) gives 180.
				tipTransform.eulerAngles = Vector3.forward * (Mathf.Atan2 (hit.normal.y, hit.normal.x) * Mathf.Rad2Deg + 180);

				if (tipRenderer.color != Color.green) {
					tipRenderer.color = Color.green;
				}
				// Normals pointing almost straight down lift the tip by 0.5 units.
				if (hit.normal.y < -0.9f) {
					tipTransform.position += Vector3.up * 0.5f;
				}
			}
		} else {
			tipTransform.localPosition = Vector3.right * raySize;
			tipTransform.localEulerAngles = Vector3.zero;

			if (tipRenderer.color != Color.white) {
				tipRenderer.color = Color.white;
			}
		}
        


		// Point index 2 of the line stops one unit short of the tip's local x.
		myLineRenderer.SetPosition (2, Vector3.right * (tipTransform.localPosition.x - 1));
		
	}
}
