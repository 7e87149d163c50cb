// Stands in for the post-processing stack v1 (UnityEngine.PostProcessing): behaviour, profile and the models src/ uses; values are kept, nothing is drawn.
using System;

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public DepthOfFieldModel depthOfField = new DepthOfFieldModel();
        public BloomModel bloom = new BloomModel();
        public ColorGradingModel colorGrading = new ColorGradingModel();
    }

    [Serializable]
    public abstract class PostProcessingModel
    {
        public bool enabled;
    }

    [Serializable]
    public class DepthOfFieldModel : PostProcessingModel
    {
        [Serializable]
        public struct Settings
        {
            /// <summary>
            /// Only focus distance is kept; the real settings also hold aperture, focal length and
            /// kernel size.
            /// </summary>
            public float focusDistance;
        }

        public Settings settings;
    }

    /// <summary>
    /// Has no settings here, only the enabled flag.
    /// </summary>
    [Serializable]
    public class BloomModel : PostProcessingModel
    {
    }

    [Serializable]
    public class ColorGradingModel : PostProcessingModel
    {
        [Serializable]
        public struct BasicSettings
        {
            public float postExposure, temperature, tint, hueShift, saturation, contrast;
        }

        [Serializable]
        public struct ChannelMixerSettings
        {
            public Vector3 red, green, blue;
        }

        [Serializable]
        public struct Settings
        {
            public BasicSettings basic;
            public ChannelMixerSettings channelMixer;
        }

        public Settings settings;
    }
}
