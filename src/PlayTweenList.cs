/*
 * Applies one entry of an inspector-set list of tween settings to this object's tween components
 * and starts it. ApplyTweenSettings copies the timing fields into the BaseTween, then feeds from
 * and to into the first of TweenPosition, TweenScale or TweenRotation that it finds and plays that
 * tween. At most one of the three tweens runs per call, checked in that order.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class PlayTweenList : MonoBehaviour {

    [System.Serializable]
    public class CustomTweenSettings {
		public string tweenName;
		public Ease easing = Ease.Linear;
		public float delay = 0;
		public float duration = 1;
		/// <summary>
		/// With the default of -1 together with Yoyo, the tween moves back and forth.
		/// </summary>
		public int loopTimes = -1;
        public LoopType loopType = LoopType.Yoyo;
		public bool timeIndependent = false;
		/// <summary>
		/// Used for position, scale and rotation alike: when false, the start value is read from
		/// the object's current transform.
		/// </summary>
		public bool overwriteObjectPosition = false;
		public Vector3 from;
		public Vector3 to;
        public UnityEvent onCompleteEvent;
    }

	public CustomTweenSettings[] tweenSettingsList;

	public void ApplyTweenSettings(int tweenId){
		int i = 0;

		BaseTween smallest = GetComponent<BaseTween> ();

		// With i fixed at 0, this block runs whenever the list has at least one entry; tweenId
		// itself picks the settings.
		if (i < tweenSettingsList.Length) {

            CustomTweenSettings myTweenSettings = tweenSettingsList[tweenId];
            
            smallest.easing = myTweenSettings.easing;
            smallest.delay = myTweenSettings.delay;
            smallest.duration = myTweenSettings.duration;
            smallest.loopType = myTweenSettings.loopType;
            smallest.loopTimes = myTweenSettings.loopTimes;
            smallest.timeIndependent = myTweenSettings.timeIndependent;

            if (GetComponent<TweenPosition>() != null) {
                TweenPosition smallestTweenPosition = GetComponent<TweenPosition>();

                if (myTweenSettings.overwriteObjectPosition)
                    smallestTweenPosition.from = myTweenSettings.from;
                else
                    smallestTweenPosition.from = transform.localPosition;

                smallestTweenPosition.to = myTweenSettings.to;

                // Only the position tween gets the completion event; the scale and rotation
                // branches leave theirs as it was.
                smallestTweenPosition.onCompleteEvent = myTweenSettings.onCompleteEvent;

                smallestTweenPosition.PlayTween();
            }else if (GetComponent<TweenScale>() != null) {
                TweenScale smallestScale = GetComponent<TweenScale>();

                if (myTweenSettings.overwriteObjectPosition)
                    smallestScale.from = myTweenSettings.from;
                else
                    smallestScale.from = transform.localScale;

                smallestScale.to = myTweenSettings.to;
                
                smallestScale.PlayTween();
            }else if (GetComponent<TweenRotation>() != null) {
                TweenRotation smallestRotation = GetComponent<TweenRotation>();

                if (myTweenSettings.overwriteObjectPosition)
                    smallestRotation.from = myTweenSettings.from;
                else
                    smallestRotation.from = transform.localEulerAngles;
                
                smallestRotation.to = myTweenSettings.to;

                smallestRotation.PlayTween();
            }
		}
    }
    
    
}
