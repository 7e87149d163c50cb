/*
 * Keeps a pool of ten world buttons built from its first child and hands them out in turn.
 * ShowButton takes the next slot and wraps after the tenth, so an eleventh request reuses the
 * first button even if it is still showing. HideButton closes every pooled button tied to a
 * receiver, and ForceButtonsDeactivation switches them all off at once.
 */
using UnityEngine;

public class WorldButtonController : PseudoSingleton<WorldButtonController>
{
    WorldButtonObject[] myButtonObjects;
    int currentButtonIndex;

    void Start()
    {
        myButtonObjects = new WorldButtonObject[10];
        // The first child acts as the template; the nine clones copy its anchors and all ten start
        // inactive.
        myButtonObjects[0] = transform.GetChild(0).GetComponent<WorldButtonObject>();
        myButtonObjects[0].gameObject.SetActive(false);
        for(int a = 1;a<10;a++)
        {
            GameObject newObject = Instantiate(myButtonObjects[0].gameObject, transform);
            newObject.transform.localScale = Vector3.one;
            myButtonObjects[a] = newObject.GetComponent<WorldButtonObject>();
            myButtonObjects[a].GetComponent<RectTransform>().anchorMax = myButtonObjects[0].GetComponent<RectTransform>().anchorMax;
            myButtonObjects[a].GetComponent<RectTransform>().anchorMin = myButtonObjects[0].GetComponent<RectTransform>().anchorMin;
            myButtonObjects[a].gameObject.SetActive(false);
        }
    }

    public void ShowButton(GameObject messageReciever, string function, string buttonName, Transform buttonPositionTarget = null)
    {
        // Hides every tutorial hand first, so only the new button's tutorial can appear.
        HideEveryTutorial();
        myButtonObjects[currentButtonIndex].ShowButton(messageReciever, function, buttonName, buttonPositionTarget);
        currentButtonIndex++;
        if (currentButtonIndex >= myButtonObjects.Length)
            currentButtonIndex = 0;
    }

    public void HideButton(GameObject messageReciever)
    {
        // Checks every slot, including buttons that are already hidden.
        foreach (WorldButtonObject buttonObject in myButtonObjects)
            if (buttonObject.messageReciever == messageReciever)
                buttonObject.HideButton();
    }

    public void HideEveryTutorial()
    {
        foreach (WorldButtonObject buttonObject in myButtonObjects)
            buttonObject.StopTutorial();
    }

    /// <summary>
    /// Switches buttons off at once, without the closing tween.
    /// </summary>
    public void ForceButtonsDeactivation()
    {
        foreach (WorldButtonObject buttonObject in myButtonObjects)
            buttonObject.gameObject.SetActive(false);
    }
}
