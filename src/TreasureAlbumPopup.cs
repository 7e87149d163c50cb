/*
 * Shows one treasure photo at a time and lets the player page left or right with the horizontal
 * axis. MovePhoto sets animDirection and animating, and MovePhotoCoroutine slides the photo out,
 * wraps index, calls ShowPhoto and slides the new photo in. Update ignores input while animating
 * is true, so pages turn one at a time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TreasureAlbumPopup : MonoBehaviour
{
    public TreasurePhoto[] photos;
    public Image photoImage;
    public RectTransform photoObjectTransform;
    public int index;
    public bool animating;
    public GameObject foundIcon;
    public Image photoBorder;
    public FText photoNumber;
    int animDirection;

    public void Start()
    {
        photoObjectTransform.anchoredPosition = Vector3.zero;
        ShowPhoto(index);

        PseudoSingleton<TutorialController>.instance.HideTutorial(true);
    }
    public void Update()
    {
        if (!animating)
        {
            // The axis is read from the player profile held in TButtonNavigation.myPlayer.
            float direction = PseudoSingleton<GlobalInputManager>.instance.inputData.GetInputProfile(TButtonNavigation.myPlayer).HorizontalAxisInterface();
            // Values between -0.2 and 0.2 are treated as no input. A held stick turns another page
            // each time animating clears.
            if (direction > 0.2f)
            {
                MovePhoto(1);
            }
            if (direction < -0.2f)
            {
                MovePhoto(-1);
            }
        }
    }

    public void ShowPhoto(int index)
    {
        photoImage.sprite = photos[index].photo;

        if (photos[index].CollectedThisTreasure())
        {
            foundIcon.gameObject.SetActive(true);
            photoBorder.color = Color.green;
        }
        else
        {
            foundIcon.gameObject.SetActive(false);
            photoBorder.color = Color.white;
        }

        // The counter is the 1-based position over the total, e.g. index 2 of 12 photos passes 3
        // and 12 through NumberWithZero.
        photoNumber.text = PseudoSingleton<Helpers>.instance.NumberWithZero(index + 1) + "/" + PseudoSingleton<Helpers>.instance.NumberWithZero(photos.Length);
        photoNumber.originalText = "";
        photoNumber.ApplyText();
    }

    public void MovePhoto(int direction)
    {
        animDirection = direction;
        animating = true;
        StartCoroutine("MovePhotoCoroutine");
    }

    IEnumerator MovePhotoCoroutine()
    {
        float direction = animDirection;
        // Slides the photo to x = 1400 × direction, e.g. 1400 for direction 1, as a speed-based
        // tween that is killed after 0.6 s wherever it has reached.
        photoObjectTransform.DOAnchorPosX(direction * 1000 + 400 * direction, 3).SetSpeedBased(true).SetEase(Ease.InCirc);
        yield return gameTime.WaitForSeconds(0.6f);
        photoObjectTransform.DOKill();
        // Jumps the photo to the opposite side, -1400 × direction, so the next photo slides in
        // from the other edge.
        photoObjectTransform.anchoredPosition = new Vector3(-(direction * 1000 + 400 * direction), 0f, 0f);
        index += animDirection;
        // Index wraps at both ends, e.g. index 0 with direction -1 becomes photos.Length - 1.
        if (index >= photos.Length)
        {
            index = 0;
        }
        else if (index < 0)
        {
            index = photos.Length - 1;
        }
        ShowPhoto(index);
        photoObjectTransform.DOAnchorPosX(0f, 3).SetSpeedBased(true).SetEase(Ease.OutCirc);
        yield return gameTime.WaitForSeconds(0.15f);
        // animating clears 0.15 s after the slide-in starts, so input can resume before the photo
        // reaches x = 0.
        animating = false;
    }
}
