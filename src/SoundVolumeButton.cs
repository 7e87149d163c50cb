/*
 * Shows the stored music or sound-effect volume on a label and, when clicked, opens a volume popup
 * set to the matching type.
 */
using FMODUnity;
using UnityEngine;

public class SoundVolumeButton: MonoBehaviour
{
    public GameObject volumePopup;
    public FText myText;
    public bool isMusic = false;

    /// <summary>
    /// Registers the label with TranslationSystem, then writes the stored volume (a musicVolume of
    /// 7 shows "Volume: 7") and clears originalText before ApplyText.
    /// </summary>
    public void OnEnable()
    {
        TranslationSystem.labelsList.Add(myText);
        if (isMusic)
        {
            myText.text = "Volume: " + PseudoSingleton<GlobalGameData>.instance.currentData.musicVolume.ToString();
            myText.originalText = "";
            myText.ApplyText();
        }
        else
        {
            myText.text = "Volume: " + PseudoSingleton<GlobalGameData>.instance.currentData.sfxVolume.ToString();
            myText.originalText = "";
            myText.ApplyText();
        }
    }

    public void OnDestroy()
    {
        TranslationSystem.labelsList.Remove(myText);
    }

    public void OnClick()
    {
        // The popup is read from the end of currentPopups, so this relies on AddPopup appending
        // the new popup last.
        PseudoSingleton<PopupManager>.instance.AddPopup(volumePopup, gameObject);
        if (isMusic)
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<VolumeLevelPopup>().SetMusicVolumeType();
        else
            PseudoSingleton<PopupManager>.instance.currentPopups[PseudoSingleton<PopupManager>.instance.currentPopups.Count - 1].GetComponent<VolumeLevelPopup>().SetSoundVolumeType();
    }
}
