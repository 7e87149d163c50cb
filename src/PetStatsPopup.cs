/*
 * Fills a pet stats popup for the pet in the static currentStatsDogID, for IDs 0 to 4. OnEnable
 * shows that pet's sprite, name, stat pips and love hearts. Start sets which buttons show and
 * which one is selected, using the static takeDogVersion. The two button handlers set
 * TakeDogsList's chosenLastDog, if a TakeDogsList exists, and then close the popup. Both statics
 * are read, not set, here, so they must hold the wanted values before the popup enables.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class PetStatsPopup : MonoBehaviour
{
    /// <summary>
    /// When true the popup offers a take-pet button as well as the return button. When false only
    /// the return button shows.
    /// </summary>
    public static bool takeDogVersion = false;
    public static int currentStatsDogID;
    public GameObject shibaSprite;
    public GameObject stBernardSprite;
    public GameObject dobermanSprite;
    public GameObject poodleSprite;
    public GameObject catSprite;
    public Transform attackMeter;
    public Transform speedMeter;
    public Transform resilienceMeter;
    public FText dogName;
    public Sprite fullHeart;
    public Sprite emptyHeart;
    public Transform heartsParent;
    public GameObject takePetButton;
    public GameObject returnButton;
    public FText agreeButton;

    public void Start()
    {
        // ID 4, the cat, relabels the agree button with a different translation key.
        if (currentStatsDogID == 4)
        {
            agreeButton.GetComponent<UITranslateText>().myKeyElement = "Terms";
            agreeButton.GetComponent<UITranslateText>().myElement = "Yes";
        }
        if (takeDogVersion)
        {
            takePetButton.gameObject.SetActive(true);
            returnButton.gameObject.SetActive(true);
            PseudoSingleton<TEventSystem>.instance.SelectObject(takePetButton);
        }
        else
        {
            returnButton.gameObject.SetActive(true);
            // With no take button, the lone return button is moved to a fixed spot, 56 units down.
            returnButton.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -56, 0);
            PseudoSingleton<TEventSystem>.instance.SelectObject(returnButton);
        }
    }

    public void OnEnable()
    {
        if (currentStatsDogID == 0)
        {
            shibaSprite.gameObject.SetActive(true);
        }
        if (currentStatsDogID == 1)
        {
            stBernardSprite.gameObject.SetActive(true);
        }
        if (currentStatsDogID == 2)
        {
            dobermanSprite.gameObject.SetActive(true);
        }
        if (currentStatsDogID == 3)
        {
            poodleSprite.gameObject.SetActive(true);
        }
        if (currentStatsDogID == 4)
        {
            catSprite.gameObject.SetActive(true);
        }
        // The name comes from Helpers' dog data for the same ID, not from this component.
        dogName.text = PseudoSingleton<Helpers>.instance.GetDogData(currentStatsDogID).dogName;
        dogName.gameObject.SetActive(true);
        // The values i, j and k are the pip counts for attack, speed and resilience. For example,
        // ID 2 lights 4 attack, 5 speed and 1 resilience pip. Any ID outside 0 to 4 keeps all
        // three at 0 and shows no sprite.
        int i = 0;
        int j = 0;
        int k = 0;
        if (currentStatsDogID == 0)
        {
            i = 2;
            j = 4;
            k = 2;
        }
        if (currentStatsDogID == 1)
        {
            i = 5;
            j = 1;
            k = 3;
        }
        if (currentStatsDogID == 2)
        {
            i = 4;
            j = 5;
            k = 1;
        }
        if (currentStatsDogID == 3)
        {
            i = 1;
            j = 4;
            k = 5;
        }
        if (currentStatsDogID == 4)
        {
            i = 4;
            j = 5;
            k = 5;
        }
        // Pips are turned on by child index from the start. Each meter therefore needs at least as
        // many children as its highest count, which is 5.
        for (var l = 0; (l < i); l++)
        {
            attackMeter.GetChild(l).gameObject.SetActive(true);
        }
        for (var m = 0; (m < j); m++)
        {
            speedMeter.GetChild(m).gameObject.SetActive(true);
        }
        for (var n = 0; (n < k); n++)
        {
            resilienceMeter.GetChild(n).gameObject.SetActive(true);
        }
        this.FillHearts();
    }

    public void SelectThisDog()
    {
        if (PseudoSingleton<TakeDogsList>.instance != null)
        {
            PseudoSingleton<TakeDogsList>.instance.chosenLastDog = true;
        }
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }

    public void Cancel()
    {
        if (PseudoSingleton<TakeDogsList>.instance != null)
        {
            PseudoSingleton<TakeDogsList>.instance.chosenLastDog = false;
        }
        PseudoSingleton<PopupManager>.instance.ClosePopup();
    }

    /// <summary>
    /// The first loop fills hearts up to the pet's love value, capped by the child count. The
    /// second loop picks up from the same index and empties the rest. For example, love 3 with 5
    /// hearts gives hearts 0 to 2 full, heart 2 pulsing, and hearts 3 and 4 empty. Love 0 breaks at
    /// once, so all hearts are empty.
    /// </summary>
    public void FillHearts()
    {
        var i = 0;
        for (; (i < heartsParent.childCount); i++)
        {
            if ((i >= PseudoSingleton<Helpers>.instance.GetDogData(currentStatsDogID).love))
            {
                break;
            }
            heartsParent.GetChild(i).GetComponent<Image>().sprite = fullHeart;
            heartsParent.GetChild(i).GetComponent<Image>().SetNativeSize();
            // The last full heart pulses. That is the heart at index love minus 1, or the final
            // child when love exceeds the count.
            if (((i == (PseudoSingleton<Helpers>.instance.GetDogData(currentStatsDogID).love - 1))
                        || (i == (heartsParent.childCount - 1))))
            {
                if ((PseudoSingleton<Helpers>.instance.GetDogData(currentStatsDogID).love > 0))
                {
                    heartsParent.GetChild(i).transform.localScale = (Vector3.one * 0.9f);
                    // Killing earlier tweens stops pulse loops from stacking if FillHearts runs
                    // again. SetUpdate(true) keeps the pulse running while time is scaled.
                    heartsParent.GetChild(i).transform.DOKill();
                    heartsParent.GetChild(i).DOScale(1.1f, 0.5f).SetEase(Ease.InOutBack).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
                }
            }
        }
        for (; (i < heartsParent.childCount); i++)
        {
            heartsParent.GetChild(i).GetComponent<Image>().sprite = emptyHeart;
            heartsParent.GetChild(i).GetComponent<Image>().SetNativeSize();
        }
    }
}
