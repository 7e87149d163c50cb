/*
 * Places a rope between two anchor points when the object starts, then makes its pieces sway by
 * switching their vertical scale. Start runs as a coroutine. It waits one frame, orders the
 * anchors from left to right, and rotates and centers the graphic between them. It waits a second
 * frame, then moves the rigidbodies and LineRenderer ends onto the anchors. After that it loops
 * forever, switching the piece height every waitTime plus up to 4 random seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RopeController : MonoBehaviour {
    public Transform ropeBegin;
    public Transform ropeEnd;
    public Transform ropeBeginRigidbody;
    public Transform ropeEndRigidbody;
    public GameObject ropeObject;
    public Rigidbody2D middleRigidbody;
    public float waitTime = 3;
    public Transform[] ropePieces;
    public float scale1, scale2, beginningHeight, endHeight;
    IEnumerator Start()
    {
        yield return null;

        //order rope points
        Transform tempBegin = ropeBegin, tempEnd = ropeEnd;
        // After the swap ropeBegin is always the leftmost point, so Atan2 returns an angle between
        // -90 and 90 degrees.
        if (ropeBegin.transform.position.x > ropeEnd.transform.position.x)
        {
            ropeBegin = tempEnd;
            ropeEnd = tempBegin;
        }

        //Rope graphics
        float rotation = Mathf.Rad2Deg * Mathf.Atan2(ropeEnd.transform.position.y - ropeBegin.transform.position.y, ropeEnd.transform.position.x - ropeBegin.transform.position.x);
        ropeObject.transform.eulerAngles = (Vector3.forward * (90 + rotation));
        ropeObject.transform.position = (ropeBegin.transform.position + ropeEnd.transform.position) * 0.5f;
        if (Random.Range(0, 2) == 0) {
            float temp = scale1;
            scale1 = scale2;
            scale2 = temp;
        }
        ropeObject.gameObject.SetActive(true);
        //Physics
        yield return null;

        ropeBeginRigidbody.position = ropeBegin.position;
        ropeEndRigidbody.position = ropeEnd.position;

        GetComponent<LineRenderer>().SetPosition(0, ropeBegin.position - Vector3.up * beginningHeight);
        GetComponent<LineRenderer>().SetPosition(1, ropeEnd.position - Vector3.up * endHeight);

        // Example: scale1 1 and scale2 1.2 give 1.1, and the loop switches between 1.1 and 1.105.
        float middleScale = (scale1 + scale2) * 0.5f;
        while (true) {
            SetRopeScale(middleScale);
            yield return new WaitForSeconds(waitTime + Random.value * 4);
            SetRopeScale(middleScale + 0.005f);
            yield return new WaitForSeconds(waitTime + Random.value * 4);
        }
    }
    /// <summary>
    /// Keeps each piece's x scale, sets y to targetScale and sets z to 1.
    /// </summary>
    public void SetRopeScale(float targetScale) {
        foreach (Transform g in ropePieces) {
            g.localScale = (Vector3.right * g.localScale.x) + (Vector3.up * targetScale) + Vector3.forward;
        }
    }
}
