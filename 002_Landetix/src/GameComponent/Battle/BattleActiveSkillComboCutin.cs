/*
 * Shows the combo cut-in for an active-skill chain. Play fills the letter row, clan label and
 * mark, character bust-ups and the side's lightning particle from an ActiveSkillComboInfo, then
 * runs the attached Animation in a coroutine and hides the object when it ends. Initialize must
 * run before the first Play, because it creates the clan mark instance that SetClan dereferences.
 * Letter, bust-up and clan widgets keep their content between plays, so each Set step either
 * overwrites them or hides them. The sound event name chosen in SetParam is kept in a field and
 * read later by PlayComboCutinSE.
 */
namespace Landetix.GameComponent.Battle
{

    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using Landetix.GameComponent.Common.UI;
    using Landetix.Model.Battle;
    using Debug = global::Debug;

    public class BattleActiveSkillComboCutin : GameBehaviour
    {
        /// <summary>
        /// Slot count for the letter row: up to two attribute letters, one count letter and up to
        /// two combo letters, so 2 + 1 + 2 fills all five.
        /// </summary>
        private const int MaxLetterCount = 5;
        [SerializeField]
        private UIGrid lettersGrid;
        [SerializeField]
        private List<PawnAttributeParam> attributeParams = new List<PawnAttributeParam>();
        [SerializeField]
        private BattleCutinLetter[] letters = new BattleCutinLetter[MaxLetterCount];
        [SerializeField]
        private string[] ComboLetters = new string[2];
        /// <summary>
        /// Indexed by combo count minus two, clamped to the last entry; with two entries a count of
        /// 2 picks [0] and any count of 3 or more picks [1].
        /// </summary>
        [SerializeField]
        private string[] CountLetters = new string[0];

        /// <summary>
        /// Clan id whose label is shown without clanPostFix.
        /// </summary>
        private const int NoSuffixClanId = 1;
        [SerializeField]
        private UILabel clanLabel;
        [SerializeField]
        private string clanPostFix = string.Empty;
        [SerializeField]
        private ClanMark clanMarkPrefab;
        [SerializeField]
        private UIWidget clanMarkRoot;
        [SerializeField]
        private int clanMarkDepthOffsetFromRoot;
        [SerializeField]
        private int clanMarkSize;
        /// <summary>
        /// Created once by InitializeClanMark and reused by every later Play.
        /// </summary>
        private ClanMark clanMarkInstance;

        private const int MaxCharaCount = 3;
        [SerializeField]
        private UIGrid charaGrid;
        [SerializeField]
        private BattleCharaBustup[] bustUps = new BattleCharaBustup[MaxCharaCount];

        [SerializeField]
        private List<SideParam> sideParams = new List<SideParam>();
        [SerializeField]
        private BattleUIParticlePlayer lightningParticlePlayer;

        [SerializeField]
        private Animation __cachedAnimation;
        /// <summary>
        /// Falls back to GetComponent when the serialized reference is empty and keeps the result;
        /// Play treats a null result as nothing to show.
        /// </summary>
        private Animation cachedAnimation
        {
            get
            {
                if (__cachedAnimation == null)
                {
                    __cachedAnimation = gameObject.GetComponent<Animation>();
                }

                return __cachedAnimation;
            }
        }

        private string comboCutinSeEventName = string.Empty;

        public void Initialize()
        {
            InitializeClanMark();
        }

        /// <summary>
        /// Adds the mark under clanMarkRoot, sets every widget in it to a clanMarkSize square, then
        /// shifts all widget depths by one amount so the lowest-depth widget lands at root depth
        /// plus clanMarkDepthOffsetFromRoot and the rest keep their relative order. Example: root
        /// depth 10, lowest child depth 2 and offset 1 give a difference of 8, each depth grows by
        /// 9, and the lowest becomes 11. A second call returns early, so depths are shifted only
        /// once.
        /// </summary>
        private void InitializeClanMark()
        {
            if (clanMarkInstance != null)
            {
                return;
            }

            var instance = NGUITools.AddChild(clanMarkRoot.gameObject, clanMarkPrefab.gameObject);
            clanMarkInstance = instance.GetComponent<ClanMark>();

            UIWidget parentWidget = null;
            // Passing true includes inactive children, so hidden parts of the mark are resized and
            // re-layered too.
            var widgets = instance.GetComponentsInChildren<UIWidget>(true);
            foreach (var widget in widgets)
            {
                widget.width = clanMarkSize;
                widget.height = clanMarkSize;

                if (parentWidget == null)
                {
                    parentWidget = widget;
                }
                else if (parentWidget.depth > widget.depth)
                {
                    parentWidget = widget;
                }
            }

            if (parentWidget != null)
            {
                var differenceFromRootDepth = clanMarkRoot.depth - parentWidget.depth;
                foreach (var widget in widgets)
                {
                    widget.depth += differenceFromRootDepth + clanMarkDepthOffsetFromRoot;
                }
            }
        }

