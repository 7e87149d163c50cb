/*
 * Holds a catalog of FMOD event references as a Unity ScriptableObject asset, so other code can
 * read a named field instead of writing an event path inline. Each public string carries FMOD's
 * EventRef attribute, which gives it an event picker in the Unity inspector. The chosen values
 * live in the asset, not in this code. The type has no methods and keeps no runtime state: other
 * code reads the public fields directly and handles any playback itself.
 */
using UnityEngine;
using FMODUnity;

/// <summary>
/// Unity serializes these fields by name, so renaming one drops the event already assigned to it in
/// existing assets unless the old name is kept for serialization; adding or reordering fields
/// leaves existing assignments intact.
/// </summary>
public class SoundEffectDatabase : ScriptableObject {
	/// <summary>
	/// Menu feedback: moving the selection, confirming an option, and a negative or refused choice.
	/// </summary>
	[EventRef]
	public string menuSelect;
	[EventRef]
	public string menuClick;
	[EventRef]
	public string menuNegative;
	[EventRef]
	public string terminalActivated;
	[EventRef]
	public string dustPing;
	[EventRef]
	public string bikeSound;
	/// <summary>
	/// Enemy contact events are split by what struck (bullet or sword) and by severity (regular,
	/// massive, killing), followed by sword clash, parry and guard outcomes.
	/// </summary>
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
	public string staminaBoom;
	[EventRef]
	public string moneyLost;
	/// <summary>
	/// mechaDash1 and mechaDash2 are independent fields, so each can reference a different FMOD
	/// event; any choice between them is made by the caller.
	/// </summary>
	[EventRef]
	public string mechaChargeDash;
	[EventRef]
	public string mechaDash1;
	[EventRef]
	public string mechaDash2;
	[EventRef]
	public string climbingVine;
	[EventRef]
	public string climbingNonVine;
	/// <summary>
	/// Spin attack start and swing sounds are split per weapon, while the charging, boom and
	/// flashing stages each have a single shared entry.
	/// </summary>
	[EventRef]
	public string swordSpinAttackBeginSound;
	[EventRef]
	public string axeSpinAttackBeginSound;
	[EventRef]
	public string spinAttackChargingSound;
	[EventRef]
	public string spinAttackBoomSound;
	[EventRef]
	public string spinAttackFlashingSound;
	[EventRef]
	public string swordSpinAttackSound;
	[EventRef]
	public string axeSpinAttackSound;

	/// <summary>
	/// Player character events: damage, the stages of the death sequence, movement and wall
	/// interaction, then the near-death and healing cues.
	/// </summary>
	[EventRef]
	public string playerHitVoices;
	[EventRef]
	public string playerMassiveHit;
	[EventRef]
	public string playerDeathSheen;
	[EventRef]
	public string playerDeathHit;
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

	/// <summary>
	/// World interaction events for carried and thrown objects, platforms and barrier doors;
	/// lowering and rising are kept as separate fields.
	/// </summary>
	[EventRef]
	public string enemyAppearSound;
	[EventRef]
	public string negativeSound;
	[EventRef]
	public string reloadFailSound;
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
	[EventRef]
	public string barrierDoorLowering;
	[EventRef]
	public string barrierDoorRising;

	/// <summary>
	/// icePlatformCrack1 and icePlatformCrack2 are separate entries between the appear and destroy
	/// events, so each can reference its own sound.
	/// </summary>
	[EventRef]
	public string playerReloadSound;
	[EventRef]
	public string playerOutOfAmmoSound;
	[EventRef]
	public string icePlatformAppear;
	[EventRef]
	public string icePlatformCrack1;
	[EventRef]
	public string icePlatformCrack2;
	[EventRef]
	public string icePlatformDestroy;
	[EventRef]
	public string grenadeSound;
	[EventRef]
	public string iceGrenadeSound;
	[EventRef]
	public string shurikenLightUpSound;
	[EventRef]
	public string magazineEmptySound;

	/// <summary>
	/// Hookshot events: a miss, the shot, impact, zipping out and in, and a click.
	/// </summary>
	[EventRef]
	public string hookshotNothing;
	[EventRef]
	public string hookshotShot;
	[EventRef]
	public string hookshotImpact;
	[EventRef]
	public string hookshotZipOut;
	[EventRef]
	public string hookshotZipIn;
	[EventRef]
	public string hookshotClick;

