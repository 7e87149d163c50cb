/*
 * Copies a character's current frame into one or two sprite renderers that form a trail image,
 * using the default sprite material. The player overload copies the body sprite and, while the
 * upper-body animator is active, the upper-body sprite too. The renderer overload copies a single
 * sprite and hides the second. DestroyTrail only deactivates the object.
 */
using UnityEngine;

public class PlayerSpriteTrail : MonoBehaviour
{
    public SpriteRenderer sprite1;
    public SpriteRenderer sprite2;

    public void ApplySprite(BasicCharacterController player)
    {
        this.transform.localScale = Vector3.one;
        // The player's scale, including any mirroring, is copied only when the trail shares the
        // player's non-null parent. Otherwise the trail stays at unit scale.
        if (((player != null)
                    && ((player.transform.parent != null)
                    && (this.transform.parent == player.transform.parent))))
        {
            this.transform.localScale = player.transform.localScale;
        }
        sprite1.transform.localScale = Vector3.one;
        sprite1.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
        // Sprite, local offset and flip come from the animator's renderer. This makes the copy
        // line up with the player's frame.
        sprite1.sprite = player.myAnimations.myAnimator.mySpriteRenderer.sprite;
        sprite1.transform.localPosition = player.myAnimations.myAnimator.mySpriteRenderer.transform.localPosition;
        sprite1.flipX = player.myAnimations.myAnimator.mySpriteRenderer.flipX;
        if (player.myAnimations.myUpperBodyAnimator.gameObject.activeInHierarchy)
        {
            sprite2.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
            sprite2.sprite = player.myAnimations.myUpperBodyAnimator.mySpriteRenderer.sprite;
            sprite2.transform.localPosition = player.myAnimations.myUpperBodyAnimator.mySpriteRenderer.transform.localPosition;
            sprite2.flipX = player.myAnimations.myUpperBodyAnimator.mySpriteRenderer.flipX;
            // The activeSelf checks call SetActive only when the state actually changes.
            if (!sprite2.gameObject.activeSelf)
            {
                sprite2.gameObject.SetActive(true);
            }
        }
        else
        {
            if (sprite2.gameObject.activeSelf)
            {
                sprite2.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This overload copies the target's scale onto sprite1 but not its position, so sprite1 keeps
    /// its last local offset.
    /// </summary>
    public void ApplySprite(SpriteRenderer targetRenderer)
    {
        this.transform.localScale = Vector3.one;
        sprite1.sharedMaterial = PseudoSingleton<Lists>.instance.defaultSpriteMaterial;
        sprite1.transform.localScale = targetRenderer.transform.localScale;
        sprite1.sprite = targetRenderer.sprite;
        sprite1.flipX = targetRenderer.flipX;
        if (sprite2.gameObject.activeSelf)
        {
            sprite2.gameObject.SetActive(false);
        }
    }

    public void DestroyTrail()
    {
        this.gameObject.SetActive(false);
    }
}
