/*
 * Opens the two aquarium gates as a cutscene and restores them on later loads. OpenGates saves the
 * gate flag first, then stops the players, pans and shakes the camera, pushes players and dogs off
 * the gate ground, and slides both gates open over 6 s while the color fades run. When the shake
 * and sound stop, the ground collider is disabled and control returns. Start snaps the gates open
 * if the flag is saved and swaps the frozen boss for the broken chain after the boss is beaten.
 * OnDisable stops the rumble loop.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using FMODUnity;


public class AquariumGate : MonoBehaviour
{
    public Transform cameraPos;
    public Transform leftGate;
    public Transform rightGate;
    public BoxCollider2D gateGround;
	public SortingGroup frozenBoss;
	public TweenColor[] colorFadeOuts;

	public GameObject destroyedChain;
	
	[EventRef]
	public string rumbleSound;
	[EventRef]
	public string rumbleSoundFinish;

	public bool dontPlayPuzzleSound;
    // Start is called before the first frame update
    void Start()
    {
		if(AlreadySaved())
		{
			PositionObjectsCorrectly();
		}

		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumBossDefeated"))
		{
			frozenBoss.gameObject.SetActive(false);
			destroyedChain.gameObject.SetActive(true);
		}
    }

    public void OpenGates()
    {
        StartCoroutine("OpenGateCoroutine");
    }

    IEnumerator OpenGateCoroutine()
    {
		// Saving comes first, so the gates stay open on the next load even if this coroutine is
		// cut short.
		SaveStatus();

        PseudoSingleton<PlayersManager>.instance.StopAllPlayers(false);
        PlayerInfo.cutscene = true;

        PseudoSingleton<CameraSystem>.instance.scriptedMovement = true;
        Vector3 targetPos = cameraPos.position + (Vector3.forward * -15);
        targetPos = PseudoSingleton<CameraSystem>.instance.ClampPosition(targetPos);
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(targetPos, 0.5f).SetEase(Ease.OutSine).SetUpdate(true);
        yield return gameTime.WaitForSeconds(0.5f);
		// The pan tween is killed before the shake so the two do not move the camera at once.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
        // An endless loop moves the camera 0.15 units right every 0.075 s and, with DOTween's
        // default restart loop, jumps back each time, which makes the shake; it runs until the
        // DOKill after the gates stop.
        PseudoSingleton<CameraSystem>.instance.myTransform.DOMove(PseudoSingleton<CameraSystem>.instance.myTransform.position + (Vector3.right * 0.15f), 0.075f).SetLoops(-1);
		AudioController.Play(rumbleSound,1.5f);
        yield return gameTime.WaitForSeconds(1);
        #region Solsalor
		// Each player standing on the gate ground is moved over 1 s to the nearer edge; with the
		// ground at x 10 and width 4, a player at x 9 goes to 8 and one at x 11 goes to 12.
		for (int i = 0; i < PseudoSingleton<PlayersManager>.instance.playerObjects.Count; i++)
		{
			if (gateGround.OverlapPoint(PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position))
			{
				if(PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.position.x < gateGround.transform.position.x)
				{
					PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.DOMoveX(gateGround.transform.position.x - (gateGround.size.x * 0.5f), 1);
				}
				else
				{
					PseudoSingleton<PlayersManager>.instance.playerObjects[i].transform.DOMoveX(gateGround.transform.position.x + (gateGround.size.x * 0.5f), 1);			
				}
			}
		}

		// The dog list is null-checked before the same push is applied to each dog.
		if(PseudoSingleton<LevelController>.instance.currentDogs != null)
		{
			for (int i = 0; i < PseudoSingleton<LevelController>.instance.currentDogs.Count; i++)
			{
				if (gateGround.OverlapPoint(PseudoSingleton<LevelController>.instance.currentDogs[i].transform.position))
				{
					if(PseudoSingleton<LevelController>.instance.currentDogs[i].transform.position.x < gateGround.transform.position.x)
					{
						PseudoSingleton<LevelController>.instance.currentDogs[i].transform.DOMoveX(gateGround.transform.position.x - (gateGround.size.x * 0.5f), 1);
					}
					else
					{
						PseudoSingleton<LevelController>.instance.currentDogs[i].transform.DOMoveX(gateGround.transform.position.x + (gateGround.size.x * 0.5f), 1);			
					}
				}
			}
		}
		#endregion
		// Both gates slide linearly over 6 s, matching the 6 s wait below.
		leftGate.DOLocalMoveX(25f, 6f).SetEase(Ease.Linear);
		rightGate.DOLocalMoveX(50f, 6f).SetEase(Ease.Linear);

		foreach (var item in colorFadeOuts)
		{
			item.enabled = true;
		}

		yield return gameTime.WaitForSeconds(6);
		AudioController.Stop(rumbleSound);
		AudioController.Play(rumbleSoundFinish,0.8f,0.4f);
		// Kills the endless shake loop started before the push.
		PseudoSingleton<CameraSystem>.instance.myTransform.DOKill();
		yield return gameTime.WaitForSeconds(1.5f);

		if(!dontPlayPuzzleSound)
		{
			AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.puzzleSolvedSound);
		}
        // The gate ground collider is disabled only at the end of the cutscene.
        gateGround.enabled = false;
        PlayerInfo.cutscene = false;
        PseudoSingleton<CameraSystem>.instance.scriptedMovement = false;
    }

	/// <summary>
	/// Stops the rumble sound if the object is disabled while the loop is still playing.
	/// </summary>
	public void OnDisable()
	{
		AudioController.Stop(rumbleSound);
	}

	/// <summary>
	/// Records the gates as open and removes the six puzzle hint flags.
	/// </summary>
	public void SaveStatus()
	{
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Add("AquariumGates");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint1IconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint2IconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint3IconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint4IconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint5IconActivated");
		PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Remove("PuzzleHint6IconActivated");
	}

	public bool AlreadySaved()
	{
		if(PseudoSingleton<Helpers>.instance.GetPlayerData().dataStrings.Contains("AquariumGates"))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// A saved load moves the gates to the same open positions in 0.1 s, disables the ground, and
	/// hides the fade objects instead of running them.
	/// </summary>
	public void PositionObjectsCorrectly()
	{
		leftGate.DOLocalMoveX(25f, 0.1f);
		rightGate.DOLocalMoveX(50f, 0.1f);
		gateGround.enabled = false;
		foreach (var item in colorFadeOuts)
		{
			item.gameObject.SetActive(false);
		}
	}
}