	/// <summary>
	/// Spinner riding events, followed by lava, mecha button, puzzle and item pickup cues.
	/// </summary>
	[EventRef]
	public string spinnerRidingSound;
	[EventRef]
	public string spinnerJumpSound;
	[EventRef]
	public string spinnerLandSound;
	[EventRef]
	public string spinnerWallHitSound;
	[EventRef]
	public string lavaFillSound;
	[EventRef]
	public string mechaButtonPressSound;
	[EventRef]
	public string mechaButtonFailSound;
	[EventRef]
	public string mechaButtonUpFailSound;
	[EventRef]
	public string puzzleSolvedSound;
	[EventRef]
	public string itemCollectedJingle;
	[EventRef]
	public string doctorsGun;

	/// <summary>
	/// Weapon and elemental events; darkElemental and darkElemental2 are independent fields that
	/// share no value.
	/// </summary>
	[EventRef]
	public string defaultBlasterSound;
	[EventRef]
	public string iceThrower;
	[EventRef]
	public string flameThrower;
	[EventRef]
	public string flameElemental;
	[EventRef]
	public string iceElemental;
	[EventRef]
	public string thunderElemental;
	[EventRef]
	public string darkElemental;
	[EventRef]
	public string darkElemental2;

	[EventRef]
	public string bambooCutSound;
	[EventRef]
	public string chestOpen;
	[EventRef]
	public string chestClose;
	[EventRef]
	public string punchingBagHit;
	[EventRef]
	public string cuteAnimalDead;
	[EventRef]
	public string rockBlockDestroy;

	/// <summary>
	/// Firearm impacts and enemy status-effect events (burn, freeze, electrify, frozen break),
	/// listed after the sfxVolumeTest entry.
	/// </summary>
	[EventRef]
	public string sfxVolumeTest;
	[EventRef]
	public string shotgunFire;
	[EventRef]
	public string bulletHitWall;
	[EventRef]
	public string enemyBurn;
	[EventRef]
	public string enemyFrozen;
	[EventRef]
	public string enemyElectrified;
	[EventRef]
	public string enemyFrozenBreak;

	/// <summary>
	/// Each dog breed's bark is its own field, so one breed can be given a different sound without
	/// touching the others.
	/// </summary>
	[EventRef]
	public string doveFlying;
	[EventRef]
	public string deerCry;
	[EventRef]
	public string deerRunningAway;
	[EventRef]
	public string itemCollected;
	[EventRef]
	public string shibaBark;
	[EventRef]
	public string stBernardBark;
	[EventRef]
	public string poodleBark;
	[EventRef]
	public string dobermanBark;
	[EventRef]
	public string dogGrowl;
	[EventRef]
	public string dogJump;
	[EventRef]
	public string dogLanding;
	[EventRef]
	public string dogSad;
	[EventRef]
	public string catBark;
	[EventRef]
	public string catAttack;
	[EventRef]
	public string dogEat;
	[EventRef]
	public string catEat;
	[EventRef]
	public string dogCage;
	[EventRef]
	public string dogCryLoop;
	[EventRef]
	public string dogHowling;
	[EventRef]
	public string catPurr;
	/// <summary>
	/// buddhaMinion events split landing, attack preparation and the attack itself, plus three
	/// separate voice lines.
	/// </summary>
	[EventRef]
	public string buddhaMinionLand;
	[EventRef]
	public string buddhaMinionPrepareAttack;
	[EventRef]
	public string buddhaMinionAttack;
	[EventRef]
	public string buddhaMinionMagicVoice;
	[EventRef]
	public string buddhaMinionDeathVoice;
	[EventRef]
	public string buddhaMinionHitVoice;

	[EventRef]
	public string shovelBegin;
	[EventRef]
	public string shovelFail;
	[EventRef]
	public string shovelSuccess;
	[EventRef]
	public string shovelEnd;

