// Stand-in for the 2D lighting library's FollowLight2d component: keeps its object on the followed transform.
using UnityEngine;

public class FollowLight2d : MonoBehaviour
{
    public Transform toFollow;

    void LateUpdate()
    {
        if (toFollow != null) transform.position = toFollow.position;
    }
}
