/*
 * Resolves hits on an enemy's or destructible object's collider. A 2D collision passes through a
 * chain of filters in CollidedWith: ownership, height overlap, duplicate hits, immunities,
 * clashing and defending. Damage then scales the hit through combo, stun, freeze, chip and fire
 * rules and passes the result to ReduceLife. ReduceLife shows damage numbers, lowers life or
 * forwards it to a final-boss controller, and calls CheckForDeath, which hands death to the
 * EnemyController, a SendMessage target or Morte. Shared state includes the atributeHits list
 * pruned by a coroutine, timestamps that throttle effects, and static chip counters shared by
 * every instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Guarantees an Atributes component on this object; OnEnable caches it in myAtributes, and the
/// life, ignore and defendAgainst data used by Damage and ReduceLife come from it.
/// </summary>
[RequireComponent(typeof(Atributes))]
public class EnemyHitBox : MonoBehaviour
{
    /// <summary>
    /// When set, a player melee hit that passes the checks in CollidedWith becomes a clash
    /// (particle plus Clashed) instead of damage.
    /// </summary>
    public bool clashable = false;
    /// <summary>
    /// While set, every hit that reaches the defence check in CollidedWith goes to Clashed (spin
    /// attacks) or Defended, and no damage is dealt.
    /// </summary>
    public bool defending = false;
    /// <summary>
    /// A non-bullet hit while this is set takes the heavy-hit branch in Damage, which multiplies
    /// damage and drops coins; that branch then clears it.
    /// </summary>
    public bool stunned = false;
    public bool pullPlayer = false;
    public bool ignoreHookshot = false;
    public bool immuneToFire = false;
    /// <summary>
    /// Makes small bullets always count in CollidedWith; at the end of Damage it zeroes hits with
    /// firePossibility 0 and sets hits with a positive firePossibility to 999.
    /// </summary>
    public bool onlyRecieveDamageFromFire = false;
    public bool willNotDamageMecha = false;
    /// <summary>
    /// Sprites flashed by DamageAnimation2D; if empty at Start, the SpriteRenderer on this object
    /// is added.
    /// </summary>
    public List<SpriteRenderer> mySprites = new List<SpriteRenderer>();
    [HideInInspector]
    public List<Color> originalColors = new List<Color>();
    [HideInInspector]
    public Atributes myAtributes = null;
    /// <summary>
    /// Taken from the first sprite's sharedMaterial and put back after the white flash material.
    /// </summary>
    public Material originalMaterial = null;
    public bool destroyOnDeath = false;
    public EnemyController myController = null;
    public delegate void HitDelegate(Atributes hit);
    /// <summary>
    /// Invoked from Damage with the hitting Atributes after the damage multipliers, but before the
    /// stun-only, meteor and fire overrides and before ReduceLife; it does not receive the damage
    /// value.
    /// </summary>
    public HitDelegate hitDelegate = null;
    public delegate void VoidDelegate();
    /// <summary>
    /// Called first thing in Morte, before coins, items and the death effect.
    /// </summary>
    public VoidDelegate morteDelegate = null;
    /// <summary>
    /// Used only when there is no controller: death sends "OnDeath" to this object and disables the
    /// BoxCollider2D instead of calling Morte.
    /// </summary>
    public GameObject sendMessageOnDeath = null;
    public bool dripBlood = true;
    /// <summary>
    /// Set once a hit gets past the defendAgainst check in Damage; OnEnable uses it to decide
    /// whether the recorded colors must be reapplied.
    /// </summary>
    bool alreadyHitOnce = false;
    public bool reduceDropInBossRush = false;

    /// <summary>
    /// Saved by OnCollisionEnter2D so the clash branch can read its contact points; a direct call
    /// to CollidedWith sees whatever collision was stored last.
    /// </summary>
    Collision2D currentAttackCollision = null;

    [HideInInspector]
    public float lastAttackTime = 0;
    [HideInInspector]
    public SortingObject lastAttackOwner = null;
    public bool damageFromOtherEnemies = false;
    public bool canDestroyScenario = false;

    /// <summary>
    /// One-shot permission for small bullets: CollidedWith returns on a bullet unless this is true,
    /// and consumes it when it is.
    /// </summary>
    [HideInInspector]
    public bool recievedBulletDamage = false;
    /// <summary>
    /// Cached result of the small-bullet rule, resolved on the first bullet: 0 unresolved, 1 when
    /// the parent has a PlantEnemyController or onlyRecieveDamageFromFire is set (bullets always
    /// count), 2 otherwise (bullets need recievedBulletDamage).
    /// </summary>
    int amPlantCollider = 0;

    public bool immuneToParry = false;
    /// <summary>
    /// GotParried ignores calls that come within 0.05 s of the last accepted one.
    /// </summary>
    float lastParryTime = 0;
    public bool bossBar = false;
    public bool dontBouncePlayerBackIfDefending = false;
    /// <summary>
    /// Cleared at the start of each Damage call and set when the hitting object's parent has a
    /// BasicCharacterController; ApplyCombo also reads it.
    /// </summary>
    BasicCharacterController hitCharacterController = null;

    public bool onlyDamagedByMeteorWeapon = false;

    /// <summary>
    /// These two are reset at the start of Damage and set on its heavy-hit branch;
    /// ShowDamageNumbers reads them for the CRITICAL label and text lifetime.
    /// </summary>
    public bool lastHitWasParry = false;
    public bool lastHitWasFrozen = false;

    /// <summary>
    /// Static, so qualifying hits on any enemy add to the same count toward a glitch-chip stun.
    /// </summary>
    public static int glitchChipHits = 0;
    /// <summary>
    /// Once set, later glitch-chip thresholds no longer stun this hitbox.
    /// </summary>
    public bool alreadyHitByGlitchChip = false;
    /// <summary>
    /// Both timestamps use unscaled time, so hit stops and slow-downs do not stretch the 0.1 s
    /// throttles on bullet shakes and blood.
    /// </summary>
    float lastScreenShakeTime = 0;
    float lastBloodTime = 0;
    SortingObject currentBlood = null;

    [HideInInspector]
    public string platformDebrisPool = "WallDebris";
    /// <summary>
    /// Pool spawned by Morte at the owner; an empty string spawns nothing.
    /// </summary>
    public string deathPoolName = "EnemyDeath";
    /// <summary>
    /// When set, damage is forced to 1 unless the enemy was already stunned before the hit or the
    /// attacker uses a meteor weapon.
    /// </summary>
    public bool onlyDamageWhenStunned = false;
    /// <summary>
    /// Counts as a real enemy for combos and DrifterChip; ReduceLife shows its numbers and then
    /// only plays the flash animations.
    /// </summary>
    public bool trainingBag = false;

    public FinalBossController myFinalBossController = null;
    public FinalBoss2Controller myFinalBoss2Controller = null;
    [HideInInspector]
    public bool dead = false;

    /// <summary>
    /// Recent hitters with their hit time; while an Atributes is in here, CollidedWith rejects
    /// further hits from it.
    /// </summary>
    public List<AtributeHit> atributeHits = new List<AtributeHit>();
    /// <summary>
    /// CheckForDeath clamps life to 1 instead of killing.
    /// </summary>
    public bool neverDie = false;
    /// <summary>
    /// Static per-player kill counters for the VampireChip heal in Morte, reset after every third
    /// kill.
    /// </summary>
    public static int enemiesDefeatedByPlayer1 = 0;
    public static int enemiesDefeatedByPlayer2 = 0;
    /// <summary>
    /// Runs once per frame while atributeHits is not empty. It drops entries whose Atributes is
    /// gone or inactive, older than 0.5 s, or a small bullet, and entries whose owner is melee
    /// attacking without spinning. For example, an entry added at t = 2.0 lasts until Time.time
    /// passes 2.5 unless one of the other rules removes it sooner.
    /// </summary>
    IEnumerator CheckIfAtributesDisabled()
    {
        while(atributeHits.Count > 0)
        {
            int i = 0;
            // After RemoveAt, the next entry shifts into slot i, so continue checks the same index
            // again; i only advances past entries that are kept.
            while(i < atributeHits.Count)
            {
                if(atributeHits[i].myAtribute == null || !atributeHits[i].myAtribute.gameObject.activeInHierarchy || Time.time > atributeHits[i].time+0.5f || atributeHits[i].myAtribute.myType == HitObjectType.SmallBullet)
                {
                    atributeHits.RemoveAt(i);
                    continue;
                }
                else if(atributeHits[i].myAtribute.myOwner != null && atributeHits[i].myAtribute.myOwner.GetComponent<BasicCharacterController>() != null && atributeHits[i].myAtribute.myOwner.GetComponent<BasicCharacterController>().meeleAttacking && !atributeHits[i].myAtribute.myOwner.GetComponent<BasicCharacterController>().spinAttacking)
                {
                    atributeHits.RemoveAt(i);
                    continue;
                }
                i++;
            }
            yield return null;
        }
        yield break;
    }
    float lastMaterialChange = 0;
    float lastDamageAnimation = 0;

    /// <summary>
    /// Refreshes the Atributes cache. An object that was hit before gets its recorded colors and
    /// material back, so a flash cut off by a disable does not persist. Controller-driven enemies
    /// also start again with clash, defence and stun cleared.
    /// </summary>
    public void OnEnable()
    {
        myAtributes = GetComponent<Atributes>();
        if(originalColors != null && originalColors.Count > 0)
        {
            if(alreadyHitOnce)
            {
                ApplyOriginalColors();
            }
        }
        if(myController != null)
        {
            this.clashable = false;
            this.defending = false;
            this.stunned = false;
        }
    }

    public void OnDisable()
    {

    }

    public SkinnedMeshRenderer my3DMesh = null;
    /// <summary>
    /// Drops 34% of dropValue outside the main story for boss-bar or flagged enemies; for example,
    /// 30 becomes 19.8. It then refills life to totalLife and records the sprite colors if none
    /// were recorded yet.
    /// </summary>
    public void Start()
    {
        if(bossBar || reduceDropInBossRush)
        {
            if (PseudoSingleton<Helpers>.instance.GetPlayerData().gameType != GameType.MainStory)
            {
                dropValue *= 0.66f;
            }
        }
        this.myAtributes.life = this.myAtributes.totalLife;
        if (mySprites.Count == 0 && GetComponent<SpriteRenderer>() != null)
        {
            mySprites.Add(GetComponent<SpriteRenderer>());
        }
        if (mySprites != null && mySprites.Count > 0)
        {
            if(originalColors == null || originalColors.Count == 0)
            {
                AssignOriginalColors();
            }
        }
    }

    /// <summary>
    /// Appends rather than replaces, and skips null sprites, so it is only called while
    /// originalColors is empty.
    /// </summary>
    public void AssignOriginalColors()
    {
        for (int i = 0; i < mySprites.Count; i++)
        {
            if(mySprites[i] != null)
            { 
                originalColors.Add(mySprites[i].color);
            }
        }
        if(mySprites.Count > 0 && mySprites[0] != null)
            originalMaterial = mySprites[0].sharedMaterial;
    }

    /// <summary>
    /// Compares by reference, so only the same Atributes instance counts as already recorded.
    /// </summary>
    public bool AtributeHitListContains(Atributes target)
    {
        foreach(AtributeHit hitObject in atributeHits)
        {
            if(hitObject.myAtribute == target)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// dropValue is the full coin value; alreadyDroppedFullDrop blocks any drop after one that
    /// reached it; lotsOfDrops splits a full drop into smaller coins.
    /// </summary>
    public float dropValue = 0;
    public bool lotsOfDrops = false;
    public bool alreadyDroppedFullDrop = false;
    /// <summary>
    /// Ignores collisions while the component is disabled or after death, and stores the collision
    /// before CollidedWith, which needs its contacts.
    /// </summary>
    public virtual void OnCollisionEnter2D(Collision2D hit)
    {
        if (enabled == false)
            return;
        if(dead)
        {
            return;
        }

        this.currentAttackCollision = hit;

        CollidedWith(hit.gameObject);
    }

    /// <summary>
    /// The filter chain for one incoming object. Without Atributes it returns; otherwise it passes
    /// dog immunity, the small-bullet gate, duplicate and fire checks, and a lifted-holdable check.
    /// It then handles enemy-on-enemy hits (layers 19 and 12) and then layer 11 hits, which can
    /// clash, be defended, be throttled or reach Damage.
    /// </summary>
    public void CollidedWith(GameObject hit)
    {
        Atributes otherAtributes = hit.gameObject.GetComponent<Atributes>();
        if(otherAtributes == null)
        {
            return;
        }

        // Dog attacks are ignored entirely when this object's Atributes is marked immune to dogs.
        if(otherAtributes.isDog)
        {
            if(myAtributes != null && myAtributes.immuneToDog)
                return;
        }

        if (otherAtributes.myType == HitObjectType.SmallBullet)
        {
            if (amPlantCollider == 0)
            {
                if (transform.parent != null)
                {
                    if (transform.parent.GetComponent<PlantEnemyController>() != null || onlyRecieveDamageFromFire)
                    {
                        amPlantCollider = 1;
                    }
                    else
                    {
                        amPlantCollider = 2;
                    }
                }
                else
                {
                    amPlantCollider = 2;
                }
            }
            // Plant-type colliders grant themselves the bullet permission, so the next check lets
            // every small bullet through.
            if(amPlantCollider == 1)
            {
                recievedBulletDamage = true;
            }

            if (recievedBulletDamage == false)
            {
                return;
            }
            else
            {
                recievedBulletDamage = false;
            }
        }

        // The pruning coroutine is started by name so it can be stopped by name; restarting it on
        // every accepted contact makes sure it runs while the list has entries.
        base.StopCoroutine("CheckIfAtributesDisabled");
        base.StartCoroutine("CheckIfAtributesDisabled");

        // Only hits whose Atributes has an owner are recorded, so ownerless hits are never
        // rejected here.
        if (AtributeHitListContains(otherAtributes))
        {
            Debug.Log("Already hit by this bullet");
            return;
        }
        else
        {
            if(otherAtributes.myOwner != null)
                atributeHits.Add(new AtributeHit(otherAtributes, Time.time));
        }

        // Hits from an owner carrying FireObject are dropped after being recorded in atributeHits.
        if(immuneToFire)
        {
            if(otherAtributes.myOwner != null && otherAtributes.myOwner.GetComponent<FireObject>() != null)
            {
                return;
            }
        }

        // A destructible that is a HoldableObject takes no hits while lifted.
        if (myAtributes.myType == HitObjectType.DestructableObject && myAtributes.myOwner.GetComponent<HoldableObject>() != null)
        {
            if (myAtributes.myOwner.GetComponent<HoldableObject>().lifted == true)
                return;
        }
        if (damageFromOtherEnemies)
        {
            // Layer 19 hits are applied directly, without the facing or height checks used for
            // layer 12.
            if (hit.gameObject.layer == 19)
            {
                lastAttackTime = Time.time;
                Atributes objectAttribute = otherAtributes;
                Damage(objectAttribute);
            }
            // A layer 12 enemy hitbox only damages this object if it has a controller and, when
            // this object is on layer 8, is allowed to destroy scenery.
            if (hit.gameObject.layer == 12)
            {
                lastAttackTime = Time.time;
                EnemyHitBox enemyHitbox = hit.gameObject.GetComponent<EnemyHitBox>();
                if (enemyHitbox == null)
                    return;
                if (enemyHitbox.myController == null)
                    return;
                if (this.gameObject.layer == 8)
                {
                    if (enemyHitbox.canDestroyScenario == false)
                        return;
                }
                // The flattened direction from the attacker to this object; an angle above 90
                // degrees from the attacker's facing means this object is behind it, so nothing
                // happens.
                Vector3 dif = this.transform.position - enemyHitbox.myController.transform.position;
                dif.z = 0;
                dif = dif.normalized;
                if (Vector3.Angle(enemyHitbox.myController.facingDirection, dif) > 90)
                    return;
                // Only an attacking or large attacker whose height overlaps this object deals
                // damage; a layer 8 object then clashes the attacker back, except for a
                // DarkMonster.
                if (enemyHitbox.myController.attacking || enemyHitbox.myAtributes.myOwner.largeCreature)
                {
                    if(PseudoSingleton<Helpers>.instance.HeightIntersect(myAtributes.myOwner, enemyHitbox.myAtributes.myOwner) == false)
                    {
                        return;
                    }

                    Damage(enemyHitbox.myAtributes);
                    if (gameObject.layer == 8 && enemyHitbox.myController != null && enemyHitbox.myController.GetComponent<DarkMonster>() == null)
                    {
                        enemyHitbox.Clashed(myAtributes);
                    }
                }
            }
        }
        if (hit.gameObject.layer == 11)
        {
            // Two destructibles never damage each other, and an object's own hit box never damages
            // its owner.
            if(myAtributes.myType == HitObjectType.DestructableObject && otherAtributes.myType == HitObjectType.DestructableObject)
            {
                return;
            }
            if (otherAtributes.myOwner == myAtributes.myOwner)
            {
                return;
            }

            // Height overlap is skipped for small bullets and destructibles; every other hit with
            // an owner must share height with this object.
            if (otherAtributes.myOwner != null && otherAtributes.myType != HitObjectType.SmallBullet && otherAtributes.myType != HitObjectType.DestructableObject && PseudoSingleton<Helpers>.instance.HeightIntersect(myAtributes.myOwner, otherAtributes.myOwner) == false)
            {
                return;
            }

            // While this object can clash or is attacking, a spinner-riding player's melee is
            // blocked if the controller deflects player attacks, or if the player is not spinner
            // attacking.
            if (clashable || (myController != null && myController.attacking))
            {
                if (otherAtributes.myType == HitObjectType.PlayerMelee && otherAtributes.myOwner.GetComponent<BasicCharacterController>() != null && otherAtributes.myOwner.GetComponent<BasicCharacterController>().ridingSpinner)
                {
                    if (myController != null && myController.deflectPlayerAttacks)
                        return;
                    if (!otherAtributes.myOwner.GetComponent<BasicCharacterController>().spinnerAttacking)
                        return;
                }
            }

            if (clashable && otherAtributes.myType == HitObjectType.PlayerMelee)
            {
                // Clashes when there is no controller, or when the controller deflects and the
                // player is not spin, jump-finish or spinner attacking. With no contact points in
                // the stored collision, the spark goes on the attacker's sprite; otherwise it goes
                // at GetMiddlePos.
                if (myController == null || (myController.deflectPlayerAttacks && otherAtributes.myOwner.GetComponent<BasicCharacterController>() != null && !otherAtributes.myOwner.GetComponent<BasicCharacterController>().spinAttacking && !otherAtributes.myOwner.GetComponent<BasicCharacterController>().jumpAttackingFinish && !otherAtributes.myOwner.GetComponent<BasicCharacterController>().ridingSpinner))
                {
                    if (currentAttackCollision.contacts.Length == 0)
                    {
                        if (otherAtributes.myOwner.mainSpriteRenderer != null)
                        {
                            ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = otherAtributes.myOwner.mainSpriteRenderer.transform.position;
                        }
                        else
                        {
                            ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = otherAtributes.myOwner.objectSprite.transform.position;
                        }
                    }
                    else
                    {
                        ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = GetMiddlePos(otherAtributes);
                    }
                    Clashed(otherAtributes);
                    return;
                }
            }

            if (defending)
            {
                // A spin attack breaks through to Clashed; any other hit is Defended. Either way
                // no damage is dealt.
                if (otherAtributes.myType == HitObjectType.PlayerMelee && otherAtributes.myOwner.GetComponent<BasicCharacterController>() != null && otherAtributes.myOwner.GetComponent<BasicCharacterController>().spinAttacking)
                {
                    Clashed(otherAtributes);
                }
                else
                {
                    Defended(otherAtributes);
                }
                return;
            }

            if (otherAtributes.myOwner != null)
            {
                // With a 0.1 s window, a sword swing that touches at t = 1.00 and again at t =
                // 1.05 lands once; bullets and explosions are exempt.
                if (Time.time - this.lastAttackTime < 0.1f && this.lastAttackOwner == otherAtributes.myOwner && otherAtributes.myType != HitObjectType.SmallBullet && otherAtributes.myType != HitObjectType.Explosion)
                {
                    return;
                }
                else
                {
                    this.lastAttackOwner = otherAtributes.myOwner;
                }
            }

            this.lastAttackTime = Time.time;
            Damage(otherAtributes);
            // A thrown holdable destructible is told it hit an enemy after the damage is applied.
            if (otherAtributes.myType == HitObjectType.DestructableObject && otherAtributes.myOwner.GetComponent<HoldableObject>() != null)
            {
                otherAtributes.myOwner.GetComponent<HoldableObject>().HitAnEnemy();
            }
        }
    }

    /// <summary>
    /// Explosions are ignored and small bullets only play the defended sound. A player attacker is
    /// bounced back, with 6 as the third argument without a controller and 25 with one. The clash
    /// is then forwarded to the controller or to a CrabBossClaw parent.
    /// </summary>
    public void Clashed(Atributes hit)
    {
        if (hit.myType == HitObjectType.Explosion)
            return;
        if (hit.myType == HitObjectType.SmallBullet)
        {
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedBulletSound);
            return;
        }
        // With no controller and no CrabBossClaw parent, only the bounce happens; the parent is
        // assumed to exist on this path.
        BasicCharacterController characterController = hit.myOwner.GetComponent<BasicCharacterController>();
        if (characterController != null)
        {
            characterController.hitSomething = true;
            if (myController == null)
            {
                characterController.AttackFailBounceBack(myAtributes.myOwner, 0.5f, 6, false, true);
            }
            else
            {
                characterController.AttackFailBounceBack(myAtributes.myOwner, 0.5f, 25, true, true);
            }
        }

        if (myController != null)
        {
            myController.Clashed(hit);
        }
        else if (transform.parent.GetComponent<CrabBossClaw>() != null)
        {
            transform.parent.GetComponent<CrabBossClaw>().Clashed();
        }
    }

    /// <summary>
    /// Debounced to 0.05 s. It adds 0.05 to the parrying player's combo bar and forwards to the
    /// controller or claw. It spawns a spark at the midpoint raised by the owner's height, slows
    /// time, shakes the camera (less in the gym minigame) and vibrates that player's controller.
    /// </summary>
    public void GotParried(BasicCharacterCollider characterCollider)
    {
        if (Time.time - lastParryTime < 0.05f)
            return;
        lastParryTime = Time.time;
        lastAttackTime = Time.time;
        // The combo bar is indexed by the parrying player's number, so this line needs
        // characterCollider and its controller to be set.
        PseudoSingleton<LifeBarsManager>.instance.comboBarList[characterCollider.myController.myInfo.playerNum].AddComboValue(0.05f);

        if (myController != null)
        {
            myController.GotParried(characterCollider);
        }
        else if (transform.parent.GetComponent<CrabBossClaw>() != null)
        {
            transform.parent.GetComponent<CrabBossClaw>().GotParried();
        }
        ObjectPoolManager.instance.ActivatePoolObject("HitParticle", Vector3.one, true).transform.position = (characterCollider.myController.myTransform.position + this.transform.position) * 0.5f + Vector3.up * myAtributes.myOwner.globalHeight;

        PseudoSingleton<gameTime>.instance.SlowDown(0.1f, 0.2f);
        if (PseudoSingleton<GymMinigame>.instance != null)
        {
            PseudoSingleton<CameraSystem>.instance.startShake(3, 3, false);
        }
        else
        {
            PseudoSingleton<CameraSystem>.instance.startShake(5, 3, false);
        }
        if (characterCollider != null && characterCollider.myController != null)
        {
            PseudoSingleton<GlobalInputManager>.instance.StrongVibration(characterCollider.myController.myInfo.playerNum, 0.12f);
        }

    }

    /// <summary>
    /// Bullets and shurikens are deflected, with feedback, and return before the controller hears
    /// of it. For other hits, a player is bounced back unless dontBouncePlayerBackIfDefending,
    /// which returns before the spark and before the controller's Defended.
    /// </summary>
    public void Defended(Atributes hit)
    {
        if (enabled == false)
            return;
        Debug.Log("Defended" + hit.gameObject.name);
        if(hit.myType == HitObjectType.SmallBullet || hit.myOwner != null && hit.myOwner.GetComponent<ShurikenController>() != null)
        {
            if (hit.myOwner != null && hit.myOwner.GetComponent<ShurikenController>() != null)
            {
                // Reverses the shuriken by zeroing its throw time and negating its physics delta.
                hit.myOwner.GetComponent<ShurikenController>().throwTime = 0f;
                hit.myOwner.GetComponent<ShurikenController>().myPhysics.delta *= -1;
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedBulletSound);
            if (hit.gameObject.GetComponent<CollisionTrigger>() != null)
            {
                hit.gameObject.GetComponent<CollisionTrigger>().collisionEnterEvent.Invoke();
            }
            ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.4f, true).transform.position = hit.transform.position;
            PseudoSingleton<CameraSystem>.instance.startShake(2, 2, false);
            return;
        }
        BasicCharacterController characterController = hit.myOwner.GetComponent<BasicCharacterController>();
        if (characterController != null)
        {

            if (dontBouncePlayerBackIfDefending)
                return;

            if (myController == null)
            {
                characterController.AttackFailBounceBack(myAtributes.myOwner, 0.5f, 6, false, false);
            }
            else
            {
                // Controller enemies pass 1 and 4 as the second and third arguments, and
                // controller-less objects pass 0.5 and 6.
                characterController.AttackFailBounceBack(myAtributes.myOwner, 1, 4, true, false);
            }
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.defendedBulletSound);
        }

        if (hit.myType != HitObjectType.Explosion)
        {
            if (characterController != null)
            {
                // For player attackers, the spark sits 2.5 units ahead of the player along its
                // facing direction.
                ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = characterController.transform.position + characterController.myDirection.normalized * 2.5f;
            }
            else
            {
                ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = GetMiddlePos(hit);
            }
        }

        if (myController != null)
        {
            myController.Defended(hit);
        }
    }

    /// <summary>
    /// Returns true when the hit comes from a player on the same Handcar as this object's
    /// grandparent and within 2 units of its parent. That is either a small bullet from a
    /// melee-equipped player's BulletRaycaster or a shuriken child. Damage then skips the hit on an
    /// EyeSpinButton.
    /// </summary>
    public bool CheckIfImEyeSpinButtonGettingHitByShurikenInAHandcar(Atributes hitObject)
    {
        if (hitObject.myType == HitObjectType.SmallBullet && hitObject.myOwner != null && hitObject.myOwner.GetComponent<BulletRaycaster>() != null)
        {
            PlayerInfo myPlayer = hitObject.myOwner.GetComponent<BulletRaycaster>().myPlayer;
            if (myPlayer.PlayerHaveMeleeWeapon() && myPlayer != null && myPlayer.myCharacter.myPhysics.currentElevatedGround != null && myPlayer.myCharacter.myPhysics.currentElevatedGround.GetComponent<Handcar>() != null && transform.parent.parent != null && transform.parent.parent.GetComponent<Handcar>() != null && myPlayer.myCharacter.myPhysics.currentElevatedGround.GetComponent<Handcar>() == transform.parent.parent.GetComponent<Handcar>() && Vector3.Distance(transform.parent.position, myPlayer.transform.position) < 2)
            {
                return true;
            }
        }
        if(hitObject.transform.parent != null && hitObject.transform.parent.GetComponent<ShurikenController>() != null)
        {
            PlayerInfo myPlayer = PseudoSingleton<PlayersManager>.instance.playerObjects[hitObject.transform.parent.GetComponent<ShurikenController>().playerNum];
            if (myPlayer.myCharacter.myPhysics.currentElevatedGround != null && myPlayer.myCharacter.myPhysics.currentElevatedGround.GetComponent<Handcar>() != null && transform.parent.parent != null && transform.parent.parent.GetComponent<Handcar>() != null && myPlayer.myCharacter.myPhysics.currentElevatedGround.GetComponent<Handcar>() == transform.parent.parent.GetComponent<Handcar>() && Vector3.Distance(transform.parent.position, myPlayer.transform.position) < 2)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Applies one accepted hit. simulatedHit skips the player bounce check and uses a fixed spark
    /// position. The early returns are ignore types, a mecha step on an object without a
    /// controller, and the Handcar case; defendAgainst types go to Defended instead.
    /// </summary>
    public void Damage(Atributes hitObject, bool simulatedHit = false)
    {
        // wasStunned keeps the state from before this hit, for onlyDamageWhenStunned at the end.
        bool wasStunned = stunned;
        bool stunnedByGlitchChip = false;
        lastHitWasParry = false;
        lastHitWasFrozen = false;
        if (myAtributes.ignore.Contains(hitObject.myType))
        {
            return;
        }

        if(hitObject.isMechaStep)
        {
            if(myController == null)
            {
                return;
            }
        }

        if (transform.parent != null && transform.parent.GetComponent<EyeSpinButton>() != null && CheckIfImEyeSpinButtonGettingHitByShurikenInAHandcar(hitObject))
        {
            return;
        }

        // A bullet's CollisionTrigger fires whenever a living enemy is reached, even if the hit is
        // defended next.
        if (hitObject.myType == HitObjectType.SmallBullet && dead == false)
        {
            if (hitObject.gameObject.GetComponent<CollisionTrigger>() != null)
            {
                hitObject.gameObject.GetComponent<CollisionTrigger>().collisionEnterEvent.Invoke();
            }
        }

        hitCharacterController = null;
        if (hitObject.transform.parent != null)
        {
            hitCharacterController = hitObject.transform.parent.GetComponent<BasicCharacterController>();
            if (hitCharacterController != null)
            {

                hitObject.myOwner.GetComponent<BasicCharacterController>().hitSomething = true;
                // The threshold is 5 minus the chips equipped; for example, with 2 GlitchChips the
                // 3rd counted hit stuns. Hits on an already stunned enemy are not counted, and the
                // count is shared by every hitbox.
                if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", hitCharacterController.myInfo.playerNum) > 0)
                {
                    if (wasStunned == false)
                    {
                        glitchChipHits += 1;
                        if (glitchChipHits >= 5 - PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", hitCharacterController.myInfo.playerNum) && alreadyHitByGlitchChip == false)
                        {
                            stunnedByGlitchChip = true;
                            alreadyHitByGlitchChip = true;
                            glitchChipHits = 0;
                        }
                    }
                }
            }
        }
        if (myAtributes.defendAgainst.Contains(hitObject.myType))
        {
            Defended(hitObject);
            return;
        }

        alreadyHitOnce = true;
        // The glitch stun is cleared around GotHit and GotHitBounceBack so the controller reacts
        // as to an ordinary hit. It is set again afterwards so the damage section below takes the
        // stunned branch.
        if(stunnedByGlitchChip)
        {
            stunned = false;
            wasStunned = false;
        }

        if (myController != null)
        {
            myController.GotHit(hitObject);
            if (hitObject.myOwner != null && simulatedHit == false)
            {
                BounceBackPlayerIfNecessary(hitObject);
            }
            myController.GotHitBounceBack(hitObject);
        }
        
        if(stunnedByGlitchChip)
        {
            stunned = true;
            wasStunned = true;
        }
        // Bounces the player when this object always does so, when the enemy is preparing an
        // attack, or when the player rides a spinner into something that is not holdable. Objects
        // with ElevatedGround do not bounce.
        if ((myAtributes.bounceThePlayerBack || (myController != null && myController.preparingAttack) || (hitCharacterController != null && hitCharacterController.ridingSpinner && myAtributes.myOwner.GetComponent<HoldableObject>()==null)) )
        {
            if (hitCharacterController != null && this.GetComponent<ElevatedGround>() == null)
            {
                hitObject.myOwner.GetComponent<BasicCharacterController>().AttackBounceBack(myAtributes.myOwner);
            }
        }

        // For a layer 8 object, a player not facing it (angle above 90 degrees) ends the hit here
        // with no damage. A facing player is bounced back, and non-bullet, non-explosion hits
        // spawn debris 0.5 higher.
        if (gameObject.layer == 8)
        {
            if (hitCharacterController != null)
            {
                Vector3 dif = this.transform.position - hitCharacterController.transform.position;
                dif.z = 0;
                dif = dif.normalized;
                if (Vector3.Angle(hitCharacterController.myDirection, dif) > 90)
                    return;
                hitObject.myOwner.GetComponent<BasicCharacterController>().AttackFailBounceBack(myAtributes.myOwner, 0.4f, 8, false, false);
            }
            if (string.IsNullOrEmpty(platformDebrisPool) == false)
            {
                if(hitObject.myType != HitObjectType.SmallBullet && hitObject.myType != HitObjectType.Explosion)
                {
                    SortingObject spawnedPoolObject = ObjectPoolManager.instance.ActivateSortingObjectPool(platformDebrisPool, false, hitObject.myOwner);
                    spawnedPoolObject.height = spawnedPoolObject.height + 0.5f;
                    if (hitObject.myOwner.GetComponent<BasicCharacterController>() != null)
                    {
                        spawnedPoolObject.transform.position = hitObject.myOwner.myTransform.position;
                    }
                    else
                    {
                        // Non-player hitters place debris halfway between both owners; players get
                        // it at their own position.
                        spawnedPoolObject.transform.position = (hitObject.myOwner.myTransform.position + myAtributes.myOwner.myTransform.position) * 0.5f;
                    }
                    spawnedPoolObject.gameObject.SetActive(true);
                }
            }
        }

        if (myAtributes.myType == HitObjectType.DestructableObject)
        {
            // Destructibles take no damage from small bullets: the return comes before ReduceLife.
            if(hitObject.myType == HitObjectType.SmallBullet)
            {
                return;
            }
            if(hitObject.myOwner != null && hitObject.myOwner.myTransform == null)
            {
                // Resolves the owner's cached transform before it is read for the spark position.
                hitObject.myOwner.SetDependencies();
            }
            ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.5f, true).transform.position = ((hitObject.myOwner != null ? hitObject.myOwner.myTransform.position : hitObject.transform.position) + myAtributes.myOwner.myTransform.position) * 0.5f + Vector3.up * myAtributes.myOwner.globalHeight;
        }
        else if (hitObject.myType == HitObjectType.SmallBullet)
        {
            // Bullet sparks and shakes are limited to one every 0.1 s of unscaled time, so rapid
            // fire does not stack effects.
            if (Time.unscaledTime > lastScreenShakeTime + 0.1f)
            {
                ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.4f, true).transform.position = hitObject.transform.position;
                PseudoSingleton<CameraSystem>.instance.startShake(2, 2, false);
                lastScreenShakeTime = Time.unscaledTime;
            }
        }
        else
        {
            if(stunned == false)
            {
                if(simulatedHit)
                {
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = myAtributes.myOwner.myTransform.position + (Vector3.up *  (myAtributes.myOwner.globalHeight + 0.75f));
                }
                else if(GetComboValue(hitObject) > 1.7f || CheckIfPlayerHasAttackBuff(hitObject))
                {
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticle", Vector3.one, true).transform.position = GetMiddlePos(hitObject);
                }
                else
                {
                    ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = GetMiddlePos(hitObject);
                }
            }
            // Every hit except fire briefly stops time; axe hits and jump-attack finishes shake
            // harder (8, 8 instead of 5, 3).
            if(hitObject.myType != HitObjectType.Fire)
                PseudoSingleton<gameTime>.instance.TimeStop(0.1f);
            if(hitCharacterController != null)
            {
                if(PseudoSingleton<Helpers>.instance.GetWeaponObject(hitCharacterController.myInfo.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe || hitCharacterController.jumpAttackingFinish)
                {
                    PseudoSingleton<CameraSystem>.instance.startShake(8, 8, false);
                }
                else
                {
                    PseudoSingleton<CameraSystem>.instance.startShake(5, 3, false);
                }
            }
            else
            {
                PseudoSingleton<CameraSystem>.instance.startShake(5, 3, false);
            }
            
        }
        // Damage first runs through the combo bar; hits from layers 12 and 19 are then doubled.
        int finalDamage = hitObject.damage;
        finalDamage = ApplyCombo(hitObject, stunned, finalDamage);
        if (hitObject.gameObject.layer == 12 || hitObject.gameObject.layer == 19)
        {
            finalDamage *= 2;
        }
        // The heavy-hit branch covers a non-bullet hit on a stunned enemy, or a hit on a frozen or
        // just-unfrozen controller enemy. For the latter, a bullet only counts if it has no freeze
        // chance, and companion hits never count.
        if ((stunned && hitObject.myType != HitObjectType.SmallBullet) || (myController != null && (myController.frozen || myController.justUnfreeze) && (hitObject.myType != HitObjectType.SmallBullet || hitObject.freezePossibility == 0) && (hitObject.myOwner == null || hitObject.myOwner.GetComponent<CompanionController>() == null)) )
        {
            ObjectPoolManager.instance.ActivatePoolObject("HitParticle", Vector3.one, true).transform.position = GetMiddlePos(hitObject);
            if (dripBlood == true)
            {
                PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myAtributes.myOwner, PseudoSingleton<Lists>.instance.enemyBloodColor);
            }
            if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
            {
                PseudoSingleton<GlobalInputManager>.instance.StrongVibration(hitObject.myOwner.GetComponent<PlayerInfo>().playerNum, 0.12f);
            }
            if (myController != null && (myController.frozen || myController.justUnfreeze))
            {
                Debug.Log("Descongelou por aqui");
                // Freezing doubles damage and marks justUnfreeze, so later hits take this branch
                // again until the controller clears it.
                myController.justUnfreeze = true;
                finalDamage *= 2;
                lastHitWasFrozen = true;
            }
            else
            {
                // Breaking a stun drops 30% of dropValue, capped at 50; for example, dropValue 40
                // gives ceil(12) = 12. Then an axe multiplies by 3, another player weapon by 5 and
                // non-player hits by 4; for example, 2 sword damage becomes 10.
                DropCoin(Mathf.Clamp(Mathf.CeilToInt(dropValue * 0.3f), 0, 50));
                if(hitCharacterController != null)
                {
                    if(PseudoSingleton<Helpers>.instance.GetWeaponObject(hitCharacterController.myInfo.GetCurrentEquippedWeapon()).meleeWeaponClass == MeleeWeaponClass.Axe)
                    {
                        finalDamage = Mathf.CeilToInt(finalDamage * 3);
                    }
                    else
                    {
                        finalDamage = Mathf.CeilToInt(finalDamage * 5);
                    }
                }
                else
                {
                    finalDamage *= 4;
                }
                // ParryMasterChip adds 1.5x to a true stun break only, so 10 becomes 15; a
                // glitch-chip stun is excluded.
                if(hitCharacterController != null && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("ParryMasterChip", hitCharacterController.myInfo.playerNum) > 0 && stunnedByGlitchChip == false)
                {
                    finalDamage = Mathf.CeilToInt(finalDamage * 1.5f);
                }
                lastHitWasParry = true;
            }
            // The stun is consumed by this hit, and a glitch stun gets no slow-down or claw
            // reaction.
            stunned = false;
            if (hitObject.myType != HitObjectType.SmallBullet && stunnedByGlitchChip == false)
                PseudoSingleton<gameTime>.instance.SlowDown(0.05f, 0.3f);
            if (transform.parent.GetComponent<CrabBossClaw>() != null && stunnedByGlitchChip == false)
            {
                transform.parent.GetComponent<CrabBossClaw>().GotMassiveHit();
            }
        }
        else
        {
            if(hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
            {
                PseudoSingleton<GlobalInputManager>.instance.NormalVibration(hitObject.myOwner.GetComponent<PlayerInfo>().playerNum, 0.08f);
            }
            if (dripBlood == true)
            {
                // Blood is throttled to one every 0.1 s. On colliders whose size magnitude exceeds
                // 3, it is moved to the center of the hitting box so it appears where the hit
                // landed.
                if (Time.unscaledTime > lastBloodTime + 0.1f)
                {
                    if (GetComponent<BoxCollider2D>().size.magnitude > 3)
                    { 
                        currentBlood = PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myAtributes.myOwner, PseudoSingleton<Lists>.instance.enemyBloodColor, false, false, false);
                        if (currentBlood != null)
                        {
                            currentBlood.myTransform.position = hitObject.GetComponent<BoxCollider2D>().bounds.center;
                        }
                    }
                    else
                    {
                        PseudoSingleton<BloodFXPool>.instance.ApplyBlood(myAtributes.myOwner, PseudoSingleton<Lists>.instance.enemyBloodColor, false, false, false);
                    }
                    lastBloodTime = Time.unscaledTime;
                }
            }
        }

        // Player melee on anything CheckIfRealEnemy accepts recharges a DrifterChip wearer.
        if (CheckIfRealEnemy() && hitObject.myType == HitObjectType.PlayerMelee)
        {
            if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
            {
                if (PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("DrifterChip", hitObject.myOwner.GetComponent<PlayerInfo>().playerNum) > 0)
                {
                    hitObject.myOwner.GetComponent<PlayerInfo>().DrifterRecharge();
                }
            }
        }

        // Clamped to 1..99999 here, but the stun-only, meteor and fire rules below can still set
        // 1, 0 or 999.
        finalDamage = Mathf.Clamp(finalDamage, 1, 99999);

        if (hitDelegate != null)
        {
            hitDelegate(hitObject);
        }
        if(wasStunned == false && onlyDamageWhenStunned)
        {
            if(hitObject.myOwner == null || hitObject.myOwner.GetComponent<PlayerInfo>() == null || hitObject.myOwner.GetComponent<PlayerInfo>().IsUsingMeteorWeapon() == false)
            {
                finalDamage = 1;
            }
        }

        // A meteor-weapon hit flags a DarkMonster controller, whatever the damage.
        if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
        {
            if (hitObject.myOwner.GetComponent<PlayerInfo>().IsUsingMeteorWeapon() == true)
            {
                if(myController != null && myController.GetComponent<DarkMonster>() != null)
                {
                    myController.GetComponent<DarkMonster>().gotHitByMeteorWeapon = true;
                }
            }
        }

        if (hitObject.firePossibility == 0)
        {
            if (onlyRecieveDamageFromFire == true)
                finalDamage = 0;
        }
        else if(hitObject.firePossibility > 0)
        {
            if (onlyRecieveDamageFromFire == true)
                finalDamage = 999;
        }

        ReduceLife(finalDamage, hitObject);
    }

    /// <summary>
    /// True for controller enemies, training bags, crab claw or heart parts and final-boss
    /// hitboxes. ApplyCombo repeats this test inline.
    /// </summary>
    public bool CheckIfRealEnemy()
    {
        if(myController != null)
        {
            return true;
        }

        if(trainingBag)
        {
            return true;
        }

        if(transform.parent != null && transform.parent.GetComponent<CrabBossClaw>() != null)
        {
            return true;
        }

        if(transform.parent != null && transform.parent.GetComponent<CrabHeartController>() != null)
        {
            return true;
        }

        if(myFinalBoss2Controller != null || myFinalBossController != null)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Finds the attacking player and weapon class. A PlayerInfo owner gives the equipped melee
    /// class through hitCharacterController, a shuriken gives Shuriken, and a BulletRaycaster marks
    /// a bullet. For a real enemy, a non-bullet hit uses up one attack-buff stack (not on training
    /// bags), and the combo bar returns the new damage. Hits from no player return damage
    /// unchanged.
    /// </summary>
    public int ApplyCombo(Atributes hitObject, bool enemyWasStunned, int damage)
    {
        MeleeWeaponClass wClass = MeleeWeaponClass.Sword;
        int playerNum = -1;
        bool thisIsABullet = false;
        if(hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
        {
            playerNum = hitObject.myOwner.GetComponent<PlayerInfo>().playerNum;
            wClass = PseudoSingleton<Helpers>.instance.GetWeaponObject(hitCharacterController.myInfo.GetCurrentEquippedWeapon()).meleeWeaponClass;
        }
        else if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<ShurikenController>() != null)
        {
            playerNum = hitObject.myOwner.GetComponent<ShurikenController>().playerNum;
            wClass = MeleeWeaponClass.Shuriken;
        }
        else if (hitObject.myType == HitObjectType.SmallBullet)
        {
            if (hitObject.myOwner.GetComponent<BulletRaycaster>() != null)
            {
                playerNum = hitObject.myOwner.GetComponent<BulletRaycaster>().myPlayer.playerNum;
                thisIsABullet = true;
            }
        }

        if (playerNum != -1)
        {
            if(myController != null || trainingBag || (transform.parent != null && transform.parent.GetComponent<CrabBossClaw>() != null) || (transform.parent != null && transform.parent.GetComponent<CrabHeartController>() != null) || myFinalBoss2Controller != null || myFinalBossController != null)
            {
                if(thisIsABullet == false)
                {
                    if(trainingBag == false && CheckIfPlayerHasAttackBuff(hitObject))
                    {
                        PseudoSingleton<BuffsInterfaceController>.instance.ReduceBuff(playerNum, PlayerBuffTypes.Attack, 1);
                    }
                }
                damage = PseudoSingleton<LifeBarsManager>.instance.comboBarList[playerNum].AddComboValue(wClass, thisIsABullet, enemyWasStunned, damage);
            }
        }
        return damage;
    }

    /// <summary>
    /// Returns 1 for a null hit and 0 when no player is found. A shuriken owner overrides a
    /// PlayerInfo owner, so the shuriken's player number is used.
    /// </summary>
    public float GetComboValue(Atributes hitObject)
    {
        int playerNum = -1;
        float result = 0;
        if (hitObject == null)
            return 1;
        if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
        {
            playerNum = hitObject.myOwner.GetComponent<PlayerInfo>().playerNum;
        }
        if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<ShurikenController>() != null)
        {
            playerNum = hitObject.myOwner.GetComponent<ShurikenController>().playerNum;
        }
        if(playerNum != -1)
        {
            result = PseudoSingleton<LifeBarsManager>.instance.comboBarList[playerNum].comboValue;
        }
        return result;
    }

    /// <summary>
    /// A buff, a combo over 1.7 or a frozen hit stretches text life to 1.15x, unless the hit was a
    /// parry. A parry over 2 damage adds the CRITICAL prefix, 1.625 scale and one more unit of
    /// height, and tells the gym minigame. A buff appends "+". Position depends on the object type,
    /// and nothing is shown without a living player.
    /// </summary>
    public void ShowDamageNumbers(int totalDamage, Atributes hitObject)
    {
        ColorNames textColor = ColorNames.Red;
        ColorNames outlineColor = ColorNames.White;
        float textWidthMode = 0;
        float lifetimeMultiplier = 1;
        string text = totalDamage.ToString();
        float scaleMultiplier = 1f;
        Vector3 verticalOffset = Vector3.up;
        if (CheckIfPlayerHasAttackBuff(hitObject) || GetComboValue(hitObject) > 1.7f || lastHitWasParry || lastHitWasFrozen)
        {
            if(lastHitWasParry == false)
            {
                lifetimeMultiplier = 1.15f;
            }
        }
        if(lastHitWasParry && totalDamage > 2)
        {
            if (PseudoSingleton<GymMinigame>.instance != null)
            {
                PseudoSingleton<GymMinigame>.instance.EnemyCriticalHit();
            }
            text = "CRITICAL!\n" + text;
            scaleMultiplier = 1.625f;
            verticalOffset += Vector3.up;
        }
        if(CheckIfPlayerHasAttackBuff(hitObject))
        {
            text += "+";
        }
        if (PseudoSingleton<PlayersManager>.instance.GetFirstAlivePlayer() != null)
        {
            if (hitObject != null && hitObject.myType == HitObjectType.SmallBullet)
            {
                // Bullet hits show only the plain number at the shooter's height, without the
                // critical text or scale.
                PseudoSingleton<InGameTextController>.instance.ShowText(totalDamage.ToString(), hitObject.myOwner.transform.position + Vector3.up * hitObject.myOwner.globalHeight, 1, textColor, textWidthMode, 1, true, outlineColor, lifetimeMultiplier);
            }
            else if(myController != null)
            {
                PseudoSingleton<InGameTextController>.instance.ShowText(text, GetMiddlePos(hitObject) + verticalOffset, scaleMultiplier, textColor, textWidthMode, 1, true, outlineColor, lifetimeMultiplier);
            }
            else if(transform.parent.GetComponent<CrabBossController>() != null || transform.parent.GetComponent<CrabBossClaw>() != null || transform.parent.GetComponent<CrabHeartController>() != null)
            {
                PseudoSingleton<InGameTextController>.instance.ShowText(text, this.transform.position + Vector3.up + verticalOffset, scaleMultiplier, textColor, textWidthMode, 1, true, outlineColor, lifetimeMultiplier);
            }
            else if (myFinalBoss2Controller != null)
            {
                PseudoSingleton<InGameTextController>.instance.ShowText(text, (hitObject.myOwner.transform.position + myAtributes.myOwner.transform.position) * 0.5f + Vector3.up * hitObject.myOwner.globalHeight + verticalOffset, scaleMultiplier, textColor, textWidthMode, 1, true, outlineColor, lifetimeMultiplier);
            }
            else if (trainingBag)
            {
                PseudoSingleton<InGameTextController>.instance.ShowText(text, (hitObject.myOwner.transform.position + myAtributes.myOwner.transform.position) * 0.5f + Vector3.up * hitObject.myOwner.globalHeight + verticalOffset, scaleMultiplier, textColor, textWidthMode, 1, true, outlineColor, lifetimeMultiplier);
            }
        }
    }

    /// <summary>
    /// Objects without a final-boss-2 controller or an EnemyController only flash and return,
    /// leaving life untouched. Children of a CrabBossClaw or CrabHeartController are the exception
    /// and go on to lose life. Everything else gets 1.25x when electricised (10 becomes ceil(12.5)
    /// = 13) and zero damage when only meteor weapons count, then shows numbers and subtracts life.
    /// </summary>
    public void ReduceLife(int totalDamage, Atributes hitObject = null)
    {
        if (trainingBag)
        {
            ShowDamageNumbers(totalDamage, hitObject);
        }
        if(myFinalBoss2Controller == null && myController == null && transform.parent != null && transform.parent.GetComponent<CrabBossClaw>() == null && transform.parent != null && transform.parent.GetComponent<CrabHeartController>() == null)
        {
            if(Time.unscaledTime > lastDamageAnimation + 0.15f)
            { 
                // The 2D flash restarts at most once every 0.15 s of unscaled time; the 3D flash
                // restarts on every hit.
                StopCoroutine("DamageAnimation2D");
                StartCoroutine("DamageAnimation2D");
            }
            StopCoroutine("DamageAnimation3D");
            StartCoroutine("DamageAnimation3D");
            return;
        }
        else if (myFinalBoss2Controller == null && transform.parent == null && myController == null)
        {
            if (Time.unscaledTime > lastDamageAnimation + 0.15f)
            {
                StopCoroutine("DamageAnimation2D");
                StartCoroutine("DamageAnimation2D");
            }
            StopCoroutine("DamageAnimation3D");
            StartCoroutine("DamageAnimation3D");
            return;
        }

        if(myController != null && myController.eletricized==true)
        {
            totalDamage = Mathf.CeilToInt(totalDamage * 1.25f);
        }

        if(onlyDamagedByMeteorWeapon)
        {
            if(hitObject.myOwner == null || hitObject.myOwner.GetComponent<PlayerInfo>() == null || hitObject.myOwner.GetComponent<PlayerInfo>().IsUsingMeteorWeapon() == false)
            {
                totalDamage = 0;
            }
        }

        ShowDamageNumbers(totalDamage, hitObject);
        
        myAtributes.lastRecievedDamage = totalDamage;
        // Final bosses receive the damage through their own controllers and this Atributes' life
        // is left alone; CheckForDeath still runs afterwards.
        if(myFinalBossController != null)
        {
            myFinalBossController.Damage(totalDamage, hitObject, myController);
        }
        else if(myFinalBoss2Controller != null)
        {
            myFinalBoss2Controller.Damage(totalDamage, hitObject, myController);
        }
        else
        {
            myAtributes.life -= totalDamage;
            // Only controller enemies and crab boss or claw parts show a life bar.
            if (myController != null || transform.parent.GetComponent<CrabBossController>() != null || transform.parent.GetComponent<CrabBossClaw>() != null)
            {
                EnemyLifeBarPool.instance.ApplyLifeBar(myAtributes, bossBar);
            }
        }
        CheckForDeath(hitObject);
    }

    /// <summary>
    /// A point 30% of the way from this owner toward the hitter, raised by the hitter's height plus
    /// 1. For example, with owners 10 units apart the point is 3 units from this object.
    /// </summary>
    public Vector3 GetMiddlePos(Atributes hitObject)
    {
        Vector3 dif = (hitObject.myOwner.transform.position - myAtributes.myOwner.transform.position).normalized;
        return myAtributes.myOwner.transform.position + dif * Vector3.Distance(hitObject.myOwner.transform.position, myAtributes.myOwner.transform.position) * 0.3f + Vector3.up * (hitObject.myOwner.globalHeight + 1);
    }

    /// <summary>
    /// Non-players are ignored. The Helpers world raycast starts at this hitbox and runs along the
    /// direction from the attacker to it, with the attacker's height as an argument; if it reports
    /// a collider, the player bounces back.
    /// </summary>
    public void BounceBackPlayerIfNecessary(Atributes hitObject)
    {
        if(hitObject.myOwner.GetComponent<BasicCharacterController>() == null)
        {
            return;
        }
        Vector3 dif = this.transform.position - hitObject.myOwner.myTransform.position;
        float sizeOffset = hitObject.myOwner.globalHeight;
        if(PseudoSingleton<Helpers>.instance.WorldRaycast(this.transform.position, dif, sizeOffset, 3).collider != null)
        {
            hitObject.myOwner.GetComponent<BasicCharacterController>().AttackBounceBack(myAtributes.myOwner);
        }
    }

    /// <summary>
    /// With neverDie, life at or below 0 becomes 1. Otherwise death sets dead and ignoreHookshot,
    /// then goes to the controller, the SendMessage target or Morte. The Morte route returns early
    /// because the owner has been deactivated; the other routes still play the flashes.
    /// </summary>
    public void CheckForDeath(Atributes hitObject)
    {
        if(neverDie == true)
        {
            if (myAtributes.life <= 0)
            {
                myAtributes.life = 1;
            }
        }
        else
        {
            if(myAtributes.life <= 0)
            {
                dead = true;
                ignoreHookshot = true;
                if(myController != null)
                {
                    myController.OnDeath(hitObject);
                }
                else if(sendMessageOnDeath != null)
                {
                    sendMessageOnDeath.SendMessage("OnDeath");
                    if(GetComponent<BoxCollider2D>() != null)
                    {
                        GetComponent<BoxCollider2D>().enabled = false;
                    }
                }
                else
                {
                    Morte();
                    return;
                }
            }
        }
        if (Time.unscaledTime > lastDamageAnimation + 0.15f)
        {
            StopCoroutine("DamageAnimation2D");
            StartCoroutine("DamageAnimation2D");
        }
        StopCoroutine("DamageAnimation3D");
        StartCoroutine("DamageAnimation3D");
    }

    /// <summary>
    /// False for a null hit, and for a player riding a spinner without spinner-attacking. A
    /// shuriken uses its own player number; other owners fall back to player 0 and are not checked.
    /// </summary>
    public bool CheckIfPlayerHasAttackBuff(Atributes hitObject)
    {
        if (hitObject == null)
        {
            return false;
        }
        if (hitObject.myOwner != null && (hitObject.myOwner.GetComponent<PlayerInfo>() != null || hitObject.myOwner.GetComponent<ShurikenController>() != null))
        {
            int playerNum = 0;
            if(hitObject.myOwner != null && hitObject.myOwner.GetComponent<PlayerInfo>() != null)
            {
                playerNum = hitObject.myOwner.GetComponent<PlayerInfo>().playerNum;
                if(PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.ridingSpinner == true && PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].myCharacter.spinnerAttacking == false)
                {
                    return false;
                }
            }
            if (hitObject.myOwner != null && hitObject.myOwner.GetComponent<ShurikenController>() != null)
            {
                playerNum = hitObject.myOwner.GetComponent<ShurikenController>().playerNum;
            }
            if (PseudoSingleton<Helpers>.instance.PlayerHaveBuff(PlayerBuffTypes.Attack, playerNum) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The VampireChip counts kills for the player nearest the dead enemy. Player 0 uses one
    /// counter and any other number uses the second. Every third kill heals by the number of chips
    /// equipped. Coins, the controller's item drop and the death effect follow, and the owner is
    /// deactivated last.
    /// </summary>
    public virtual void Morte(bool collectCoinAutomatically = false, bool dropCoins = true)
    {
        if (morteDelegate != null)
        {
            morteDelegate();
        }

        if (myController != null)
        {
            int playerNum = myController.GetNearestPlayer().playerNum;
            if(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VampireChip", playerNum) > 0)
            {
                if(playerNum == 0)
                {
                    enemiesDefeatedByPlayer1 += 1;
                    if(enemiesDefeatedByPlayer1 >= 3)
                    {
                        enemiesDefeatedByPlayer1 = 0;
                        PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].RechargeLife(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VampireChip", playerNum));
                    }
                }
                else
                {
                    enemiesDefeatedByPlayer2 += 1;
                    if (enemiesDefeatedByPlayer2 >= 3)
                    {
                        enemiesDefeatedByPlayer2 = 0;
                        PseudoSingleton<PlayersManager>.instance.playerObjects[playerNum].RechargeLife(PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("VampireChip", playerNum));
                    }
                }
            }
        }
        if (dropCoins)
        {
            DropCoin(dropValue);
        }
        if (myController != null)
        {
            myController.DropItem();
        }

        if(string.IsNullOrEmpty(deathPoolName) == false)
        {
            SortingObject sortingObject = ObjectPoolManager.instance.ActivateSortingObjectPool(deathPoolName, false, myAtributes.myOwner);
            sortingObject.gameObject.SetActive(true);
        }
        myAtributes.myOwner.gameObject.SetActive(false);
    }

    /// <summary>
    /// Switches every sprite to the flash material in white, at most once per 0.15 s of unscaled
    /// time.
    /// </summary>
    public void FlashSpritesWhite()
    {
        if (Time.unscaledTime > lastMaterialChange + 0.15f)
        {
            lastMaterialChange = Time.unscaledTime;
            var spritesArray = mySprites.ToArray();
            Helpers.ChangeMaterial(spritesArray, PseudoSingleton<Lists>.instance.flashMaterial);
            Helpers.ChangeColor(spritesArray, Color.white);
        }
    }

    /// <summary>
    /// Needs at least one sprite with a non-null first entry. It records the time used to throttle
    /// restarts, then flashes white, red, green, white, red and white in 0.03 s steps that ignore
    /// time scale. Finally it restores the recorded material and colors.
    /// </summary>
    IEnumerator DamageAnimation2D()
    {
        if(mySprites.Count == 0 || mySprites[0] == null)
        {
            yield break;
        }
        lastDamageAnimation = Time.unscaledTime;
        float flashInterval = 0.03f;
        var spritesArray = mySprites.ToArray();
        FlashSpritesWhite();
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeColor(spritesArray, Color.red);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeColor(spritesArray, Color.green);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeColor(spritesArray, Color.white);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeColor(spritesArray, Color.red);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeColor(spritesArray, Color.white);
        yield return StartCoroutine(gameTime.IndependentWaitSeconds(flashInterval));
        Helpers.ChangeMaterial(spritesArray, originalMaterial);
        this.ApplyOriginalColors();
        yield break;
    }

    /// <summary>
    /// Alternates red and white on the mesh's material in 0.03 s steps and ends on white.
    /// </summary>
    IEnumerator DamageAnimation3D()
    {
        if(my3DMesh == null)
        {
            yield break;
        }
        my3DMesh.material.color = Color.red;
        yield return gameTime.WaitForSeconds(0.03f);
        my3DMesh.material.color = Color.white;
        yield return gameTime.WaitForSeconds(0.03f);
        my3DMesh.material.color = Color.red;
        yield return gameTime.WaitForSeconds(0.03f);
        my3DMesh.material.color = Color.white;
        yield break;
    }

    /// <summary>
    /// Restores the material, and then each sprite's recorded color by index, only when the color
    /// list matches the sprite list in length.
    /// </summary>
    public void ApplyOriginalColors()
    {
        if (mySprites.Count == originalColors.Count && originalColors.Count > 0)
        {
            Helpers.ChangeMaterial(mySprites.ToArray(), originalMaterial);
            for (int i = 0; i < mySprites.Count; i++)
            {
                mySprites[i].color = originalColors[i];
            }
        }
    }

    /// <summary>
    /// Blocked after any call whose amount reaches dropValue; the flag is set even when the amount
    /// is then too small to drop. A stun drop of 30% and a later full death drop can both happen.
    /// Amounts under 2 and drops during the gym minigame produce no coins.
    /// </summary>
    public virtual void DropCoin(float amount)
    {
        if (alreadyDroppedFullDrop == true)
            return;
        if (amount >= dropValue)
            alreadyDroppedFullDrop = true;
        if (amount < 2)
            return;
        if(PseudoSingleton<GymMinigame>.instance != null && PseudoSingleton<GymMinigame>.instance.duringMinigame == true)
        {
            return;
        }
        float valueAlreadyTransformedInCoins = 0;
        float multiplicationAmount = amount;
        // Each BoltChip adds the base amount again (2 chips turn 10 into 30), and a GlitchChip
        // adds half of the base.
        if(myController != null && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("BoltChip", myController.GetNearestPlayer().playerNum) > 0)
        {
            for(int i = 0; i < PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("BoltChip", myController.GetNearestPlayer().playerNum); i++)
            {
                amount += multiplicationAmount;
            }
            
        }
        if (myController != null && PseudoSingleton<Helpers>.instance.NumberOfChipsEquipped("GlitchChip", myController.GetNearestPlayer().playerNum) > 0)
        {
            amount += multiplicationAmount * 0.5f;
        }
        int safeBreak = 0;
        // Coins are worth ceil(40%) of amount, so 10 gives coins of 4 (totals 4, 8, 12), which is
        // 3 coins. A full drop with lotsOfDrops and no chip bonus uses 20%, giving 5 coins of 2.
        // The loop stops after 50 coins.
        while (valueAlreadyTransformedInCoins < amount)
        {
            safeBreak += 1;
            if (safeBreak > 50)
                break;
            ParafusoCollectable newCoin = ParafusoCollectable.parafusoPool.activateObject().GetComponent<ParafusoCollectable>();
            newCoin.transform.position = this.myAtributes.myOwner.objectSprite.transform.position;
            newCoin.gameObject.SetActive(true);
            if(lotsOfDrops == true && dropValue == amount)
            {
                newCoin.value = Mathf.CeilToInt(amount * 0.2f);
                valueAlreadyTransformedInCoins += newCoin.value;
            }
            else
            {
                newCoin.value = Mathf.CeilToInt(amount * 0.4f);
                valueAlreadyTransformedInCoins += newCoin.value;
            }
        }
    }
}
