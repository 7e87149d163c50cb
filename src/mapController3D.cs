/*
 * Each frame greys the middle sprite while the top or under object is active, and shows at most
 * one label, preferring under, then top, then middle.
 */
using UnityEngine;

public class mapController3D : MonoBehaviour
{
    public GameObject middle;
    public GameObject top;
    public GameObject under;
    
    public GameObject middleText;
    public GameObject topText;
    public GameObject underText;

    private void Update()
    {
        if(top.activeInHierarchy || under.activeInHierarchy)
            middle.GetComponent<SpriteRenderer>().color = Color.grey;
        else
            middle.GetComponent<SpriteRenderer>().color = Color.white;
        
        // All labels are cleared first so only the chosen one stays visible; none shows when all
        // three objects are inactive.
        middleText.gameObject.SetActive(false);
        topText.gameObject.SetActive(false);
        underText.gameObject.SetActive(false);
        
        if(under.activeInHierarchy)
            underText.gameObject.SetActive(true);
        else if(top.activeInHierarchy)
            topText.gameObject.SetActive(true);
        else if(middle.activeInHierarchy)
            middleText.gameObject.SetActive(true);
    }
}