        /// <summary>
        /// With no Animation or a null comboInfo, onFinish is still called at once so the caller's
        /// sequence goes on, and the object is hidden. Otherwise every parameter is set before
        /// activation, so the first visible frame already shows them.
        /// </summary>
        public void Play(ActiveSkillComboInfo comboInfo, System.Action onFinish = null)
        {
            if (cachedAnimation == null || comboInfo == null)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                gameObject.SetActive(false);
                return;
            }
            SetParam(comboInfo);
            gameObject.SetActive(true);

            StartCoroutine(PlaySub(onFinish));
        }

        private void SetParam(ActiveSkillComboInfo comboInfo)
        {
            SetLetter(comboInfo);
            SetClan(comboInfo);
            SetCharacters(comboInfo);
            SetSideParam(comboInfo);
            // Only a count of exactly 2 picks the double event; 3 and any other count pick the
            // triple event.
            comboCutinSeEventName = comboInfo.comboCount == 2 ? "DoubleLinkCutin" : "TripleLinkCutin";
        }

        private void SetSideParam(ActiveSkillComboInfo comboInfo)
        {
            // When no entry matches the side, the particle name from an earlier play stays in
            // place.
            var sideParam = sideParams.Find(x => x.side == comboInfo.side);
            if (sideParam == null)
            {
                Debug.LogError(string.Format("failed to Find SideParam of Side[{0}]", comboInfo.side));
                return;
            }

            if (lightningParticlePlayer != null)
            {
                lightningParticlePlayer.ParticleName = sideParam.lightningParticleName;
            }
        }

        /// <summary>
        /// Fills bust-ups in the order of comboCharaIds and hides the rest; ids past the array
        /// length are dropped with an error. A negative id still shows its slot but keeps the image
        /// it had. Example: ids [5, -1] with three slots set slot 0 to character 5, show slot 1
        /// unchanged and hide slot 2.
        /// </summary>
        private void SetCharacters(ActiveSkillComboInfo comboInfo)
        {
            var index = 0;
            foreach (var id in comboInfo.comboCharaIds)
            {
                if (index >= bustUps.Length)
                {
                    Debug.LogError("charaIndex is over bustUps.Length");
                    break;
                }

                if (id >= 0)
                {
                    bustUps[index].SetCharaImage(id);
                }
                bustUps[index].gameObject.SetActive(true);
                ++index;
            }
            for (int i = Mathf.Max(0, index); i < bustUps.Length; ++i)
            {
                bustUps[i].gameObject.SetActive(false);
            }
            // Asks the grid to lay out its children again now that the active set has changed.
            charaGrid.repositionNow = true;
        }

