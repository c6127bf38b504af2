using System;
using Landetix.Dao;

namespace Landetix.Model.Character.Evolution
{
    public class EvolutionModel
    {
        private EvolutionSetBuilder evolutionSetBuilder;

        /// <summary>
        /// The evolution set.
        /// </summary>
        private EvolutionSetModel evolutionSet;

        private UserCharacterModel baseCharacter;

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.Model.Character.Evolution.EvolutionModel"/> class.
        /// </summary>
        public EvolutionModel()
        {
            // The default constructor builds its own set builder; the other overload lets a caller
            // supply one.
            evolutionSetBuilder = new EvolutionSetBuilder();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Landetix.Model.Character.Evolution.EvolutionModel"/> class.
        /// </summary>
        /// <param name='evolutionSetBuilder'>
        /// Evolution set builder.
        /// </param>
        public EvolutionModel(EvolutionSetBuilder evolutionSetBuilder)
        {
            this.evolutionSetBuilder = evolutionSetBuilder;
        }

        /// <summary>
        /// 進化する基準となるユーザーキャラの設定、および取得
        /// </summary>
        public UserCharacterModel BaseCharacter
        {
            set
            {
                if (value != null)
                {
                    // Setting the base character resolves its evolution set at once, so
                    // EvolutionSet always matches the latest BaseCharacter.
                    var evolutionSetModels = evolutionSetBuilder.BuildByFromCharacterID(value.CharacterID);
                    // When several sets exist for one character, only the first is used and the
                    // rest are ignored.
                    if (1 <= evolutionSetModels.Count)
                    {
                        // キャラクターIDが指定されているため、見つかった進化セットは１つのみのはず
                        evolutionSet = evolutionSetModels[0];
                    }
                    else
                    {
                        // 進化先がない or キャラがそもそもいない という場合はここに来る
                        evolutionSet = null;
                    }
                }
                else
                {
                    // Clearing the base character also clears the set, so stale evolution targets
                    // do not remain.
                    evolutionSet = null;
                }

                baseCharacter = value;
            }
            get
            {
                return baseCharacter;
            }
        }

        /// <summary>
        /// 進化できる候補の情報を取得する
        /// </summary>
        /// <value>
        /// The get to evolution.
        /// </value>
        public EvolutionSetModel EvolutionSet
        {
            get
            {
                return this.evolutionSet;
            }
        }

        /// <summary>
        /// 必要な金額を取得する
        /// </summary>
        /// <value>
        /// The get required money.
        /// </value>
        public uint RequiredMoney
        {
            get
            {
                // No base character means no cost, rather than an exception.
                if (this.BaseCharacter == null)
                {
                    return 0;
                }

                // Cost is rarity² × 1000 + (rarity − 1) × rarity² × 800; for rarity 3 that is 9000
                // + 14400 = 23400. A rarity of 0 makes the second term's (rarity − 1) negative
                // before the cast to uint.
                return (uint)(Math.Pow(BaseCharacter.Rarity, 2) * 1000)
                + (uint)((BaseCharacter.Rarity - 1) * Math.Pow((BaseCharacter.Rarity), 2) * 800);
            }
        }

        /// <summary>
        /// 進化後期待されるレベル
        /// </summary>
        /// <value>
        /// The expected level.
        /// </value>
        public uint ExpectedLevel
        {
            get
            {
                // Evolution always restarts at level 1 in this model.
                return 1;
            }
        }

        /// <summary>
        /// 進化後期待されるラック
        /// </summary>
        /// <value>
        /// The expected luck.
        /// </value>
        public uint ExpectedLuck
        {
            // Luck carries over unchanged; requires BaseCharacter to be set, since null is not
            // guarded here.
            get
            {
                return BaseCharacter.Luck;
            }
        }

        /// <summary>
        /// 進化後期待されるキャラクターID
        /// </summary>
        /// <value>
        /// The expected character I.
        /// </value>
        public uint ExpectedCharacterID
        {
            // Requires an evolution set; with no base character or no destination EvolutionSet is
            // null and this throws.
            get { return this.EvolutionSet.ToCharacter; }
        }
    }
}
