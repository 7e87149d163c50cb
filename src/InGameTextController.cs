/*
 * Shows floating text and per-player gain counters. ShowText sets up a pooled text object with its
 * layer, outline colour, scale-in tween, position, HUD sorting, upward motion, colours and
 * lifetime, and then activates it. CompareTextList pushes earlier visible texts within 1 unit
 * upward and records the new one. ShowGain adds to a player's total while that player's counter is
 * visible and restarts it otherwise, then writes signed text and reactivates the counter.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGameTextController : PseudoSingleton<InGameTextController>
{
	public ObjectPool inGameTextPool;

	public GameObject player1ValueObject;
	public GameObject player2ValueObject;

	float player1Gain;
	float player2Gain;

	/// <summary>
	/// CompareTextList appends entries here, and inactive entries are skipped when comparing.
	/// </summary>
	List<Transform> activeTexts = new List<Transform>();

	public void ShowText(string text, Vector3 position, float duration = 1.0f, ColorNames color = ColorNames.White, float colorSpeed = 0, float movementSpeed = 1, bool changeTextPos = true, ColorNames color2 = ColorNames.White, float scale = 1, ColorNames outlineColor = ColorNames.Black)
    {
        GameObject end = inGameTextPool.activateObject(false);

        end.layer = 5;
		end.transform.GetChild (0).gameObject.layer = 5;
		end.transform.GetChild (0).GetComponent<TextMesh> ().color = PseudoSingleton<Helpers>.instance.GetColor (outlineColor);

        // Turning TweenScale off and on restarts the tween on the reused pool object.
        end.GetComponent<TweenScale>().enabled = false;
        end.GetComponent<TweenScale>().enabled = true;

		end.GetComponent<TweenScale> ().easing = DG.Tweening.Ease.OutBack;
		end.GetComponent<TweenScale> ().duration = 0.4f;
		// The text scales from zero height to 0.14 * scale on every axis over 0.4 seconds, so a
		// scale of 2 ends at 0.28.
		end.GetComponent<TweenScale> ().from = new Vector3 (0.14f * scale, 0, 0.14f * scale);
		end.GetComponent<TweenScale> ().to = new Vector3 (0.14f * scale, 0.14f * scale, 0.14f * scale);

        end.transform.position = position;

		if (changeTextPos) {
			CompareTextList (end.transform);

			// Texts longer than 3 characters run the check twice, so nearby texts rise 0.5 units
			// and the new text is listed twice.
			if (text.Length > 3) { 
				CompareTextList (end.transform);
			}
		}

        end.GetComponent<Renderer>().sortingLayerName = "HUD";
		end.GetComponent<Move> ().timeScaleIndependent = true;
        end.GetComponent<Move>().movement = Vector3.up * movementSpeed;

		ColorAnimation myColorAnimation = end.GetComponent<ColorAnimation>();
		myColorAnimation.myColors[0].currentColor = PseudoSingleton<Helpers>.instance.GetColor(color);
		myColorAnimation.myColors[1].currentColor = PseudoSingleton<Helpers>.instance.GetColor(color2);

		end.GetComponent<TextMesh> ().color = myColorAnimation.myColors[0].currentColor;

		myColorAnimation.enabled = false;

		// The colour animation runs only when colorSpeed is nonzero, and otherwise the text keeps
		// its first colour.
		if (colorSpeed !=  0)
		{
			myColorAnimation.enabled = true;
			myColorAnimation.myColors[0].time = colorSpeed;
			myColorAnimation.myColors[1].time = colorSpeed;
		}

        end.GetComponent<DisableAfter>().time = duration;

        end.GetComponent<ApplyOutlineText>().ApplyText(text);

        end.SetActive(true);

    }

	public void CompareTextList(Transform targetText)
	{
		foreach(Transform textInList in activeTexts)
		{
			if (textInList.gameObject.activeSelf) {
				if (Vector3.Distance (textInList.position, targetText.position) < 1) {				
					textInList.position += Vector3.up * 0.25f;
				}
			}
			
		}

		activeTexts.Add (targetText);
	}

	public void ShowGain(float value, int playerNum, bool changeToHud = false)
	{
		GameObject valueObject = null;
		float valueToShow = 0;

		if (playerNum == 0) {
			valueObject = player1ValueObject;
			// While the counter is still visible, gains add up, so +5 and then +3 reads "+8". When
			// the counter is hidden, the total restarts at value.
			if (valueObject.activeInHierarchy) {
				player1Gain += value;
			}
			else {
				player1Gain = value;
			}

			valueToShow = player1Gain;
		}

		if (playerNum == 1) {
			valueObject = player2ValueObject;
			if (valueObject.activeInHierarchy) {
				player2Gain += value;
			}
			else {
				player2Gain = value;
			}

			valueToShow = player2Gain;
		}
		// Positive totals get "+", and zero or negative totals get "-" in front of the absolute
		// value, so -4 shows "-4".
		if (valueToShow > 0) {
			valueObject.GetComponent<TextMesh> ().text = "+" + valueToShow.ToString();
		} 
		else 
		{
			valueObject.GetComponent<TextMesh> ().text = "-" + Mathf.Abs(valueToShow).ToString();	
		}

		valueObject.transform.position = PseudoSingleton<PlayersManager>.instance.players[playerNum].myCharacter.myPhysics.GetCharacterFootPosition() + Vector3.up * 1.5f;

		if (changeToHud) {
			// In HUD mode the counter moves to 0.5 units above the camera and 5 units in front of
			// it.
			valueObject.transform.position = PseudoSingleton<CameraSystem>.instance.transform.position + Vector3.up * 0.5f + Vector3.forward * 5;
			valueObject.gameObject.layer = 5;
		} else {
			valueObject.gameObject.layer = 0;
		}

		valueObject.GetComponent<Renderer >().sortingLayerName = "HUD";

		valueObject.GetComponent<ApplyOutlineText>().ApplyText(valueObject.GetComponent<TextMesh>().text);

		// Deactivating and reactivating makes the counter's OnEnable behaviour start over even if
		// it was already active.
		valueObject.SetActive (false);
		valueObject.SetActive (true);
	}

}
