/*
 * Makes a training bag react to hits: OnEnable subscribes GotHitBy to its EnemyHitBox delegate and
 * OnDisable removes it, so enable and disable must stay paired to avoid double subscriptions. Each
 * hit plays the Hit animation and layers sounds chosen by the hit's type, stun state, attack buff
 * and combo value.
 */
using UnityEngine;

public class TrainingBag : MonoBehaviour
{
    public EnemyHitBox myHitBox;
    public SpriteAnimator myAnimator;

    public void OnEnable()
    {
        myHitBox.hitDelegate += GotHitBy;
        myAnimator.PlayAnimationLoop("Idle");
    }

    public void OnDisable()
    {
        myHitBox.hitDelegate -= GotHitBy;
    }

    public void GotHitBy(Atributes hitObject)
    {
        PlayHitAnimation(false);
        GotHitSound(hitObject);
    }

    public void PlayHitAnimation()
    {
        // The third argument is 0.8 plus Random.value scaled by 0.5, so it varies between 0.8 and
        // 1.3 on each call.
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.punchingBagHit, 0.4f, 0.8f + Random.value * 0.5f);
        PlayHitAnimation(false);
    }

    public void PlayHitAnimation(bool sound)
    {
        if (sound)
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet);

        myAnimator.PlayAnimationOnce("Hit");
    }

    public void GotHitSound(Atributes hitObject)
    {
        AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.punchingBagHit, 0.5f);

        // Melee hits always return inside this block. They add the massive-hit sound when the box
        // is stunned, or when the player has an attack buff or a combo value above 1.7. Otherwise
        // they add the sword sound.
        if (hitObject.myType == HitObjectType.PlayerMelee)
        {
            if (myHitBox.stunned)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit);
                return;
            }

            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitBySword);

            if (myHitBox.CheckIfPlayerHasAttackBuff(hitObject) || myHitBox.GetComboValue(hitObject) > 1.7f)
            {
                AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyMassiveHit);
                return;
            }
            return;
        }
        // Only non-melee hits reach this line and add the bullet-hit sound.
        if (hitObject != null)
            AudioController.Play(PseudoSingleton<GlobalGameManager>.instance.gameSounds.enemyHitByBullet);
    }
}
