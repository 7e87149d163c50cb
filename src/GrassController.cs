/*
 * Controls one tuft of cuttable grass. Start picks its sprites from the current area. The
 * visibility callbacks enable the collider and sway coroutine only while the grass is on screen
 * and uncut. OnCollisionEnter2D sorts each contact into a harmless swing (SwingGrass), a cut
 * (GotHit) or nothing. GotHit may spawn a PetBerry or WoodenBranch pickup, then sets cut, hides
 * the full grass and shows the cut effect; once cut is true the visibility callbacks return early,
 * so the grass stays cut. The sway coroutine is started and stopped by its string name, and
 * StopAllCoroutines is used wherever it must halt.
 */
using UnityEngine;
using System.Collections;
public class GrassController : MonoBehaviour
{
    public Transform grassTopTransform;
    public SpriteRenderer baseRenderer;
    public SpriteRenderer topRenderer;
    /// <summary>
    /// Shared by every instance and incremented once per Start, so successive grass pieces step
    /// through the area's sprite arrays instead of all showing the same sprite.
    /// </summary>
    public static int spriteIndex;
    public GameObject grassCutEffect;
    public GameObject grassFullObject;
    public BoxCollider2D myCollider;
    public SpriteRenderer grassReflex;
    [FMODUnity.EventRef]
    public string grassWalkSounds;
    public GameObject materialPrefab;
    /// <summary>
    /// Set only by GotHit; once true, OnBecameVisible and OnBecameInvisible return at once, so the
    /// collider stays off.
    /// </summary>
    public bool cut = false;
    public SortingObject mySortingObject;
    public Animation myAnimationComponent;
    void Start()
    {
        mySortingObject = GetComponent<SortingObject>();
        GetComponent<SortingObject>().CheckCurrentGround();
        GetComponent<SortingObject>().SetSpritesAtHeight();
        spriteIndex++;
        // Sprites are only swapped when the manager singletons and both renderers exist; otherwise
        // the sprites already on the renderers remain.
        if (DungeonRoomController.instance != null && MapManager.instance.currentAreaDescription != null && baseRenderer != null && topRenderer != null)
        {
            // Mathf.Repeat wraps the counter into the array length, e.g. spriteIndex 7 with 3
            // bottom textures gives Repeat(7,3)=1, so index 1; the top and bottom arrays wrap
            // separately, so they may differ in length.
            baseRenderer.sprite = MapManager.instance.currentAreaDescription.grassTexturesBottom[Mathf.RoundToInt(Mathf.Repeat(spriteIndex, MapManager.instance.currentAreaDescription.grassTexturesBottom.Length))];
            topRenderer.sprite = MapManager.instance.currentAreaDescription.grassTextures[Mathf.RoundToInt(Mathf.Repeat(spriteIndex, MapManager.instance.currentAreaDescription.grassTextures.Length))];
        }
        if (grassReflex != null)
        {
            // Unparenting the reflection stops it following this object's transform; because it is
            // no longer a child, GotHit has to deactivate it explicitly.
            grassReflex.transform.parent = null;
        }
    }
    public void GotHit(bool dropMaterial = false, bool putOnGroundAutomatically = false)
    {
        if (putOnGroundAutomatically)
        {
            SetOnGround();
        }
        // && binds tighter than ||, so the roll is (fewer than 10 berries and 1 in 7) or 1 in 25,
        // and the 1-in-25 roll is only drawn when the first fails; with 3 berries that is 1/7 +
        // 6/7 × 1/25 = 31/175, about 18%, and with 12 berries only 4%. With dropMaterial false,
        // neither branch spawns anything.
        if ((Helpers.instance.GetPlayerData().dataStrings.Contains("FinishedFirstPart") || Helpers.instance.PlayerHaveItem("JumpBoots") > 0) && (Helpers.instance.PlayerHaveItem("PetBerry") < 10 && Random.Range(0, 7) == 0 || Random.Range(0, 25) == 0) && dropMaterial)
        {
            // If the progress-and-roll test passed but this check fails (25 or more berries, or
            // not MainStory), nothing drops and the WoodenBranch branch is not tried.
            if (materialPrefab != null && Helpers.instance.PlayerHaveItem("PetBerry") < 25 && Helpers.instance.GetPlayerData().gameType == GameType.MainStory)
            {
                GameObject newMaterial = Instantiate(materialPrefab);
                // The pickup is initialised from this grass's SortingObject before its item name
                // is set.
                newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>());
                newMaterial.GetComponent<MaterialCollectable>().itemName = "PetBerry";
            }
        }
        else if ((Helpers.instance.PlayerHaveItem("WoodenBranch") < 10 && Random.Range(0, 7) == 0 || Random.Range(0, 25) == 0) && dropMaterial && materialPrefab != null && Helpers.instance.PlayerHaveItem("WoodenBranch") < 25)
        {
            GameObject newMaterial = Instantiate(materialPrefab);
            newMaterial.GetComponent<TopdownPhysics>().CopyOtherObject(GetComponent<SortingObject>());
            newMaterial.GetComponent<MaterialCollectable>().itemName = "WoodenBranch";
        }
        cut = true;
        // Halts the sway coroutine so it stops rotating the now hidden top.
        StopAllCoroutines();
        grassFullObject.gameObject.SetActive(false);
        // A random horizontal flip varies the cut effect from one tuft to the next.
        grassCutEffect.GetComponent<SpriteRenderer>().flipX = Helpers.instance.RandomBool();
        grassCutEffect.SetActive(true);
        // With the collider disabled and cut set, later contacts no longer reach
        // OnCollisionEnter2D.
        myCollider.enabled = false;
        if (grassReflex != null)
        {
            grassReflex.gameObject.SetActive(false);
            SetOnGround();
        }
    }
    public void SetOnGround()
    {
        // Passes its own SortingObject to CopyOtherObject with the flag true, then recomputes
        // sprite heights; GotHit calls this for pushed objects and whenever a reflection exists.
        GetComponent<SortingObject>().CopyOtherObject(GetComponent<SortingObject>(), true);
        GetComponent<SortingObject>().SetSpritesAtHeight();
    }
    public void OnBecameVisible()
    {
        if (cut)
            return;
        // The collider is live only while on screen, so off-screen grass neither reacts to
        // contacts nor runs the sway.
        myCollider.enabled = true;
        // Stopping by name first prevents a second copy of the sway from running. The string form
        // only matches coroutines started by name, which is why SwingGrass also starts it by name.
        StopCoroutine("GrassWindCoroutine");
        StartCoroutine("GrassWindCoroutine");
    }
    public void OnBecameInvisible()
    {
        if (cut)
            return;
        myCollider.enabled = false;
        StopAllCoroutines();
    }
    /// <summary>
    /// Seconds between sway frames. The field keeps its value between runs, so a visualEffects
    /// value other than 2 or 3 reuses whatever the last run set.
    /// </summary>
    float animationTime = 0.15f;
    IEnumerator GrassWindCoroutine()
    {
        // visualEffects 1 disables the sway entirely, 2 slows each step to 0.25 s, and 3 uses 0.15
        // s.
        if (GlobalGraphicsSettings.instance.visualEffects == 1)
        {
            yield break;
        }
        if (GlobalGraphicsSettings.instance.visualEffects == 2)
        {
            animationTime = 0.25f;
        }
        if (GlobalGraphicsSettings.instance.visualEffects == 3)
        {
            animationTime = 0.15f;
        }
        grassTopTransform.eulerAngles = Vector3.forward * 0f;
        // A random delay of 0–1 s desynchronises neighbouring tufts that become visible at the
        // same time.
        yield return new WaitForSeconds(Random.value);
        // Polls every 0.2 s so the sway does not overwrite the rotation while the swing animation
        // started by SwingGrass is playing.
        while (myAnimationComponent.isPlaying)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // Every angle is halved, so this ramp eases from 0° to -7.5° in six steps before the loop.
        grassTopTransform.eulerAngles = Vector3.forward * 0f * 0.5f;
        yield return new WaitForSeconds(animationTime);
        grassTopTransform.eulerAngles = Vector3.forward * -2f * 0.5f;
        yield return new WaitForSeconds(animationTime);
        grassTopTransform.eulerAngles = Vector3.forward * -6f * 0.5f;
        yield return new WaitForSeconds(animationTime);
        grassTopTransform.eulerAngles = Vector3.forward * -11f * 0.5f;
        yield return new WaitForSeconds(animationTime);
        grassTopTransform.eulerAngles = Vector3.forward * -13f * 0.5f;
        yield return new WaitForSeconds(animationTime);
        grassTopTransform.eulerAngles = Vector3.forward * -15f * 0.5f;
        yield return new WaitForSeconds(animationTime);

        // Each loop pass is 20 steps, swinging from -8° to +8° and back to -7.5°; that is 3 s per
        // cycle at 0.15 s a step and 5 s at 0.25 s. It runs until StopCoroutine or
        // StopAllCoroutines ends it.
        while (true)
        {
            grassTopTransform.eulerAngles = Vector3.forward * -16f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -15f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -13f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -10f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -6f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 2f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 8f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 11f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 13f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 15f * 0.5f;
            yield return new WaitForSeconds(animationTime);

            grassTopTransform.eulerAngles = Vector3.forward * 16f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 15f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 13f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 11f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 8f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * 2f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -6f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -10f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -13f * 0.5f;
            yield return new WaitForSeconds(animationTime);
            grassTopTransform.eulerAngles = Vector3.forward * -15f * 0.5f;
            yield return new WaitForSeconds(animationTime);
        }
    }
    public void OnCollisionEnter2D(Collision2D hit)
    {
        //1-Solid Objects on top of grass
        if (hit.gameObject.layer == 8)
        {
            if (hit.transform.GetComponent<PushableObject>() != null)
            {
                GotHit(false, true);
            }
            else
            {
                return;
            }
        }
        //2-Fire on the Grass
        if (hit.gameObject.layer == 21)
        {
            GotHit(true, false);
        }
        //3-IceBlock on grass
        if (hit.gameObject.layer == 9)
        {
            // A layer 9 contact without IceGround returns here, so it never reaches the attack
            // checks below.
            if (hit.transform.GetComponent<IceGround>() != null)
            {
                GotHit(false, false);
            }
            else
            {
                return;
            }
        }

        EnemyHitBox eneHitBox = null;
        //4-EnemyAttacks on grass
        if (hit.transform.GetComponent<Atributes>() != null)
        {
            // SmallBullet hits, attributes with no owner, and owners 1.5 or more height units away
            // fall through with no effect.
            if (hit.transform.GetComponent<Atributes>().myType != HitObjectType.SmallBullet && hit.transform.GetComponent<Atributes>().myOwner != null && Mathf.Abs(Helpers.instance.HeightDistance(hit.transform.GetComponent<Atributes>().myOwner, mySortingObject)) < 1.5f)
            {
                if (hit.gameObject.layer == 12)
                {
                    eneHitBox = hit.gameObject.GetComponent<EnemyHitBox>();
                    if (eneHitBox != null && eneHitBox.myAtributes != null && eneHitBox.myAtributes.myOwner != null)
                    {
                        // A large creature's hitbox cuts the grass regardless of its attacking
                        // state or height.
                        if (eneHitBox.myAtributes.myOwner.largeCreature)
                        {
                            GotHit(false, false);
                            return;
                        }
                    }
                    if (eneHitBox == null)
                        return;
                    if (eneHitBox.myController == null)
                        return;
                    if (gameObject.layer == 8 && !eneHitBox.canDestroyScenario)
                        return;
                    // An attacking hitbox cuts only within 1.25 height units of the grass; a
                    // non-attacking one merely swings it.
                    if (eneHitBox.myController.attacking)
                    {
                        if (Mathf.Abs(Helpers.instance.HeightDistance(GetComponent<SortingObject>(), eneHitBox.myAtributes.myOwner)) > 1.25f)
                            return;
                    }
                    else
                    {
                        SwingGrass();
                        return;
                    }
                }
                // Enemy hitboxes cut without drops; any other Atributes hit that reaches here (not
                // layer 12) cuts with a chance of drops.
                if (eneHitBox != null)
                    GotHit(false, false);
                else
                    GotHit(true, false);
                return;
            }
        }
        else if (hit.gameObject.layer == 10 && hit.transform.parent.GetComponent<SortingObject>() != null && Mathf.Abs(Helpers.instance.HeightDistance(hit.transform.parent.GetComponent<SortingObject>(), mySortingObject)) < 1.5f)
        {
            SwingGrass();
        }
    }
    public void SwingGrass()
    {
        AudioController.Play(grassWalkSounds);
        // Stopping and restarting puts the sway back at its start; the coroutine then waits for
        // the animation played below to finish.
        StopAllCoroutines();
        myAnimationComponent.Play();
        StartCoroutine("GrassWindCoroutine");
    }
}
