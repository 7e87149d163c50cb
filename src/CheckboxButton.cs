/*
 * A toggle that flips a bool on click and shows either the checked or the unchecked sprite object
 * to match. Both methods are virtual so subclasses can change the behaviour.
 */
using UnityEngine;

public class CheckboxButton : MonoBehaviour
{
	public bool check;
	public GameObject uncheckedSprite;
	public GameObject checkedSprite;

	TButtonNavigation myNavigation;

    public void Awake()
    {
        myNavigation = GetComponent<TButtonNavigation>();
    }

    public virtual void OnClick() 
	{
		check = !check;
		UpdateButtonSprite();
	}

    public virtual void UpdateButtonSprite() 
	{
        // Exactly one of the two sprite objects is active at a time.
        if (!check) 
		{
            uncheckedSprite.gameObject.SetActive(true);
            checkedSprite.gameObject.SetActive(false);
        }
        else 
		{
            uncheckedSprite.gameObject.SetActive(false);
            checkedSprite.gameObject.SetActive(true);
        }
    }
}
