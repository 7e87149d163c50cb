/*
 * Runs the breakable display in front of the museum boss: melee hits step it through damage
 * sprites until it breaks, and breaking starts the boss intro. OnCollisionEnter2D forwards player
 * melee contacts to GotHit, which starts HitCoroutine unless one is already running. HitCoroutine
 * counts the hit, spawns debris, flashes the sprite and, on the final hit, launches Cutscene.
 * Cutscene plays either the full intro or just the music, then activates museumBossObject and
 * leaves the display as an empty sprite on the Ground layer, the same state OnEnable applies once
 * the boss is recorded as defeated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;

public class MuseumBossIntro : MonoBehaviour
{

	public Sprite[] hitLevels;
	public SpriteRenderer mySpriteRenderer;
	public SpriteAnimator myAnimator;
	public BoxCollider2D platformCollider;
	public SortingObject mySortingObject;
	public Sprite afterCutsceneSprite;
	public GameObject museumBossCutscene;
	[FMODUnity.EventRef]
	public string hitSound1, hitSound2;
	[FMODUnity.EventRef]
	public string destroySound1, destroySound2;
    public MiniFinalBossController miniFinalBossController;
	public GameObject museumBossObject;
    public Sprite emptySprite;
    [FMODUnity.EventRef]
	public string bossMusic;
	/// <summary>
	/// Number of hits taken so far. It also indexes hitLevels.
	/// </summary>
	int hits;
	/// <summary>
	/// True while HitCoroutine runs, so hits landing during the flash are ignored.
	/// </summary>
	bool gettingHit;
    public void OnEnable()
    {
        // Matches the end state Cutscene leaves: no platform collision, an empty sprite, and
        // sorting order -1 on Ground.
        if (Helpers.instance.GetPlayerData().dataStrings.Contains("MuseumBossDefeated"))
        {
			platformCollider.enabled = false;
			mySpriteRenderer.sprite = emptySprite;
			mySpriteRenderer.sortingLayerName = "Ground";
			mySpriteRenderer.sortingOrder = -1;
        }
    }
    public void GotHit (Transform target)
	{
		if (gettingHit) {
			return;
		}
		StartCoroutine (HitCoroutine (target));
	}
	public void OnCollisionEnter2D (Collision2D collision)
	{
		if (collision.transform.GetComponent<PlayerMeleeAttackCollider> () != null) {
			GotHit (collision.transform.GetComponent<PlayerMeleeAttackCollider>().transform);
			// The attacking character is bounced back from the display.
			if (collision.transform.GetComponent<PlayerMeleeAttackCollider>().transform.parent.GetComponent<BasicCharacterController>() != null)
            {
				collision.transform.GetComponent<PlayerMeleeAttackCollider>().transform.parent.GetComponent<BasicCharacterController>().AttackFailBounceBack(mySortingObject, 0.5f, 4, false, false);
			}
		}
	}
	IEnumerator HitCoroutine (Transform target)
	{
		gettingHit = true;
		hits++;
		AudioController.Play (hitSound1);
		AudioController.Play (hitSound2);
		// The last sprite in hitLevels is never shown. With four sprites, hits 1 and 2 show
		// hitLevels[1] and [2], and hit 3 meets 3 >= 3 and breaks the display, so the else branch
		// never indexes past the array.
		if (hits >= hitLevels.Length - 1) {
			myAnimator.PlayAnimationOnce ("Destroy");
			platformCollider.enabled = false;
			StartCoroutine ("Cutscene");
			AudioController.Play (destroySound2);
			AudioController.Play (destroySound1);
		} else {
			mySpriteRenderer.sprite = hitLevels [hits];
		}
		// The hit particle appears halfway between the display and the attacking collider.
		ObjectPoolManager.instance.ActivatePoolObject ("HitParticle", Vector3.one).transform.position = (transform.position + target.transform.position) * 0.5f;
		SortingObject debris = ObjectPoolManager.instance.ActivateSortingObjectPool ("WallDebris", false, mySortingObject);
		debris.height += 0.5f;
		debris.transform.position = target.transform.position;
		debris.gameObject.SetActive (true);
		SortingObject glassDebris = ObjectPoolManager.instance.ActivateSortingObjectPool ("GlassDebris", false, mySortingObject);
		glassDebris.height += 0.5f;
		glassDebris.transform.position = target.transform.position;
		glassDebris.gameObject.SetActive (true);
		// One 0.03 s flash with the flash material, then the default material is restored and hits
		// are accepted again.
		mySpriteRenderer.material = Lists.instance.flashMaterial;
		yield return gameTime.WaitForSeconds (0.03f);
		mySpriteRenderer.material = Lists.instance.defaultSpriteMaterial;
		gettingHit = false;
	}
	IEnumerator Cutscene ()
	{
		FmodMusicController.instance.currentMusicEvent.setParameterValue("lightson", 1);
		Helpers.instance.GetPlayerData().museumLightsOn = true;
		if (!MapManager.instance.playerRoom.customLight.useCustomLightColors)
		{
			WorldLightController.instance.TweenLightColor(new Color32(255, 255, 255, 49), 2.0f);
		}
		LevelController.instance.duringBoss = true;
		CutsceneController.instance.EnterCutsceneMode();
		PlayersManager.instance.StopAllPlayers();
		// Time scale is set back to its default before the intro continues.
		Time.timeScale = gameTime.instance.defaultTimeScale;
		yield return gameTime.WaitForSeconds(0.5f);
		// The full intro only plays in the main story and only the first time the mini boss is seen.
		// Otherwise the music simply starts after a short delay.
		if (miniFinalBossController.alreadySeen() || Helpers.instance.GetPlayerData().gameType != GameType.MainStory)
        {
			yield return gameTime.WaitForSeconds(0.5f);
			FmodMusicController.instance.PlayMusic(bossMusic);
		}
		else
        {
			FmodMusicController.instance.StopMusic(true);
			CameraSystem.instance.scriptedMovement = true;
			Vector3 defaultPos = CameraSystem.instance.myTransform.position;

			// Moves the camera onto the display, with its z pulled 15 units back from the object's
			// z.
			CameraSystem.instance.myTransform.DOMove(transform.position + Vector3.forward * -15, 0.5f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(1);
			CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position + Vector3.up * 2, 0.5f).SetEase(Ease.InOutSine);
			yield return gameTime.WaitForSeconds(0.5f);
			// Waits for the mini boss cutscene to finish. skippedCutscene is read afterwards to
			// decide whether the pan back and museumBossCutscene play.
			yield return miniFinalBossController.MiniBossCutscene();
			if (!miniFinalBossController.skippedCutscene)
            {
				CameraSystem.instance.myTransform.DOMove(CameraSystem.instance.myTransform.position - Vector3.up * 2, 0.5f).SetEase(Ease.InOutSine);
				yield return gameTime.WaitForSeconds(0.5f);
				// ChangeSprite swaps in afterCutsceneSprite after 5 s while the cutscene runs.
				// StopCoroutine below cancels it if it has not fired yet, and the sprite is
				// emptied either way.
				StartCoroutine("ChangeSprite");
				FmodMusicController.instance.PlayMusic(bossMusic);
				yield return CutsceneController.instance.PlayCutscene(museumBossCutscene, false, true, false, false, true);
			}
			else
			{
				FmodMusicController.instance.PlayMusic(bossMusic);
			}
		}
		myAnimator.StopAllAnimations();
		museumBossObject.gameObject.SetActive(true);
		StopCoroutine("ChangeSprite");
		mySpriteRenderer.sprite = emptySprite;
		// Both the parent SortingGroup and the renderer move to Ground so the broken display sorts
		// with the ground.
		mySpriteRenderer.transform.parent.GetComponent<SortingGroup>().sortingLayerName = "Ground";
		mySpriteRenderer.sortingLayerName = "Ground";
		mySpriteRenderer.sortingOrder = -1;
		yield return gameTime.WaitForSeconds(0.5f);
		CutsceneController.instance.ExitCutsceneMode();
		CameraSystem.instance.scriptedMovement = false;
	}
	IEnumerator ChangeSprite ()
    {
        yield return gameTime.WaitForSeconds(5);
        mySpriteRenderer.sprite = afterCutsceneSprite;
    }
}
