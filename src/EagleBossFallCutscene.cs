/*
 * Chooses the camera's post-processing profile for the current day stage and plays the eagle fall
 * sound at 1.5 when the cutscene starts.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class EagleBossFallCutscene : MonoBehaviour
{
    public PostProcessingBehaviour cameraPost;
    public PostProcessingProfile day;
    public PostProcessingProfile evening;
    public PostProcessingProfile night;

    public void Start()
    {
        if(PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Day)
        {
            cameraPost.profile = day;
        }
        if (PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Evening)
        {
            cameraPost.profile = evening;
        }
        if (PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Night)
        {
            cameraPost.profile = night;
        }
        // Morning reuses the evening profile; a stage matching none of the four checks keeps the
        // current profile.
        if (PseudoSingleton<Helpers>.instance.GetCurrentDayStage() == DayStages.Morning)
        {
            cameraPost.profile = evening;
        }
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.eagleFall, 1.5f);
    }
}
