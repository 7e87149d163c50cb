/*
 * A pickup that refills the collecting player's syringe bar by 0.25 and plays a green trail from
 * its sprite pivot; the static pool is shared by all instances of this class.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class HealthCollectable : ParafusoCollectable
{


    public static ObjectPool healthCollectablePool;

    public virtual void GetCurrentPlayer()
    {
    }

    public override void AddItemValueToPlayerData()
    {
        //We get the playerNum from the currentPlayer since we already get the player automatically to determine player
        PseudoSingleton<LifeBarsManager>.instance.syringeList[currentPlayer.playerNum].AddSyringeValue(.25f, true, true);
        // Each refill is followed by checking that the bar exists and redrawing it.
        PseudoSingleton<LifeBarsManager>.instance.syringeList[currentPlayer.playerNum].VerifyBarExistance();
        PseudoSingleton<LifeBarsManager>.instance.syringeList[currentPlayer.playerNum].UpdateBar();

    }

    public override void CallTrail()
    {
        // The trail comes from the shared TrailController pool and is stored in currentTrail.
        currentTrail = TrailController.trailPool.activateObject(true).GetComponent<TrailController>()
          .Play(spritePivot.transform, .25f, Color.green, .25f, 0f, null, 15);
    }
}
