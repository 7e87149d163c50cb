/*
 * Spins its own transform around z at speed degrees per second, using unscaled time when
 * timeIndependent is set and the game's delta time otherwise. After each step the transforms in
 * fixRotation are reset to zero world rotation, so they stay upright while their parent turns.
 * With onlyWhenVisible, the renderer visibility callbacks switch the component off and on.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    Transform myTransform;
    public float speed;
    public bool timeIndependent;
    public Transform[] fixRotation;
    public bool onlyWhenVisible;

    private void OnEnable()
    {
        if (myTransform == null)
        {
            myTransform = transform;
        }
    }
    private void Update()
    {
        if (timeIndependent)
        {
            myTransform.localEulerAngles += (speed * Time.unscaledDeltaTime) * Vector3.forward;
        }
        else
        {
            myTransform.localEulerAngles += (speed * gameTime.deltaTime) * Vector3.forward;
        }
        if (fixRotation != null)
        {
            foreach (Transform fixTransform in fixRotation)
            {
                fixTransform.eulerAngles = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// These Unity callbacks come from a Renderer on the same GameObject; while the component is
    /// disabled, Update stops and the rotation holds.
    /// </summary>
    public void OnBecameInvisible()
    {
        if (onlyWhenVisible)
        {
            this.enabled = false;
        }
    }

    public void OnBecameVisible()
    {
        if (onlyWhenVisible)
        {
            this.enabled = true;
        }
    }
}
