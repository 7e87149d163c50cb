/*
 * Checks connected joysticks every second and shows one child object per reported controller slot.
 * The name at index i activates child i + 1, and child 0 is never changed. Example: names ["",
 * "Pad"] show only child 2 and give connectedJoysticks ["Pad"].
 */
using System.Collections.Generic;
using UnityEngine;

public class JoystickManager : MonoBehaviour {

    public List<string> connectedJoysticks;

	private void Start () {
        StartCoroutine ("CheckForJoysticks");
	}

    System.Collections.IEnumerator CheckForJoysticks () {
        while (true) {

            string[] listOfControllers = Input.GetJoystickNames ();

            // Rebuilt each pass, so unplugged controllers drop out of the list.
            connectedJoysticks = new List<string>();

            // All slot children are hidden first, so only controllers still reported get shown
            // again.
            for (int i = 1; i < transform.childCount; i++) {

                transform.GetChild(i).gameObject.SetActive (false);
            }

            for (int i = 0; i < listOfControllers.Length; i++) {

                // Verificar se ele é um controle válido
                if (!string.IsNullOrEmpty (listOfControllers[i])) {

                    // The object needs one more child than the number of reported slots, or
                    // GetChild fails here.
                    transform.GetChild(i + 1).gameObject.SetActive (true);

                    connectedJoysticks.Add (listOfControllers[i]);
                }
            }

            yield return gameTime.WaitForSeconds (1);
        }
    }
}
