/*
 * Shows or hides a lava pool in step with a lava switch: CheckStatus reads lavaOn from the player
 * data, or the room's lavaAlwaysOn flag, and starts either LavaRise or LavaHide. LavaRise slides
 * the lava texture up, fades sprites and lights in and enables the shader and lights; LavaHide
 * reverses this, switching the lights off halfway and the shader at the end. The check runs once
 * at Start with zero duration and afterwards whenever LavaButton raises lavaChanged, which this
 * component subscribes to one frame after being enabled.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class FakeLavaHole : MonoBehaviour
{
	#region variables
	public SpriteRenderer[] spritesToHide;
    public Transform lavaTexture;
    public ParticleSystem[] particlesToStop;
    public float animationDuration;
    public SpriteRenderer lavaLightSprite;
    public SpriteRenderer light1;
    public SpriteRenderer light2;
    public SpriteRenderer light3;
    public GameObject lavaShader;
    /// <summary>
    /// Colors the three lights had at Awake; ShowSprites tweens back to them after HideSprites has
    /// turned the lights black.
    /// </summary>
    private Color light1Color;
    private Color light2Color;
    private Color light3Color;
    #endregion

    private void Awake()
    {
        light1Color = light1.color;
        light2Color = light2.color;
        light3Color = light3.color;
    }

    private void OnEnable()
    {
        StartCoroutine("DelayedOnEnable");
    }

	private IEnumerator DelayedOnEnable()
	{
        // The subscription waits one frame after enabling; if no LavaButton instance exists then,
        // none is made and the hole reacts only to its Start check.
        yield return null;
        if (PseudoSingleton<LavaButton>.instance != null)
            PseudoSingleton<LavaButton>.instance.lavaChanged += CheckStatus;
    }
	
    public void OnDisable()
	{
        if (PseudoSingleton<LavaButton>.instance != null && PseudoSingleton<LavaButton>.instance.lavaChanged != null)
            PseudoSingleton<LavaButton>.instance.lavaChanged -= CheckStatus;
    }

    public void Start()
	{
		// At the beginning of the scene, don't play the animation
		float oldAnimationDuration = animationDuration;
		animationDuration = 0;
		CheckStatus();
        animationDuration = oldAnimationDuration;
	}

	/// <summary>
	/// On delegate call, check if lava is turned on or off
	/// </summary>
	public void CheckStatus()
	{
		// Both coroutines are stopped by name first, so a rise and a hide never run at the same
		// time.
		StopCoroutine("LavaRise");
		StopCoroutine("LavaHide");

		if (PseudoSingleton<Helpers>.instance.GetPlayerData().lavaOn || PseudoSingleton<MapManager>.instance.playerRoom.lavaAlwaysOn)
			StartCoroutine("LavaRise");
		else
			StartCoroutine("LavaHide");
	}

	/// <summary>
	/// Turns on lava
	/// </summary>
	public IEnumerator LavaRise()
	{
        // DOKill drops any half-finished tween before the texture is snapped to its start y of
        // -1.2 and moved to 1.5.
        lavaTexture.transform.DOKill();
        lavaTexture.transform.localPosition = new Vector3(0f, -1.2f);
        lavaTexture.transform.DOLocalMove(new Vector3(0f, 1.5f), animationDuration);

        ShowSprites();
        StartParticles();

        lavaShader.gameObject.SetActive(true);
        light1.gameObject.SetActive(true);
        light2.gameObject.SetActive(true);
        light3.gameObject.SetActive(true);

		yield return gameTime.WaitForSeconds(animationDuration);
	}

	/// <summary>
	/// Turns off lava
	/// </summary>
	public IEnumerator LavaHide()
	{
        lavaTexture.transform.DOKill();
        lavaTexture.transform.localPosition = new Vector3(0f, 1.5f);
        lavaTexture.transform.DOLocalMove(new Vector3(0f, -1.2f), animationDuration);

        HideSprites();
        StopParticles();

		// Example: with animationDuration 2, the lights fade to black over 1 s and are deactivated
		// at 1 s, and the shader is disabled at 2 s.
		yield return gameTime.WaitForSeconds(animationDuration * 0.5f);
        light1.gameObject.SetActive(false);
        light2.gameObject.SetActive(false);
        light3.gameObject.SetActive(false);
		yield return gameTime.WaitForSeconds(animationDuration * 0.5f);

		lavaShader.gameObject.SetActive(false);
    }

	/// <summary>
	/// Raise opacity of all sprites
	/// </summary>
    public void ShowSprites()
	{
		foreach (SpriteRenderer spriteRenderer in spritesToHide)
			spriteRenderer.DOColor(new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 1f), animationDuration);
        // The lava glow is raised to 35% opacity rather than to full.
        lavaLightSprite.DOColor(new Color(lavaLightSprite.color.r, lavaLightSprite.color.g, lavaLightSprite.color.b, 0.35f), animationDuration);
        light1.DOColor(light1Color, animationDuration * 0.5f);
        light2.DOColor(light2Color, animationDuration * 0.5f);
        light3.DOColor(light3Color, animationDuration * 0.5f);
    }

	/// <summary>
	/// Sets opacity of all sprites to 0
	/// </summary>
    public void HideSprites()
	{
		foreach (SpriteRenderer spriteRenderer in spritesToHide)
			spriteRenderer.DOColor(new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0f), animationDuration);
        lavaLightSprite.DOColor(new Color(lavaLightSprite.color.r, lavaLightSprite.color.g, lavaLightSprite.color.b, 0f), animationDuration);
        // The lights fade to opaque black, not to transparent, over half the duration.
        light1.DOColor(new Color(0, 0, 0, 1f), animationDuration * 0.5f);
        light2.DOColor(new Color(0, 0, 0, 1f), animationDuration * 0.5f);
        light3.DOColor(new Color(0, 0, 0, 1f), animationDuration * 0.5f);
    }

	/// <summary>
	/// Play all particles systems
	/// </summary>
    public void StartParticles()
	{
		foreach (ParticleSystem particleSystem in particlesToStop)
			particleSystem.Play();
	}

	/// <summary>
	/// Stop all particle systems
	/// </summary>
    public void StopParticles()
	{
		foreach (ParticleSystem particleSystem in particlesToStop)
			particleSystem.Stop();
	}
}
