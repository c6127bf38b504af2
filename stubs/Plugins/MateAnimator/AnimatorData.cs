// Stand-in for the animator plug-in (MateAnimator, namespace MateAnimatorExt): a plain holder of
// the takes set on it. Playing a take that it holds runs for the take's length on the engine's
// frames (Update, Time.deltaTime times animScale), then clears isPlaying and calls takeCompleteCallback; the
// tracks and keys of a take are not animated.
using System.Collections.Generic;
using UnityEngine;

namespace MateAnimatorExt
{
    public class AnimatorData : MonoBehaviour
    {
        public delegate void OnTake(AnimatorData anim, AMTakeData take);

        /// <summary>The takes this animator can play.</summary>
        public List<AMTakeData> takes = new List<AMTakeData>();

        /// <summary>Called when a take that does not loop reaches its end.</summary>
        public OnTake takeCompleteCallback;

        public AMSequence currentPlayingSequence { get; private set; }

        /// <summary>Playback speed: the seconds of a take run this many times as fast.</summary>
        public float animScale = 1f;

        public bool isPlaying
        {
            get { return currentPlayingSequence != null && currentPlayingSequence.isPlaying; }
        }

        public bool TakeExists(string takeName)
        {
            return GetTake(takeName) != null;
        }

        public void Play(string takeName, bool loop = false)
        {
            PlayAtTime(takeName, 0f, loop);
        }

        /// <summary>Plays the take at the given index of takes.</summary>
        public void Play(int takeIndex, bool loop = false)
        {
            if (takeIndex >= 0 && takeIndex < takes.Count && takes[takeIndex] != null)
            {
                PlayAtTime(takes[takeIndex].name, 0f, loop);
            }
        }

        public void PlayAtFrame(string takeName, float frame, bool loop = false)
        {
            var take = GetTake(takeName);
            if (take != null)
            {
                PlayAtTime(takeName, frame / take.frameRate, loop);
            }
        }

        /// <summary>Plays the named take from the given second; an unknown take is reported and not played.</summary>
        public void PlayAtTime(string takeName, float time = 0f, bool loop = false)
        {
            var take = GetTake(takeName);
            if (take == null)
            {
                Debug.LogError("AnimatorData: take '" + takeName + "' does not exist");
                return;
            }
            currentPlayingSequence = new AMSequence(take) { elapsed = time, loop = loop, isPlaying = true };
        }

        public void Stop()
        {
            if (currentPlayingSequence != null)
            {
                currentPlayingSequence.isPlaying = false;
            }
        }

        AMTakeData GetTake(string takeName)
        {
            return takes.Find(take => take != null && take.name == takeName);
        }

        void Update()
        {
            var sequence = currentPlayingSequence;
            if (sequence == null || !sequence.isPlaying)
            {
                return;
            }
            sequence.elapsed += Time.deltaTime * animScale;
            if (sequence.elapsed < sequence.duration)
            {
                return;
            }
            if (sequence.loop && sequence.duration > 0f)
            {
                sequence.elapsed %= sequence.duration;
                return;
            }
            sequence.elapsed = sequence.duration;
            sequence.isPlaying = false;
            if (takeCompleteCallback != null)
            {
                takeCompleteCallback(this, sequence.take);
            }
        }
    }

    /// <summary>A named take: its length is numFrames at frameRate frames a second.</summary>
    public class AMTakeData
    {
        public string name;
        public int frameRate = 24;
        public int numFrames = 1440;
    }

    /// <summary>One playing of a take.</summary>
    public class AMSequence
    {
        public AMSequence(AMTakeData take)
        {
            this.take = take;
        }

        public AMTakeData take { get; private set; }

        public float duration
        {
            get { return take.frameRate > 0 ? (float)take.numFrames / take.frameRate : 0f; }
        }

        internal float elapsed;
        internal bool loop;
        internal bool isPlaying;
    }

    /// <summary>A key of a track; the game only passes it on.</summary>
    public class AMKey
    {
    }

    /// <summary>A track of a take, placed on a child of the animator.</summary>
    public class AMTrack : MonoBehaviour
    {
    }
}
