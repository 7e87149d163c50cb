using UnityEngine;
/// <summary>
/// This class controls the reload ball position;
/// </summary>
public class ReloadBar : MonoBehaviour
{
    /// <summary>
    /// Player number.
    /// </summary>
    public int playerNum;
    /// <summary>
    /// The desired parent.
    /// </summary>
    public Transform desiredParent;
    /// <summary>
	/// Here we set the parent.
	/// </summary>
    private void Start()
    {
        // Reparenting in Start lets the bar sit under a UI parent that differs from where it was
        // placed.
        transform.parent = desiredParent;
    }
    /// <summary>
	/// Here we update the position.
	/// </summary>
    private void OnEnable() { Update(); }
    /// <summary>
	/// Here we update the position.
	/// </summary>
    void Update()
    {
        transform.position = MouseController.instance.playerAimInterface[playerNum].screenPlayerPosition - Vector3.up * .5f;
        // Keeps only local x and y, forcing local z to 0 so the bar stays on the parent's plane.
        transform.localPosition = Vector3.right * transform.localPosition.x + Vector3.up * transform.localPosition.y;
    }
}