        /// <summary>
        /// Clears the label and hides the mark when the combo is not clan-based. Otherwise the
        /// label gets clanPostFix unless clanId equals NoSuffixClanId. A negative clanId shows the
        /// mark without setting its image, so it keeps the previous clan's image.
        /// </summary>
        private void SetClan(ActiveSkillComboInfo comboInfo)
        {
            if (comboInfo.IsComboClan == false)
            {
                this.clanLabel.text = string.Empty;
                clanMarkInstance.gameObject.SetActive(false);
            }
            else
            {
                if (comboInfo.clanId == NoSuffixClanId)
                {
                    this.clanLabel.text = comboInfo.clanName;
                }
                else
                {
                    this.clanLabel.text = comboInfo.clanName + clanPostFix;
                }

                if (comboInfo.clanId >= 0)
                {
                    clanMarkInstance.SetClanMarkByClanID((uint)comboInfo.clanId);
                    // Recolors every widget of the mark black, inactive ones included, after the
                    // mark image is set.
                    var widgets = clanMarkInstance.GetComponentsInChildren<UIWidget>(true);
                    foreach (var widget in widgets)
                    {
                        widget.color = Color.black;
                    }
                }

                clanMarkInstance.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Lays out attribute text, then one count letter, then the combo letters, all with the
        /// attribute's gradient. Example: two text entries and comboCount 3 put the text in slots 0
        /// and 1, CountLetters[1] in slot 2 and ComboLetters in slots 3 and 4, so all five stay
        /// active. With one text entry the count letter moves to slot 1 and slot 4 is hidden. A
        /// missing attribute entry returns before any slot changes.
        /// </summary>
        private void SetLetter(ActiveSkillComboInfo comboInfo)
        {
            var targetParam = attributeParams.Find(x => x.pawnAttr == comboInfo.attribute);
            if (targetParam == null)
            {
                Debug.LogError(string.Format("failed to find PawnAttributeParam of [{0}]", comboInfo.attribute));
                return;
            }

            // At most two attribute letters fit before the count letter.
            var textLength = Mathf.Min(targetParam.text.Length, 2);
            for (int i = 0; i < textLength; ++i)
            {
                letters[i].Text = targetParam.text[i].ToString();
            }

            var afterTextIndex = textLength;
            {
                var lastLetterIndex = CountLetters.Length - 1;
                var comboCountLetterIndex = Mathf.Clamp(comboInfo.comboCount - 2, 0, lastLetterIndex);
                var comboCountLetter = CountLetters[comboCountLetterIndex];
                letters[afterTextIndex].Text = comboCountLetter;
            }

            var afterComboLetterCount = Mathf.Min(ComboLetters.Length, 2);
            for (int i = 0; i < afterComboLetterCount; ++i)
            {
                // Combo letters start one slot after the count letter.
                var letterIndex = afterTextIndex + i + 1;
                letters[letterIndex].Text = ComboLetters[i].ToString();
            }

            // Number of slots written above; every slot after it is hidden.
            var siblingLetterCount = textLength + 1 + afterComboLetterCount;
            for (int i = 0; i < siblingLetterCount; ++i)
            {
                letters[i].GradientTop = targetParam.UpperFontColor;
                letters[i].GradientBottom = targetParam.LowerFontColor;
                letters[i].gameObject.SetActive(true);
            }
            for (var i = siblingLetterCount; i < MaxLetterCount; ++i)
            {
                letters[i].gameObject.SetActive(false);
            }
            lettersGrid.repositionNow = true;
        }

        /// <summary>
        /// Polls tap speed-up each frame until it reports true, then stops checking. After the
        /// animation ends the object is hidden before onFinish runs, the reverse of the early-exit
        /// order in Play. Deactivation stops the coroutine only at its next yield, so onFinish
        /// still runs.
        /// </summary>
        private IEnumerator PlaySub(System.Action onFinish = null)
        {
            var isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(cachedAnimation);
            cachedAnimation.Play();
            while (cachedAnimation.isPlaying)
            {
                if (!isTapSpeedUpped)
                {
                    var nextIsTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(cachedAnimation);
                    isTapSpeedUpped = nextIsTapSpeedUpped;
                }
                yield return null;
            }
            gameObject.SetActive(false);
            if (onFinish != null)
            {
                onFinish();
            }
            yield break;
        }

        /// <summary>
        /// Shows the particle whose name SetSideParam set for this play's side.
        /// </summary>
        private void ShowLightning()
        {
            if (lightningParticlePlayer != null)
            {
                lightningParticlePlayer.Show(true);
            }
        }

        /// <summary>
        /// Plays the event name stored by SetParam; before the first Play the name is empty, so
        /// only an error is logged.
        /// </summary>
        private void PlayComboCutinSE()
        {
            if (string.IsNullOrEmpty(comboCutinSeEventName))
            {
                Debug.LogError("comboCutinSeEventName is null or empty");
                return;
            }

            BattleSoundUtil.PlaySE("BattleUISE", comboCutinSeEventName);
        }

        /// <summary>
        /// Maps an attribute to its letter text and to the top and bottom gradient colors used for
        /// every active letter slot.
        /// </summary>
        [System.Serializable]
        private class PawnAttributeParam
        {
            public PawnAttribute pawnAttr;
            public string[] text = new string[0];
            public Color UpperFontColor = Color.white;
            public Color LowerFontColor = Color.black;
        }

        /// <summary>
        /// Maps a battle side to the lightning particle name that SetSideParam applies.
        /// </summary>
        [System.Serializable]
        private class SideParam
        {
            public Side side;
            public string lightningParticleName = string.Empty;
        }
    }
}
