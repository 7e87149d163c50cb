/*
 * Represents one level section that keeps its neighbouring sections loaded. Start caches the
 * children of myPlatformsParent so EnableAllPlatforms can reactivate any that were switched off.
 * ManageNeighboors is called on the section being entered, with the section being left. It hides
 * the old neighbours this section does not share and then activates all of its own.
 */
using UnityEngine;

public class SessaoFase : MonoBehaviour
{
    GameObject[] myPlatforms;
    public Transform myPlatformsParent;
    public GameObject[] myNeighboorSections;
    /// <summary>
    /// Shared loop counter field reused by every method here.
    /// </summary>
    int i = 0;
    void Start()
    {
        myPlatforms = new GameObject[myPlatformsParent.childCount];
        for (i = 0; i < myPlatforms.Length; i++)
        {
            myPlatforms[i] = myPlatformsParent.GetChild(i).gameObject;
        }
    }

    public void EnableAllPlatforms()
    {
        for (i = 0; i < myPlatforms.Length; i++)
        {
            if (!myPlatforms[i].activeSelf)
            {
                myPlatforms[i].SetActive(true);
            }
        }
    }
    public void ManageNeighboors(SessaoFase pastSection)
    {
        // A null pastSection skips this loop. For example, with past neighbours {A, B, this} and
        // own neighbours {B, C}, A is hidden, B and this stay, and then C is activated.
        for (i = 0; pastSection != null && i < pastSection.myNeighboorSections.Length; i++)
        {
            bool toDesactivate = true;
            if (pastSection.myNeighboorSections[i] == this.gameObject)
            {
                toDesactivate = false;
            }
            for (int b = 0; b < myNeighboorSections.Length; b++)
            {
                if (pastSection.myNeighboorSections[i] == myNeighboorSections[b])
                {
                    toDesactivate = false;
                    break;
                }
            }
            if (toDesactivate)
            {
                pastSection.myNeighboorSections[i].gameObject.SetActive(false);
            }
        }
        for (i = 0; i < myNeighboorSections.Length; i++)
        {
            if (!myNeighboorSections[i].activeSelf)
            {
                myNeighboorSections[i].SetActive(true);
            }
        }
    }
}
