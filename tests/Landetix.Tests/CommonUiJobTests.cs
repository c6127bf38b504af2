using System.Reflection;
using Landetix.GameComponent.Hud;
using Landetix.GameComponent.InformationBarContents;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The common UI's main jobs: the HUD's information bar.
    [Collection("Engine loop")]
    public class CommonUiJobTests
    {
        private static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += 0.1f) PlayerLoop.Step(0.1f);
        }

        [Fact]
        public void InformationBarSlidesInWithTheTopContentsBannerAndOutOnceTheContentIsDone()
        {
            PlayerLoop.Reset();
            var go = new GameObject("CityInformationBar");
            go.SetActive(false);
            var bar = go.AddComponent<CityInformationBar>();
            var slide = go.AddComponent<TweenPosition>();
            slide.enabled = false;
            slide.from = new Vector3(0f, -50f, 0f);
            slide.duration = 0.5f;
            slide.AddOnFinished(bar.OnMotionTweenFinished);
            var glow = new GameObject("Glow").AddComponent<TweenAlpha>();
            var label = new GameObject("Label").AddComponent<UILabel>();
            foreach (var field in new (string, object)[] { ("slideInTween", slide), ("glowAlphaTween", glow), ("informationLabel", label) })
                typeof(CityInformationBar).GetField(field.Item1, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(bar, field.Item2);
            go.SetActive(true);

            // The way the pvp scene drives it through the footer: its own content only.
            bar.ResetAllContents(true);
            bar.RemoveAllContents();
            bar.AddContent(70, new PvpOpponentsUpdated("New opponents"));
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);

            Run(1.8f);
            Assert.Equal("New opponents", label.text);
            Assert.Equal(Vector3.zero, go.transform.localPosition);

            // The content shows for three seconds, then the next poll slides the bar out.
            Run(4f);
            Assert.Equal(new Vector3(0f, -50f, 0f), go.transform.localPosition);
        }
    }
}
