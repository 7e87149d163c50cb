/*
 * Drives an ice cube projectile that rises out of the water, bobs in place, telegraphs its aim
 * with a line, and then flies at a target, which defaults to the nearest player. Ground-plane
 * motion comes from myMovement, while height is a separate value on the sorting object that
 * HeightMovement changes each frame. OnEnable starts CubeIntro, which works out both speeds and
 * then starts HeightMovement. The cube deactivates itself once its height drops below zero.
 * DestroyBlock only plays the break effects and is called from elsewhere.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using FMODUnity;


public class IceCubeProjectile : BulletRaycaster
{
    public SortingObject target;

    public float speed;

    public LineRenderer myLineRenderer;
    public LineRenderer myLineRendererShadow;

    [EventRef]
    public string iceCubeBreakSound;
    [EventRef]
    public string iceCubeThrowSound;

    public SpriteAnimator myAnimator;

    public float startingHeight = 6;

    Tween heightTween;
    Tween colorTween;

    /// <summary>
    /// Turns the hit trigger off so the cube cannot hit anything during the intro; CubeIntro turns
    /// it back on at the moment of the throw.
    /// </summary>
    public override void OnEnable()
    {
        myCollisionTrigger.gameObject.SetActive(false);

        // Detaching from the parent keeps later world-space motion independent of whatever spawned
        // or pooled the cube.
        transform.parent = null;

        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";

        base.OnEnable();

        StartCoroutine("CubeIntro");

        myLineRenderer.enabled = false;
        // The line renderers are detached as well, so their world-space endpoints do not move with
        // the cube.
        myLineRenderer.transform.parent = null;
        myLineRendererShadow.enabled = false;
        myLineRendererShadow.transform.parent = null;
    }

    /// <summary>
    /// Flips the sprite when the target is to the right; when x positions are equal it is not
    /// flipped.
    /// </summary>
    public void LookAtTarget()
    {
        if (target.transform.position.x > transform.position.x) myAnimator.SetFlipX(true);
        else myAnimator.SetFlipX(false);
    }

    IEnumerator CubeIntro()
    {
        myMovement.enabled = false;

        //Si el target es nulo, buscar el jugador mas cercano como target.
        if (target == null) target = PseudoSingleton<Helpers>.instance.GetNearestPlayer(transform.position).myCharacter.myPhysics;

        LookAtTarget();

        GameObject myWaterWave = Instantiate(PseudoSingleton<Lists>.instance.deepWaterSplosh, null);
        myWaterWave.GetComponent<SortingObject>().CopyOtherObject(mySortingObjectComponent, false);
        myWaterWave.transform.position -= Vector3.up * 0.25f;

        // Kills any running height tween first so two tweens never write the height at the same
        // time.
        if (heightTween != null) heightTween.Kill(false);
        heightTween = DOTween.To(() => mySortingObjectComponent.height, x => mySortingObjectComponent.height = x, startingHeight, 0.66f).SetEase(Ease.OutBack);

        float startCharging = Time.time;

        // The rise tween lasts 0.66 s but is only followed for 0.5 s, after which the bob tween
        // below replaces it.
        while(Time.time < startCharging + 0.5f)
        {
            mySortingObjectComponent.SetSpritesAtHeight();

            yield return null;
        }

        if (heightTween != null) heightTween.Kill(false);
        // Two yoyo loops dip to startingHeight - 1 and come back, taking 1 s in all; the loop
        // below waits for the whole bob.
        heightTween = DOTween.To(() => mySortingObjectComponent.height, x => mySortingObjectComponent.height = x, startingHeight - 1, 0.5f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

        while (heightTween.IsPlaying())
        {
            mySortingObjectComponent.SetSpritesAtHeight();
            yield return null;
        }

        myAnimator.PlayAnimationLoop("Faster");

        yield return gameTime.WaitForSeconds(0.35f);
        LookAtTarget();

        float height = target.globalHeight - mySortingObjectComponent.globalHeight;
        float groundOffset = Vector2.Distance(target.myTransform.position, transform.position);

        // Z is zeroed on both points so the direction lies only in the XY plane.
        Vector3 dir = PseudoSingleton<Helpers>.instance.NullifyZVector3(target.myTransform.position) - PseudoSingleton<Helpers>.instance.NullifyZVector3(transform.position);

        // Splits the flight into ground and vertical speeds that both finish in the same time. For
        // example, height -3, groundOffset 4 and speed 10 give distance 5, travelTime 0.5,
        // movementSpeed 8 and verticalSpeed -6.
        float distance = Mathf.Sqrt(height * height + groundOffset * groundOffset);
        float travelTime = distance / speed;
        float movementSpeed = groundOffset / travelTime;
        float verticalSpeed = height / travelTime;

        // Movement stays off here; HeightMovement turns it on after its own 0.2 s delay.
        myMovement.enabled = false;
        myMovement.movement = dir.normalized * movementSpeed;

        //Setup de la linea
        myLineRenderer.SetPosition(0, myAnimator.transform.position);
        myLineRenderer.SetPosition(1, target.objectSprite.transform.position);

        myLineRendererShadow.SetPosition(0, transform.position);
        myLineRendererShadow.SetPosition(1, target.transform.position);

        // The line starts fully transparent; the color tween then flashes its end color to red and
        // back over 0.4 s as a warning.
        myLineRenderer.startColor = new Color(255, 0, 0, 0);
        myLineRenderer.endColor = new Color(255, 0, 0, 0);

        if (colorTween != null) colorTween.Kill(false);
        colorTween = DOTween.To(() => myLineRenderer.endColor, x => myLineRenderer.endColor = x, new Color32(255, 0, 0, 180), 0.2f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);

        myLineRenderer.enabled = true;

        // Three very short red flashes on the sprite just before the throw.
        myAnimator.mySpriteRenderer.color = Color.red;
        yield return gameTime.WaitForSeconds(0.01f);
        myAnimator.mySpriteRenderer.color = Color.white;

        yield return gameTime.WaitForSeconds(0.01f);

        myAnimator.mySpriteRenderer.color = Color.red;
        yield return gameTime.WaitForSeconds(0.01f);
        myAnimator.mySpriteRenderer.color = Color.white;

        //Altura falsa
        StartCoroutine(HeightMovement(verticalSpeed));

        // The hit trigger only becomes active once the cube is actually thrown.
        myCollisionTrigger.gameObject.SetActive(true);

        AudioController.Play(iceCubeThrowSound, 1.5f, 1);

        // The aim line stays visible for 0.8 s after the throw.
        yield return gameTime.WaitForSeconds(0.8f);

        myLineRenderer.enabled = false;
    }

    /// <summary>
    /// Runs until the object is deactivated. Each frame it adds verticalSpeed * deltaTime to the
    /// height and refreshes the ground and sprite placement. When height goes below zero, it moves
    /// to the Ground layer, stops, waits 0.05 s, splashes if it landed on deep water, and disables
    /// the object, which also ends this coroutine.
    /// </summary>
    IEnumerator HeightMovement(float verticalSpeed)
    {
        yield return gameTime.WaitForSeconds(0.2f);

        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
        GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = 0;

        myMovement.enabled = true;

        while (true)
        {
            mySortingObjectComponent.height += verticalSpeed * gameTime.deltaTime;

            mySortingObjectComponent.CheckCurrentGround(false, false);
            
            mySortingObjectComponent.SetSpritesAtHeight();

            if (mySortingObjectComponent.height < 0)
            {
                GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Ground";
                myMovement.enabled = false;
                

                yield return gameTime.WaitForSeconds(0.05f);
                
                if (mySortingObjectComponent.currentElevatedGround != null && mySortingObjectComponent.currentElevatedGround.deepWater)
                {
                    GameObject myWaterWave = Instantiate(PseudoSingleton<Lists>.instance.deepWaterSplosh, null);
                    myWaterWave.GetComponent<SortingObject>().CopyOtherObject(mySortingObjectComponent, false);
                    myWaterWave.transform.position -= Vector3.up * 0.25f;
                }

                gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    /// <summary>
    /// Spawns debris from the "IceDebris" pool on behalf of the cube's owner.
    /// </summary>
    public void SpawnWallDebris()
    {
        ObjectPoolManager.instance.ActivateSortingObjectPool("IceDebris", true, myAtributes.myOwner, true);
    }

    public void DestroyBlock()
    {
        AudioController.Play(iceCubeBreakSound, 1.5f, 1);
        SpawnWallDebris();
        PseudoSingleton<CameraSystem>.instance.startShake(5, 5, false);
        ObjectPoolManager.instance.ActivatePoolObject("HitParticleSmaller", Vector3.one * 0.6f, true).transform.position = transform.position;
    }

    public override void OnDisable()
    {
        base.OnDisable();

        // The spawner turns the camera anchor on for the first cube only, so it is switched off
        // here before the pooled object is reused.
        GetComponent<AddCameraAnchor>().enabled = false;
        myLineRenderer.enabled = false;
        myMovement.enabled = false;
    }
}
