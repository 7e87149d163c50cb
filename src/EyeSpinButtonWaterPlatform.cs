/*
 * One second after starting, moves this object and each direct child to z = 0. The children are
 * set separately because zeroing the parent's z leaves their own z offsets in place.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EyeSpinButtonWaterPlatform : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return gameTime.WaitForSeconds(1);

        transform.position = new Vector3(transform.position.x, transform.position.y, 0);

        for (int i = 0; i < transform.childCount; i++)
        {
            Vector3 newPos = transform.GetChild(i).transform.position;

            transform.GetChild(i).transform.position = new Vector3(newPos.x, newPos.y, 0);
        }
    }
}
