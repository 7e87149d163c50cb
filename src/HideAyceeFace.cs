using UnityEngine;

public class HideAyceeFace : MonoBehaviour {

    //Just in case the cutscene is skipped before modifying the alpha materials again
    public void Start()
    {
        // Only runs on the title screen, so that Aycee's face stays hidden if a cutscene there is
        // skipped.
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "TitleScreen")
        {
            PseudoSingleton<PopupManager>.instance.DisableAyceeFace();
        }
    }
}