	/// <summary>
	/// elevatorMovement and elevatorMovementEnd are separate, so the end of travel can have its own
	/// sound.
	/// </summary>
	[EventRef]
	public string elevatorDoorOpen;
	[EventRef]
	public string elevatorDoorClose;
	[EventRef]
	public string elevatorBell;
	[EventRef]
	public string elevatorMovement;
	[EventRef]
	public string elevatorMovementEnd;

	[EventRef]
	public string samuraiCloneAppear;
	[EventRef]
	public string samuraiCloneDisappear;
	[EventRef]
	public string samuraiJump;

	/// <summary>
	/// Set-piece events for the eagle ride, the escape sequence and craterTower, including two
	/// separate ambiance entries after the explosion.
	/// </summary>
	[EventRef]
	public string eagleRide;
	[EventRef]
	public string eagleFall;
	[EventRef]
	public string eagleCrash;
	[EventRef]
	public string escapeSequenceAmbiance;
	[EventRef]
	public string escapeSequenceRocks;
	[EventRef]
	public string craterTowerCrack;
	[EventRef]
	public string craterTowerLaser;
	[EventRef]
	public string craterTowerExplosion;
	[EventRef]
	public string craterTowerExplosionAmbiance1;
	[EventRef]
	public string craterTowerExplosionAmbiance2;

	[EventRef]
	public string rodCast;
	[EventRef]
	public string rodMovement;
	[EventRef]
	public string rodCaught;
	[EventRef]
	public string rodRemove;

	/// <summary>
	/// Events grouped under the fb1 and fb2 prefixes; a teleport-in appears only under fb1 and a
	/// teleport-out only under fb2, while fbTeleportIn and fbTeleportOut below form a full pair.
	/// </summary>
	[EventRef]
	public string fb1Darkness;
	[EventRef]
	public string fb1RaquelFlash;
	[EventRef]
	public string fb1PhaseSwap;
	[EventRef]
	public string fb1SecondPhaseSwap;
	[EventRef]
	public string fb1BallsAppear;
	[EventRef]
	public string fb1BallsMovement;
	[EventRef]
	public string fb1TeleportIn;

	[EventRef]
	public string fb2TeleportOut;
	[EventRef]
	public string fb2TileShock;
	[EventRef]
	public string fb2TileWarning;
	[EventRef]
	public string fb2BallWarning;
	[EventRef]
	public string fb2BallShot;
	[EventRef]
	public string fb2BallShotLoop;

	[EventRef]
	public string raquelTeleportIn;
	[EventRef]
	public string raquelTeleportOut;

	[EventRef]
	public string fbTeleportIn;
	[EventRef]
	public string fbTeleportOut;
	[EventRef]
	public string fbArmAttackCutscene;

	[EventRef]
	public string ladder;
	[EventRef]
	public string spacePlatform;


	/// <summary>
	/// Shard events cover appearing, light, a light loop, shudder, break and bounce, followed by
	/// the flashback transition entries.
	/// </summary>
	[EventRef]
    public string shardBallAppear;
	[EventRef]
	public string shardLightAppear;
	[EventRef]
	public string shardLightLoop;
	[EventRef]
	public string shardShudder;
	[EventRef]
	public string shardBreak;
	[EventRef]
	public string shardBounce;
	[EventRef]
	public string flashbackTransition;
	[EventRef]
	public string flashbackTeleportOutLight;

	[EventRef]
	public string miniFinalBossMusic;
	[EventRef]
	public string dungeonEntranceSoundEffect;
	[EventRef]
	public string droneSound;
	/// <summary>
	/// turnUnsightedAntecipation and turnUnsighted are separate, so the lead-in and the change
	/// itself can use different events.
	/// </summary>
	[EventRef]
	public string turnUnsightedAntecipation;
	[EventRef]
	public string turnUnsighted;
	[EventRef]
	public string aquariumBossHeadButt;
	[EventRef]
	public string dungeonRaidTeleport;
	[EventRef]
	public string npcNotification;

	/// <summary>
	/// doorRumbleSound and doorRumbleSoundFinish split a rumble from its ending, like the elevator
	/// movement pair.
	/// </summary>
	[EventRef]
	public string doorRumbleSound;
	[EventRef]
	public string doorRumbleSoundFinish;
}
