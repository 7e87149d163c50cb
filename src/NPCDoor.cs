/*
 * Opens or closes a door sprite depending on whether any NPC is standing just in front of it. A
 * coroutine polls every 0.2 seconds of game time, and an animation plays only when the open state
 * actually changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NPCDoor : MonoBehaviour
{
 
     [HideInInspector]
     public SpriteAnimator myAnimator;
     public bool open;
     /// <summary>
     /// Runs for the object's whole life. The open flag makes each Open or Close animation play
     /// once per transition instead of on every poll.
     /// </summary>
     IEnumerator Start()
     {
         myAnimator = GetComponent<SpriteAnimator>();
         while(true)
         {
             yield return gameTime.WaitForSeconds(0.2f);
             if(NearNPC())
             {
                 if(!open)
                 {
                     open = true;
                     myAnimator.PlayAnimationOnce("Open");
                 }
             }
             else
             {
                 if(open)
                 {
                     open = false;
                     myAnimator.PlayAnimationOnce("Close");
                 }
             }
         }
     }
 
     public bool NearNPC()
     {
         foreach(RandomNPCObject npc in PseudoSingleton<RandomNPCController>.instance.npcs)
         {
             // The test point sits 1.2 units below the door. Example: with the door at (0,5), the
             // point is (0,3.8), and an NPC at (0,3) is 0.8 away, which is under 1.25, so the door
             // opens.
             if(Vector3.Distance(npc.transform.position, transform.position - Vector3.up * 1.2f) < 1.25f)
             {
                 return true;
             }
         }
         return false;
     }
}
