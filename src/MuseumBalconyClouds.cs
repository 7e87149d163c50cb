/*
 * Tints a cloud sprite for the current stage of day and, polling every 2–3 s, fades it toward the
 * new stage's color when the stage changes. Morning and evening share eveningColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class MuseumBalconyClouds : MonoBehaviour
{
	public Color dayColor;
	public Color eveningColor;
	public Color nightColor;
	private SpriteRenderer mySpriteRenderer;

	IEnumerator Start()
    {
		mySpriteRenderer = GetComponent<SpriteRenderer>();

        // A stage matching none of the four checks leaves the sprite's existing color.
        DayStages currentDayStage = Helpers.instance.GetCurrentDayStage();
		if(currentDayStage == DayStages.Night) {
			mySpriteRenderer.color = nightColor;
        } 
		if(currentDayStage == DayStages.Evening) {
			mySpriteRenderer.color = eveningColor;
        } 
		if(currentDayStage == DayStages.Morning) {
			mySpriteRenderer.color = eveningColor;
        } 
		if(currentDayStage == DayStages.Day) {
			mySpriteRenderer.color = dayColor;
        }

		while(true) {

			yield return gameTime.WaitForSeconds(2f + Random.value);

			if(Helpers.instance.GetCurrentDayStage() != currentDayStage) {

				currentDayStage = Helpers.instance.GetCurrentDayStage();

				// White is the target only when the new stage matches none of the checks.
				Color targetColor = Color.white;
				Color currentColor = mySpriteRenderer.color;
				// Every 0.2 s, r and g move 0.005, b moves 0.01 and a moves 0.015. For example,
				// red dropping from 1 to 0.5 takes 100 steps, or 20 s, with no stage checks during
				// the fade.
				float speed = 0.005f;

				if(currentDayStage == DayStages.Night) {
					targetColor = nightColor;
				} 
				if(currentDayStage == DayStages.Evening) {
					targetColor = eveningColor;
				} 
				if(currentDayStage == DayStages.Morning) {
					targetColor = eveningColor;
				} 
				if(currentDayStage == DayStages.Day) {
					targetColor = dayColor;
				}

				while(currentColor != targetColor) {

						currentColor.r = Mathf.MoveTowards(currentColor.r, targetColor.r, speed);
		 			 	currentColor.g = Mathf.MoveTowards(currentColor.g, targetColor.g, speed);
						currentColor.b = Mathf.MoveTowards(currentColor.b, targetColor.b, speed*2);
						currentColor.a = Mathf.MoveTowards(currentColor.a, targetColor.a, speed*3);

						mySpriteRenderer.color = currentColor;

						yield return gameTime.WaitForSeconds(.2f);
				}

				// The final assignment makes the sprite end exactly on the target color.
				mySpriteRenderer.color = targetColor;

			}
		}
    }
}
