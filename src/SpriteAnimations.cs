using UnityEngine;
using UnityEngine.Events;

public class SpriteAnimations : MonoBehaviour {
    //Name of the Animation
    //Spritesheet that belongs to that name
    //The time that pass from one frame to another
    [System.Serializable]
	public class SpriteAnimationObject {
		public string animationName;
		public Sprite[] sprites;
		/// <summary>
		/// Holds one time in seconds per sprite, and it must be at least as long as sprites, or
		/// playback reads past its end.
		/// </summary>
		public float[] frameTimes;
		/// <summary>
		/// Runs after the animation's last loop, but only when it was played with maxLoops of 0 or
		/// more.
		/// </summary>
		public AnimationFinishObject nextAnimation;
		public AnimationFrameEvent[] myFrameEvents;
	}

    //The animation that will play after the animation with the same name ended
    [System.Serializable]
	public class AnimationFinishObject {
		public string animationName;
        /// <summary>
        /// A negative value loops the follow-up forever.
        /// </summary>
        public int maxLoops = 1;
        public int startingFrame;
        public float speed = 1.0f;
        public bool timeIndependent;
		public UnityEvent animationFinishEvent;
	}

    //Basic frame Event class
    [System.Serializable]
    public class AnimationFrameEvent {
        /// <summary>
        /// Index into sprites, starting at 0; the event fires each time that frame is shown, once
        /// per loop.
        /// </summary>
        public int frameNumber;
        public UnityEvent myEvent;
    }

    //Returns the specified animation
    public SpriteAnimationObject GetAnimation(string animationName){
		foreach (SpriteAnimationObject thisAnimation in animationList) {
			if (thisAnimation.animationName == animationName) {
				// When names repeat, the first match wins.
				return thisAnimation;
			}
		}
		return null;
	}

	//Animation class
	public SpriteAnimationObject[] animationList;
}
