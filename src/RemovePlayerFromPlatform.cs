/*
 * Pushes players out of a box area every 0.1 s of game time. The coroutine started in OnEnable
 * refreshes the list of overlapping players through GetPlayersInsideList. It then tweens each one
 * a fixed step away from the box centre, or along directionToRemovePlayer when that is not MIDDLE.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
/// <summary>
/// Remove a player from an elevated moving platform that crush a player and throw it outside;
/// </summary>
public class RemovePlayerFromPlatform : MonoBehaviour
{
    /// <summary>
    /// The direction to remove the player.
    /// </summary>
    public AxisDirections directionToRemovePlayer = AxisDirections.MIDDLE;
    /// <summary>
    /// The distance per step.
    /// </summary>
    public float distancePerStep = .5f;
    /// <summary>
    /// Rebuilt on every pass by GetPlayersInsideList.
    /// </summary>
    private List<BasicCharacterController> playersInside = new List<BasicCharacterController>();
    public bool checkHeight;
    public void OnEnable()
    {
        StartCoroutine("RemovePlayerCoroutine");
    }

    private IEnumerator RemovePlayerCoroutine()
    {
        while (true)
        {
            GetPlayersInsideList();
            foreach (BasicCharacterController pc in playersInside)
            {
                // A player exactly at the centre gives a zero vector after normalizing and is not
                // pushed unless a fixed direction is set.
                Vector3 dir = (pc.transform.position - GetComponent<BoxCollider2D>().bounds.center).normalized;
                if (directionToRemovePlayer != AxisDirections.MIDDLE)
                {
                    dir = Helpers.AxisDirectionToVector3(directionToRemovePlayer);
                }
                // Each 0.1 s linear tween matches the wait below, so the steps chain into steady
                // motion. With distancePerStep 0.5, a player moves about 5 units per second.
                pc.transform.DOMove(pc.transform.position + dir * distancePerStep, .1f).SetEase(Ease.Linear);
            }
            yield return gameTime.WaitForSeconds(.1f);
        }
    }

    public void GetPlayersInsideList()
    {
        bool enable = GetComponent<BoxCollider2D>().enabled;
        // Switches the collider on for the query so the overlap test also works while it is
        // disabled; its previous state is restored at the end.
        GetComponent<BoxCollider2D>().enabled = true;
        ContactFilter2D contactFilter = new ContactFilter2D();
        contactFilter.useLayerMask = true;
        LayerMask layerMask = LayerMask.GetMask("Player");
        // The buffer holds five results, so any overlaps beyond five are not seen in that pass.
        Collider2D[] c = new Collider2D[5];
        contactFilter.SetLayerMask(layerMask);
        playersInside = new List<BasicCharacterController>();
        if (Physics2D.OverlapCollider(GetComponent<BoxCollider2D>(), contactFilter, c) > 0)
        {
            foreach (Collider2D col in c)
            {
                if (col != null && col.transform != null && col.GetComponent<BasicCharacterCollider>() != null)
                {
                    // With checkHeight set, only players whose global height is below the
                    // platform's ground position are pushed; players standing on top stay put.
                    if (!checkHeight || col.GetComponent<BasicCharacterCollider>().myController.GetComponent<TopdownPhysics>().globalHeight < GetComponent<ElevatedGround>().GetGlobalGroundPosition())
                    {
                        playersInside.Add(col.GetComponent<BasicCharacterCollider>().myController);
                    }
                }
            }
        }
        GetComponent<BoxCollider2D>().enabled = enable;
    }
}
