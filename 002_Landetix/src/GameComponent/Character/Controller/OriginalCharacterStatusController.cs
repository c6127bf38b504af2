/*
 * Fills the level, attack, defense and wisdom labels and the three rank sprites for one character.
 * Awake first puts placeholders in place. Initialize later overwrites them from an
 * ILeveledCharacter, turning each stat's rank name into a sprite name through GetSpriteName.
 */
#pragma warning disable 1591

using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.Character.Controller
{
    /// <summary>
    /// カードのステータスコントローラです
    /// 単体カードのステータスを表示する場合はこちらを使用してください
    /// </summary>
    public class OriginalCharacterStatusController : GameBehaviour
    {
        [SerializeField]
        private UILabel levelLabel;

        [SerializeField]
        private UILabel attackLabel;

        [SerializeField]
        private UILabel defenseLabel;

        [SerializeField]
        private UILabel wisdomLabel;

        [SerializeField]
        private UISprite attackRank;

        [SerializeField]
        private UISprite defenseRank;

        [SerializeField]
        private UISprite wisdomRank;

        // 初期化される前はハイフンを表示させる。
        private void Awake()
        {
            // The placeholders stay until Initialize runs, and the empty sprite names leave the
            // rank icons blank.
            levelLabel.text = "-";
            attackLabel.text = "-";
            defenseLabel.text = "-";
            wisdomLabel.text = "-";
            attackRank.spriteName = string.Empty;
            defenseRank.spriteName = string.Empty;
            wisdomRank.spriteName = string.Empty;
        }

        public void Initialize(ILeveledCharacter character)
        {
            // Each stat is read once and reused for both its label and its rank lookup.
            var attack = character.Attack;
            var defense = character.Defense;
            var wisdom = character.Wisdom;

            // Shown as current level over maximum level, so level 12 of 50 gives 12/50.
            levelLabel.text = string.Format("{0}/{1}", character.CharacterLevel, character.CharacterMaxLevel);
            attackLabel.text = attack.ToString();
            defenseLabel.text = defense.ToString();
            wisdomLabel.text = wisdom.ToString();
            // The rank name is lowercased before the sprite lookup, and MakePixelPerfect resizes
            // each sprite to its new image after the change.
            attackRank.spriteName = GetSpriteName(character.EnrankValue(attack).Name.ToLower());
            attackRank.MakePixelPerfect();
            defenseRank.spriteName = GetSpriteName(character.EnrankValue(defense).Name.ToLower());
            defenseRank.MakePixelPerfect();
            wisdomRank.spriteName = GetSpriteName(character.EnrankValue(wisdom).Name.ToLower());
            wisdomRank.MakePixelPerfect();
        }

        /// <summary>
        /// ランクのスプライト名を取得する
        /// @param rankInLowercase 小文字でのランク
        /// @return スプライト名
        /// </summary>
        private string GetSpriteName(string rankInLowercase)
        {
            var DELIMITER = "_";
            var ROMAN_S = "s";
            var SSS = "sss";
            var SS = "ss";

            var sb = new System.Text.StringBuilder();
            sb.Append("rank");
            sb.Append(DELIMITER);
            // Only ss and sss are rewritten, using their length: ss becomes rank_s2 and sss
            // becomes rank_s3. Any other rank is appended as it is, so a gives rank_a and s gives
            // rank_s.
            if (SS == rankInLowercase || SSS == rankInLowercase)
            {
                sb.Append(ROMAN_S);
                sb.Append(rankInLowercase.Length);
            }
            else
            {
                sb.Append(rankInLowercase);
            }

            return sb.ToString();
        }
    }
}
