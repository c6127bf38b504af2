/*
 * Displays the selected PvP opponent: name, rating-class icon, rank, total max life, available
 * points and money, and one icon per character slot. Initialize clears the labels, hides the panel
 * and prepares the slot icons. Setup fills everything from an opponent and stores it for
 * CountUpAvailableMoney. CountUpAvailableMoney later animates the money from the amount without
 * the consecutive-win bonus up to the full amount while blending the label colour. The skill-gauge
 * and blink methods forward to every slot icon.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library;
using Landetix.Library.Resource;
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpSelectedOpponentController : GameBehaviour
    {
        [SerializeField]
        private UILabel userNameLabel;
        [SerializeField]
        private UISprite ratingClassSprite;
        [SerializeField]
        private UILabel rankLabel;
        [SerializeField]
        private UILabel lifeLabel;
        [SerializeField]
        private UILabel availablePointLabel;
        [SerializeField]
        private UILabel availableMoneyLabel;
        [SerializeField]
        private UINumber availableMoneyNumber;
        [SerializeField]
        private Color defaultAvailableMoneyNumberColor;
        [SerializeField]
        private Color bonusAvailableMoneyNumberColor;
        [SerializeField]
        private PvpCharacterIconController[] characterIconControllers;
        [SerializeField]
        private Shader characterImageShader;
        [SerializeField]
        private PvpConsecutiveWinCountMoneyBonusController consecutiveWinCountMoneyBonusController;

        private IPvpOpponent currentOpponent;

        /// <summary>
        /// Holds the oncomplete of the colour tween still running, kept so a new count-up can
        /// release the previous routine's wait before replacing it.
        /// </summary>
        private Action currentOnCompleteChangingColor;

        private bool _active;
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                gameObject.SetActive(value);
            }
        }

        private bool visible;
        /// <summary>
        /// Visible only changes the alpha of the AnimatedAlpha component on this object, which must
        /// be present; the object stays active.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                GetComponent<AnimatedAlpha>().alpha = value ? 1f : 0f;
            }
        }

        public void Initialize(IPvpUserStatus userStatus, IResourceCache resourceCache)
        {
            userNameLabel.text = string.Empty;
            ratingClassSprite.spriteName = null;
            rankLabel.text = string.Empty;
            lifeLabel.text = string.Empty;
            availablePointLabel.text = string.Empty;
            availableMoneyNumber.SetNumber(0, true, true);

            Visible = false;

            Array.ForEach(characterIconControllers, characterIconController =>
                characterIconController.Initialize(resourceCache, characterImageShader));

            consecutiveWinCountMoneyBonusController.Initialize(userStatus);
        }

        public void Setup(IPvpOpponent opponent, IPvpUserName userName, IPvpOpponentUserRating opponentUserRating, bool includeConsecutiveWinCountBonusMoney)
        {
            currentOpponent = opponent;

            userNameLabel.text = userName.Name;
            // A null grade clears the icon; otherwise the sprite name is PvpIconRank followed by
            // the grade text.
            ratingClassSprite.spriteName = ((opponentUserRating.ValueGrade == null)
                ? string.Empty : string.Format("PvpIconRank{0}", opponentUserRating.ValueGrade.ToString()));
            rankLabel.text = opponent.Rank.ToString().ConvertNarrowNumberToWideNumber();
            availablePointLabel.text = opponent.AvailablePoint.ToString();
            var availableMoney = currentOpponent.AvailableMoney;
            // Example with AvailableMoney 1200 and a bonus of 200: with the flag true the label
            // takes the bonus colour and shows 1200; with it false it keeps the default colour and
            // shows 1000. With no bonus both paths show the full amount in the default colour.
            if (includeConsecutiveWinCountBonusMoney && currentOpponent.ConsecutiveWinCountBonusMoney > 0)
            {
                availableMoneyLabel.color = bonusAvailableMoneyNumberColor;
            }
            else
            {
                availableMoneyLabel.color = defaultAvailableMoneyNumberColor;
                availableMoney -= currentOpponent.ConsecutiveWinCountBonusMoney;
            }
            availableMoneyNumber.SetNumber(availableMoney, true, true);

            // Sums max life as a uint. A character uses the EffectiveMaxLife of its
            // PvpSpecialFeature only when that component exists and holds a LevelMaxModel feature;
            // otherwise it uses its own EffectiveMaxLife.
            var totalMaxLife = 0U;
            opponent.Unit.Characters.ForEach(character =>
            {
                var pvpSpecialFeature = (character as PvpCharacter).gameObject.GetComponent<PvpSpecialFeature>();
                totalMaxLife += pvpSpecialFeature != null && 
                    pvpSpecialFeature.SpecialFeatureCharacter.GetSpecialFeature<Landetix.Model.SpecialFeature.Character.LevelMaxModel>() != null
                    ? pvpSpecialFeature.EffectiveMaxLife : character.EffectiveMaxLife;
            });
            lifeLabel.text = totalMaxLife.ToString();

            var characters = opponent.Unit;
            // Slot IDs are unique keys here; Dictionary.Add throws if two characters share one.
            var characterBySlotID = new System.Collections.Generic.Dictionary<byte, IPvpCharacter>();
            characters.Characters.ForEach(character => characterBySlotID.Add(character.SlotID, character));
            var disclosedSlots = new System.Collections.Generic.HashSet<byte>(opponent.DisclosedSlots);
            // Slot IDs are 1-based: icon controller i shows slot i + 1, so the third icon shows
            // slot 3. Empty slots get null, and disclosure is looked up per slot either way.
            for (int i = 0; i < characterIconControllers.Length; i++)
            {
                var characterIconController = characterIconControllers[i];
                if (characterBySlotID.ContainsKey((byte)(i + 1)))
                {
                    characterIconController.Setup(characterBySlotID[(byte)(i + 1)], disclosedSlots.Contains((byte)(i + 1)));
                }
                else
                {
                    characterIconController.Setup(null, disclosedSlots.Contains((byte)(i + 1)));
                }
            }

            consecutiveWinCountMoneyBonusController.UpdateBonusRate();
        }

        public void ShowSkillGaugeMaxEffect(IPvpOpponent opponent)
        {
            // Only icons whose 1-based slot is in SkillGaugeMaxSlots get the effect; the rest are
            // left as they are, which is why the handler calls HideSkillGaugeMaxEffect before
            // switching.
            var skillGaugeMaxSlots = new System.Collections.Generic.HashSet<byte>(opponent.SkillGaugeMaxSlots);
            for (int i = 0; i < characterIconControllers.Length; i++)
            {
                if (skillGaugeMaxSlots.Contains((byte)(i + 1)))
                {
                    var characterIconController = characterIconControllers[i];
                    characterIconController.ShowSkillGaugeMaxEffect();
                }
            }
        }

        public void HideSkillGaugeMaxEffect()
        {
            for (int i = 0; i < characterIconControllers.Length; i++)
            {
                var characterIconController = characterIconControllers[i];
                characterIconController.HideSkillGaugeMaxEffect();
            }
        }

        public void RestartSpecialFeatureBlinkAnimation()
        {
            for (int i = 0; i < characterIconControllers.Length; i++)
            {
                var characterIconController = characterIconControllers[i];
                characterIconController.RestartSpecialFeatureBlink();
            }
        }

        /// <summary>
        /// Runs as a coroutine on this object, so it stops if the object is deactivated. callback
        /// fires once both the number and the colour animations end, or at once when there is no
        /// bonus.
        /// </summary>
        public void CountUpAvailableMoney(float wait, Action callback)
        {
            StartCoroutine(CountUpAvailableMoneyRoutine(wait, callback));
        }

        private IEnumerator CountUpAvailableMoneyRoutine(float wait, Action callback)
        {
            // Stops a count-up still in progress. Its colour tween is destroyed, so its oncomplete
            // would never fire. Calling the saved callback by hand clears that routine's
            // isChangingColor and lets its wait loop finish.
            var lastOnCompleteChangingColor = currentOnCompleteChangingColor;
            currentOnCompleteChangingColor = null;

            var currentTween = gameObject.GetComponent<iTween>();
            if (currentTween != null)
            {
                Destroy(currentTween);
            }
            if (lastOnCompleteChangingColor != null)
            {
                lastOnCompleteChangingColor();
            }

            availableMoneyLabel.color = defaultAvailableMoneyNumberColor;

            // Without a bonus there is nothing to count, so the full amount is shown at once in
            // the default colour.
            if (currentOpponent.ConsecutiveWinCountBonusMoney == 0)
            {
                availableMoneyNumber.SetNumber(currentOpponent.AvailableMoney, true, true);
                if (callback != null)
                {
                    callback();
                }
                yield break;
            }

            // Starts at the amount without the bonus, e.g. 1000 of 1200, holds for wait seconds,
            // then counts to 1200.
            availableMoneyNumber.SetNumber(currentOpponent.AvailableMoney - currentOpponent.ConsecutiveWinCountBonusMoney, true, true);

            yield return new WaitForSeconds(wait);

            var isCounting = true;
            availableMoneyNumber.SetNumber(currentOpponent.AvailableMoney, false, false, () => isCounting = false);

            // val runs from 0 to 1 over the TimeToComplete the number reports, blending the label
            // linearly from the default to the bonus colour; at val 0.5 it is the mean of the two.
            Action<float> onUpdate = val =>
                availableMoneyLabel.color = defaultAvailableMoneyNumberColor * (1f - val) + bonusAvailableMoneyNumberColor * val;
            var isChangingColor = true;
            Action onComplete = () => isChangingColor = false;
            currentOnCompleteChangingColor = onComplete;
            var parameters = iTween.Hash("from", 0f, "to", 1f, "time", availableMoneyNumber.TimeToComplete,
                "easetype", iTween.EaseType.easeOutQuint, "onupdate", onUpdate, "oncomplete", onComplete);
            iTween.ValueTo(gameObject, parameters);

            while (isCounting || isChangingColor) yield return null;

            if (callback != null)
            {
                callback();
            }
        }
    }
}
