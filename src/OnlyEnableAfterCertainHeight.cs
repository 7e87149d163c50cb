/*
 * Once per second, turns targetObject on if any player's globalHeight meets the comparison, and
 * off if none does. GreaterThan is inclusive, so height 5 with trigger 5 enables it, while
 * LesserThan needs strictly below. Players lacking a character or physics are ignored, so with no
 * such players the object is switched off. Any other comparison value keeps it off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OnlyEnableAfterCertainHeight : MonoBehaviour
{
    public float triggerHeight;
    public GameObject targetObject;
    public HeightComparison heightComparsion;

    public void Start ()
    {
        StartCoroutine("HeightCheck");
	}

    IEnumerator HeightCheck()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            bool enabled = false;
            foreach (PlayerInfo myPlayer in PlayersManager.instance.players)
            {
                if (myPlayer.myCharacter != null && myPlayer.myCharacter.myPhysics != null)
                {
                    if (heightComparsion == HeightComparison.GreaterThan)
                    {
                        if (myPlayer.myCharacter.myPhysics.globalHeight >= triggerHeight)
                        {
                            enabled = true;
                            targetObject.SetActive(true);
                        }
                    }

                    if (heightComparsion == HeightComparison.LesserThan)
                    {
                        if (myPlayer.myCharacter.myPhysics.globalHeight < triggerHeight)
                        {
                            enabled = true;
                            targetObject.SetActive(true);
                        }
                    }
                }
            }

            if (!enabled)
            {
                targetObject.SetActive(false);
            }
        }
    }
}
