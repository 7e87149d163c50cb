/*
 * Editor-filled set of FMOD event references for menu, combat, player movement and environment
 * sounds. The [EventRef] attribute lets each string field be picked as an FMOD event in the
 * inspector. Other code reaches it through GlobalGameManager's gameSounds and passes a field to
 * AudioController.Play, as EnterNamePopup does with menuNegative.
 */
using FMODUnity;
using UnityEngine;

public class GameSounds : MonoBehaviour
{
	[EventRef]
	public string menuSelect;

	[EventRef]
	public string menuClick;

	/// <summary>
	/// Played by the name keyboard when a letter would exceed maxChars or when Finish refuses the
	/// name.
	/// </summary>
	[EventRef]
	public string menuNegative;

	[EventRef]
	public string enemyHitByBullet;

	[EventRef]
	public string enemyHitBySword;

	[EventRef]
	public string enemyMassiveHit;

	[EventRef]
	public string enemyDeathHit;

	[EventRef]
	public string swordsClashedSound;

	[EventRef]
	public string parriedSound;

	[EventRef]
	public string defendedSwordSound;

	[EventRef]
	public string defendedBulletSound;

	[EventRef]
	public string swordHitWall;

	[EventRef]
	public string dashSound;

	[EventRef]
	public string playerHitVoices;

	[EventRef]
	public string playerMassiveHit;

	[EventRef]
	public string playerDeathVoice;

	[EventRef]
	public string playerDeathExplosion;

	[EventRef]
	public string playerGuardingSound;

	[EventRef]
	public string playerRollSound;

	[EventRef]
	public string playerJumpSound;

	[EventRef]
	public string playerLandingSound;

	[EventRef]
	public string playerWallGrabSound;

	[EventRef]
	public string playerWallClimbSound;

	[EventRef]
	public string playerWallJumpSound;

	[EventRef]
	public string fallingSound;

	[EventRef]
	public string playerNearDeathSound;

	[EventRef]
	public string playerHealSound;

	[EventRef]
	public string enemyAppearSound;

	[EventRef]
	public string negativeSound;

	[EventRef]
	public string energySound;

	[EventRef]
	public string liftingPot;

	[EventRef]
	public string throwingObject;

	[EventRef]
	public string rollingBallDeflected;

	[EventRef]
	public string platformLowering;

	[EventRef]
	public string platformRising;
}
