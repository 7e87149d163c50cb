using UnityEngine;

public class ToggleObjectActivation : MonoBehaviour 
{
    public GameObject object1;
    public GameObject object2;

	// this method toggles the active state of the two objects in 
	// the scene's hierarchy between active and inactive
	public void ToggleObjects()
	{
		// if object1 in the scene's hierarchy is currently active
		if (object1.activeInHierarchy == true)
		{
            //then: set object 1 to not active, and set object 2 to active
			object1.gameObject.SetActive(false);
            // object2 always takes the opposite state of object1.
            object2.gameObject.SetActive(true);

		}// or else (if object 1 is NOT active in the scene's hierarchy)
		else if (object1.activeInHierarchy == false)
		{
            //then: set object 1 to active, and set object 2 to not active
			object1.gameObject.SetActive(true);
			                 
            object2.gameObject.SetActive(false);

		}

	}// end - ToggleObjects()


	// this method triggers when pressing on the eye button
	// on the Easter Egg game board
	public void EyeButtonHit()
	{
		// trigger the ToggleObjects method
		ToggleObjects();

	}// end - EyeButtonHit()
}
