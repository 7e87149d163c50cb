/*
 * Polls every 0.5 s and respawns handcars at this point. Each handcar that is active, not listed
 * in farawayMinecarts and not moving is claimed as belonging to this point when it is within 3
 * units and either on screen or less than 1 s after the scene loaded. Once the player stands on
 * the configured side, the cart's sprite is not being rendered and this point is inside the camera
 * with a -2 margin, the cart is teleported here and its respawn animation plays. Handcar.moving is
 * held true for the whole teleport, and the loop skips carts whose flag is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RestoreMinecartPosition : MonoBehaviour
{

    public Transform[] minecarts;
    private List<Transform> farawayMinecarts;

    public bool onlyIfPlayerIsAbove;
    public bool onlyIfPlayerIsBelow;
    public bool onlyIfPlayerIsRight;
    public bool onlyIfPlayerIsLeft;

    public bool enforceEvenIfItIsntCorrectWaypoint;

    public IEnumerator Start()
    {

        // A short delay before the first pass, so the scene can finish loading first.
        yield return gameTime.WaitForSeconds(0.3f);

        farawayMinecarts = new List<Transform>();
        

        
        while(true){
            yield return gameTime.WaitForSeconds(0.5f);
            
            foreach(Transform minecart in minecarts){
                if(minecart.gameObject.activeInHierarchy && !farawayMinecarts.Contains(minecart)){
                    if(!minecart.GetComponent<Handcar>().moving){
                        
                        // The 3-unit claim overwrites whatever point the cart had claimed before,
                        // so the last nearby point to check wins.
                        if(Vector3.Distance(minecart.transform.position, transform.position) < 3f){

                            if(PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(minecart.transform.position) || gameTime.timeSinceSceneLoad < 1f){
                                minecart.GetComponent<Handcar>().myRestorePosition = this;
                            }
                        }

                        if(PlayerInCorrectPositions() && !minecart.GetComponent<Handcar>().spriteObjectToRotate.GetComponent<SpriteRenderer>().isVisible && PseudoSingleton<CameraSystem>.instance.PositionInsideCamera(transform.position, -2f)){
                            print("Point is visible");
                            // The enforce flag lets this point take a cart that another point has
                            // claimed, but only while the player has no "Hookshot2" (the count is
                            // 0).
                            if(minecart.GetComponent<Handcar>().myRestorePosition == this || (enforceEvenIfItIsntCorrectWaypoint && PseudoSingleton<Helpers>.instance.PlayerHaveItem("Hookshot2")==0)){
                                
                                // The flag is set before the frame wait and cleared only at the
                                // end, which keeps this and other passes from touching the cart
                                // during the move.
                                minecart.GetComponent<Handcar>().moving = true;

                                yield return null;

                                minecart.transform.position = transform.position;
                                minecart.GetComponent<Handcar>().RespawnAnimation();
                                
                                // The player detector is switched off for 0.1 s around the jump,
                                // so arriving at the new spot does not count as contact.
                                minecart.GetComponent<Handcar>().playerDetector.gameObject.SetActive(false);
                                yield return gameTime.WaitForSeconds(0.1f);
                                minecart.GetComponent<Handcar>().playerDetector.gameObject.SetActive(true);

                                yield return gameTime.WaitForSeconds(0.1f);

                                yield return null;

                                minecart.GetComponent<Handcar>().moving = false;
                                

                            }
                        }

                    }
                    
                    
                }
            }
        }
        
    }


    /// <summary>
    /// Only the first enabled flag is tested, and each test allows 1 unit of slack. For example,
    /// with "above" set and this point at y = 5, a player at y = 4.5 passes because 4.5 &gt; 4.
    /// With no flag set, the result is always true.
    /// </summary>
    public bool PlayerInCorrectPositions(){
        if(onlyIfPlayerIsAbove){
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.y > transform.position.y-1f)
                return true;
            else return false;
        }

        if(onlyIfPlayerIsBelow){
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.y < transform.position.y+1f)
                return true;
            else return false;
        }

        if(onlyIfPlayerIsRight){
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.x > transform.position.x-1f)
                return true;
            else return false;
        }

        if(onlyIfPlayerIsLeft){
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().transform.position.x < transform.position.x+1f)
                return true;
            else return false;
        }

        return true;

    }



    /// <summary>
    /// True when the first alive player stands on elevated ground that is a hole, deep water or a
    /// Handcar.
    /// </summary>
    public bool PlayerRidingCart(){
        if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.currentElevatedGround != null){
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.currentElevatedGround.hole ||
             PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.currentElevatedGround.deepWater){
                return true;
            }
            if(PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer().myCharacter.myPhysics.currentElevatedGround.GetComponent<Handcar>() != null){
                return true;
            }
        }

        return false;
    }

    

}
