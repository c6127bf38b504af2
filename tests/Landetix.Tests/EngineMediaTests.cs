/*
 * Tests run an Animation clip to its end under the frame-stepped loop and evaluate a cubic Bezier
 * curve at its ends and its midpoint.
 */
using Landetix.GameComponent.Battle;
using Landetix.Library;
using Assert = Xunit.Assert;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The game's helpers over the engine stand-in's animation clock and vector maths.
    [Collection("Engine loop")]
    public class EngineMediaTests
    {
        [Fact]
        public void PlayWithCallbackCallsBackWhenTheClipEnds()
        {
            PlayerLoop.Reset();
            var go = new GameObject("Dialog");
            var host = go.AddComponent<BattleBGClearColor>();
            var animation = go.AddComponent<Animation>();
            animation.AddClip(new AnimationClip { name = "Open", length = 0.5f, wrapMode = WrapMode.Once }, "Open");
            int finished = 0;

            host.StartCoroutine(animation.PlayWithCallback("Open", () => finished++));

            // 1/30 s a frame: the clip is still playing after 14 frames and has ended by the 16th.
            for (int i = 0; i < 14; i++) PlayerLoop.Step();
            // Fourteen frames is about 0.467 s, short of the 0.5 s clip.
            Assert.Equal(0, finished);
            Assert.True(animation.IsPlaying("Open"));
            // Fifteen frames is exactly 0.5 s, the clip's length, so the callback is only checked
            // after the sixteenth, at about 0.533 s.
            PlayerLoop.Step();
            PlayerLoop.Step();
            Assert.Equal(1, finished);
            Assert.False(animation.isPlaying);
        }

        [Fact]
        public void BezierCurvePassesThroughItsEndsAndWeighsTheControlPoints()
        {
            var curve = new BezierCurve(new Vector3(0f, 0f, 0f), new Vector3(0f, 4f, 0f), new Vector3(8f, 4f, 0f), new Vector3(8f, 0f, 2f));

            Assert.Equal(new Vector3(0f, 0f, 0f), curve.GetPointAtTime(0f));
            Assert.Equal(new Vector3(8f, 0f, 2f), curve.GetPointAtTime(1f));
            // Weights 0.125, 0.375, 0.375, 0.125 at t = 0.5.
            Vector3 mid = curve.GetPointAtTime(0.5f);
            // Traced: x = 0.375·8 + 0.125·8 = 4, y = 0.375·4 + 0.375·4 = 3, z = 0.125·2 = 0.25,
            // each checked to four decimal places.
            Assert.Equal(4f, mid.x, 4);
            Assert.Equal(3f, mid.y, 4);
            Assert.Equal(0.25f, mid.z, 4);
        }
    }
}
