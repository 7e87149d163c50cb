/*
 * Turns a sprite so it faces the first player, rotating toward the player at a limited speed and
 * choosing one of eight direction sprites. The coroutine starts on enable and then runs forever at
 * frameTime intervals of game time.
 */
using UnityEngine;
using System.Collections;

public class EnemyCameraSprite : MonoBehaviour
{
    public Sprite[] directions;

    public SpriteRenderer myRenderer;
    float desiredAngle = 0;
    float currentAngle = 0;
    float visualAngle = 0;

    public float frameTime = 0.075f;
    public float rotationSpeed = 30;

    Vector3 normal;
    Transform myTransform;
    void OnEnable()
    {
        StartCoroutine("LookCoroutine");
    }
    IEnumerator LookCoroutine()
    {
        // Waits one frame before reading the player's position and caching the transform.
        yield return null;
        myTransform = transform;
        normal = (PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPosition - myTransform.position).normalized;
        desiredAngle = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;

        // The first angle snaps straight to the player. Only later updates are limited by
        // rotationSpeed.
        currentAngle = desiredAngle;
        while (true)
        {
            yield return gameTime.WaitForSeconds(frameTime);
            normal = (PseudoSingleton<PlayersManager>.instance.players[0].myCharacter.myPosition - myTransform.position).normalized;
            desiredAngle = Mathf.Atan2(normal.y, normal.x) * Mathf.Rad2Deg;
            // The step per tick is rotationSpeed times frameTime. With the defaults that is 30 ×
            // 0.075 = 2.25 degrees every 0.075 s.
            currentAngle = Mathf.MoveTowardsAngle(currentAngle, desiredAngle, rotationSpeed * frameTime);

            visualAngle = GetPositiveAngle(currentAngle);

            // The eight 45-degree bands are centred on 270, 315, 0, 45, 90, 135, 180 and 225
            // degrees, and they map to indices 0 through 7 in that order. An angle exactly on a
            // band edge, such as 247.5, matches no branch, so the previous sprite stays.
            if (visualAngle > 247.5f && visualAngle < 292.5f)
            {
                myRenderer.sprite = directions[0];
            }
            else if (visualAngle > 292.5f && visualAngle < 337.5f)
            {
                myRenderer.sprite = directions[1];
            }
            else if (visualAngle > 337.5f || visualAngle < 22.5f)
            {
                myRenderer.sprite = directions[2];
            }
            else if (visualAngle > 22.5f && visualAngle < 67.5f)
            {
                myRenderer.sprite = directions[3];
            }
            else if (visualAngle > 67.5f && visualAngle < 112.5f)
            {
                myRenderer.sprite = directions[4];
            }
            else if (visualAngle > 112.5f && visualAngle < 157.5f)
            {
                myRenderer.sprite = directions[5];
            }
            else if (visualAngle > 157.5f && visualAngle < 202.5f)
            {
                myRenderer.sprite = directions[6];
            }
            else if (visualAngle > 202.5f && visualAngle < 247.5f)
            {
                myRenderer.sprite = directions[7];
            }
        }
    }
    /// <summary>
    /// Adds 360 once to a negative angle, so -45 becomes 315 and falls in the directions[1] band.
    /// </summary>
    public float GetPositiveAngle(float angle)
    {
        if (angle < 0)
        {
            return 360 + angle;
        }
        return angle;
    }
}
