// Stands in for SmoothMoves 2D bone animation: holds clip list and per-clip states as plain values, plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace SmoothMoves
{
    public class AnimationClipSM_Lite
    {
        public string animationName;
    }

    public class BoneAnimation : MonoBehaviour
    {
        public List<AnimationClipSM_Lite> mAnimationClips = new List<AnimationClipSM_Lite>();
        public AnimationClip clip;
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState { name = name };
                return state;
            }
        }

        /// <summary>
        /// Always false, even right after Play, whereas SmoothMoves reports a playing clip as
        /// playing.
        /// </summary>
        public bool IsPlaying(string name) { return false; }
        public void Play(string name, PlayMode mode = PlayMode.StopSameLayer) { }
        public void Stop(string name = null) { }
        public void CrossFade(string name, float fadeLength) { }
        public void SwapMaterial(Material original, Material swap) { }
    }
}
