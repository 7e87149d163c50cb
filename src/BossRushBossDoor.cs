/*
 * If the save's dataStrings contains bossData, shows child 0 and hides the arrow and every other
 * child; otherwise it does the reverse. The check runs once in Start, so a change later in the
 * scene does not update the door.
 */
using UnityEngine;

public class BossRushBossDoor : MonoBehaviour
{
    public string bossData;

    public GameObject myArrow;

    private void Start()
    {
        if(Helpers.instance.GetPlayerData().dataStrings.Contains(bossData))
        {
            transform.GetChild(0).gameObject.SetActive(true);

            myArrow.gameObject.SetActive(false);
            for(int i=1;i< transform.childCount;i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(false);

            myArrow.gameObject.SetActive(true);
            for (int i = 1; i < (transform.childCount); i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
    }
}
