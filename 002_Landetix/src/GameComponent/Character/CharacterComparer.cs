/*
 * Builds and hands out comparers that order character grid entries by a chosen sort type and
 * direction, including removal rows mixed into the list. The constructor fills a table with one
 * comparer per sort type and direction. Each is a DefaultComparer that first sets removal rows
 * against candidates, then applies one property comparer, then a chained tie-breaker, and finally
 * descending character ID. Static tables, shared by every instance of the same closed generic
 * type, supply the attribute weights for each scene and the character type weights. SetSubComparer
 * takes one comparer from the table and assigns it through the LastComparer setter, which rebuilds
 * the whole table around it, so repeated calls nest tie-breakers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Landetix.GameComponent.CharacterEnhancement.Controller;
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.DeckOrganize;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Character;

namespace Landetix.GameComponent.Character
{
    /// <summary>
    /// The type parameter is only constrained here; the nested comparers work on
    /// IScrollableGridContent and ICharacterSortable directly.
    /// </summary>
    public class CharacterComparer<T> where T : ICharacterSortable
    {
        /// <summary>
        /// Maps each CharacterAttributeWeightType value to a table from attribute ID to sort
        /// weight, and the attribute sorts compare these weights rather than the IDs. An
        /// AttributeID missing from the chosen table makes the attribute comparers throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly IDictionary<byte, IDictionary<byte, byte>> characterAttributeWeightMap;
        /// <summary>
        /// Sort weights for a few character type IDs. A type ID that is not listed weighs 0 in the
        /// character type comparers, so these types sort after all others ascending and before them
        /// descending.
        /// </summary>
        private static readonly IDictionary<uint, uint> characterTypeWeight;
        /// <summary>
        /// Two-level table from sort type, then direction, to the DefaultComparer used for that
        /// pair. GetComparer indexes it without checks, so the constructor and the LastComparer
        /// setter must both fill every pair a caller may ask for.
        /// </summary>
        private IDictionary<SortType, IDictionary<Order, IComparer<IScrollableGridContent>>> sortingFunctions;
        /// <summary>
        /// The tie-breaker that every table entry currently wraps; it stays null until
        /// SetSubComparer or the setter assigns one.
        /// </summary>
        private IComparer<IScrollableGridContent> lastComparer;
        /// <summary>
        /// Selects which table of characterAttributeWeightMap the attribute comparers use; the
        /// LastComparer setter reads it again every time it rebuilds the table.
        /// </summary>
        private CharacterAttributeWeightType characterAttributeWeightType;
        /// <summary>
        /// Character IDs that the recommended enhancement comparers rank first. The reference is
        /// passed to them as is, so it must not be null whenever either of those sorts runs,
        /// because their Compare calls Contains on it.
        /// </summary>
        private IList<uint> materialLuckCharacterIds;
        /// <summary>
        /// The values are the keys of characterAttributeWeightMap, so a new value needs its own
        /// table there or the constructor throws when it is chosen.
        /// </summary>
        public enum CharacterAttributeWeightType : byte
        {
            Default = 1,
            CharacterEnhancementBaseSelect = 2,
            CharacterEnhancementMaterialSelect = 3,
            CharacterBanishment = 4,
        }
        //モデル層にIScrollableGridContentの依存関係を持つのは微妙だけど、パッと思い浮かばないので・・・
        public static IComparer<IScrollableGridContent> characterAndRemoveComparer;

        /// <summary>
        /// A shared descending date comparer, created once in the static constructor alongside
        /// characterAndRemoveComparer.
        /// </summary>
        public static DateDescComparer dateComparer;

        /// <summary>
        /// Runs once per closed generic type before first use, so each CharacterComparer&lt;T&gt;
        /// gets its own static tables and comparers. DefaultComparer.Compare depends on
        /// characterAndRemoveComparer being assigned here.
        /// </summary>
        static CharacterComparer()
        {
            byte defaultWeightType = (byte)CharacterAttributeWeightType.Default;
            byte baseSelectWeightType = (byte)CharacterAttributeWeightType.CharacterEnhancementBaseSelect;
            byte materialSelectWeightType = (byte)CharacterAttributeWeightType.CharacterEnhancementMaterialSelect;
            byte characterBanishment = (byte)CharacterAttributeWeightType.CharacterBanishment;
            // Each inner table covers attribute IDs 2 through 7 only. In the first three tables
            // keys 6 and 7 swap weights, so ascending order puts attribute 7 (weight 6) before
            // attribute 6 (weight 7). The banishment table gives 7 weight 0, which places it
            // before every other attribute.
            characterAttributeWeightMap =
                new Dictionary<byte, IDictionary<byte, byte>>()
                {
                    {
                        defaultWeightType, new Dictionary<byte, byte>()
                        {
                            { 2, 2 }, //火
                            { 3, 3 }, //水
                            { 4, 4 }, //緑
                            { 5, 5 }, //光
                            { 6, 7 }, //闇は光の下
                            { 7, 6 }, //無属性は闇の下
                        }
                    },
                    {
                        baseSelectWeightType, new Dictionary<byte, byte>()
                        {
                            { 2, 2 }, //火
                            { 3, 3 }, //水
                            { 4, 4 }, //緑
                            { 5, 5 }, //光
                            { 6, 7 }, //闇
                            { 7, 6 }, //無属性
                        }
                    },
                    {
                        materialSelectWeightType, new Dictionary<byte, byte>()
                        {
                            { 2, 2 }, //火
                            { 3, 3 }, //水
                            { 4, 4 }, //緑
                            { 5, 5 }, //光
                            { 6, 7 }, //闇
                            { 7, 6 }, //無属性
                        }
                    },
                    {
                        characterBanishment, new Dictionary<byte, byte>()
                        {
                            { 7, 0 }, //無属性
                            { 2, 2 }, //火
                            { 3, 3 }, //水
                            { 4, 4 }, //緑
                            { 5, 5 }, //光
                            { 6, 7 }, //闇
                        }
                    },
                };
            // For example, in a descending sort a type weighing 9999 comes before one weighing
            // 9998, and both come before any unlisted type, which weighs 0.
            characterTypeWeight = new Dictionary<uint, uint>
            {
                {1000010001, 9998 },{1000020001, 9999 }, //BeatAngelエリス
                {1000010002, 9988 },{1000020002, 9989 }, //こんがりピンクルちゃん
                {1000010003, 9978 },{1000020003, 9979 }, //ファイア=スターター
                {1000010004, 9968 },{1000020004, 9969 }, //がんばるこゆきちゃん
            };
            CharacterComparer<T>.characterAndRemoveComparer = new CharacterAndRemoveComparer();
            CharacterComparer<T>.dateComparer = new DateDescComparer();
        }
       
        /// <summary>
        /// Setting this rebuilds every entry of sortingFunctions so that each wraps the new value
        /// as its tie-breaker. SetSubComparer assigns an entry taken from this same table, which
        /// already wraps the previous value, so each set nests one level deeper. For example, after
        /// setting Rarity and then Level, ties in any main sort are broken by Level, then Rarity,
        /// then descending character ID.
        /// </summary>
        public IComparer<IScrollableGridContent> LastComparer
        {
            get { return this.lastComparer; }
            set
            {
                // Stored before the rebuild because every entry below reads this.lastComparer.
                this.lastComparer = value;
                this.sortingFunctions[SortType.Date][Order.Asc] = new DefaultComparer(new DateAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Date][Order.Desc] = new DefaultComparer(new DateDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Rarity][Order.Asc] = new DefaultComparer(new RarityAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Rarity][Order.Desc] = new DefaultComparer(new RarityDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Life][Order.Asc] = new DefaultComparer(new LifeAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Life][Order.Desc] = new DefaultComparer(new LifeDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Defense][Order.Asc] = new DefaultComparer(new DefenseAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Defense][Order.Desc] = new DefaultComparer(new DefenseDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Cost][Order.Asc] = new DefaultComparer(new CostAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Cost][Order.Desc] = new DefaultComparer(new CostDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.BelongingTo][Order.Asc] = new DefaultComparer(new BelongingToAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.BelongingTo][Order.Desc] = new DefaultComparer(new BelongingToDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Level][Order.Asc] = new DefaultComparer(new LevelAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Level][Order.Desc] = new DefaultComparer(new LevelDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.CharacterType][Order.Asc] = new DefaultComparer(new CharacterTypeAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.CharacterType][Order.Desc] = new DefaultComparer(new CharacterTypeDescComparer(), this.lastComparer);
                // The weight table is looked up by characterAttributeWeightType, which only the
                // constructor assigns, so the rebuilt attribute comparers keep the constructor's
                // weights.
                this.sortingFunctions[SortType.Attribute][Order.Asc] = new DefaultComparer(new AttributeAscComparer(characterAttributeWeightMap[(byte)characterAttributeWeightType]), this.lastComparer);
                this.sortingFunctions[SortType.Attribute][Order.Desc] = new DefaultComparer(new AttributeDescComparer(characterAttributeWeightMap[(byte)characterAttributeWeightType]), this.lastComparer);
                this.sortingFunctions[SortType.Attack][Order.Asc] = new DefaultComparer(new AttackAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Attack][Order.Desc] = new DefaultComparer(new AttackDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Wisdom][Order.Asc] = new DefaultComparer(new WisdomAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Wisdom][Order.Desc] = new DefaultComparer(new WisdomDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Kana][Order.Asc] = new DefaultComparer(new KanaAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Kana][Order.Desc] = new DefaultComparer(new KanaDescComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Luck][Order.Asc] = new DefaultComparer(new LuckAscComparer(), this.lastComparer);
                this.sortingFunctions[SortType.Luck][Order.Desc] = new DefaultComparer(new LuckDescComparer(), this.lastComparer);
                // The three recommended sorts get the same comparer for Asc and Desc, so the
                // direction has no effect on them.
                this.sortingFunctions[SortType.RecommendedEnhancement][Order.Asc] = new DefaultComparer(new RecommendedEnhancementComparer(materialLuckCharacterIds), this.lastComparer);
                this.sortingFunctions[SortType.RecommendedEnhancement][Order.Desc] = new DefaultComparer(new RecommendedEnhancementComparer(materialLuckCharacterIds), this.lastComparer);
                this.sortingFunctions[SortType.RecommendedBanishment][Order.Asc] = new DefaultComparer(new RecommendedBanishmentComparer(), this.lastComparer);
                this.sortingFunctions[SortType.RecommendedBanishment][Order.Desc] = new DefaultComparer(new RecommendedBanishmentComparer(), this.lastComparer);
                this.sortingFunctions[SortType.RecommendedMaturityEnhancement][Order.Asc] = new DefaultComparer(new RecommendedMaturityEnhancementComparer(materialLuckCharacterIds), this.lastComparer);
                this.sortingFunctions[SortType.RecommendedMaturityEnhancement][Order.Desc] = new DefaultComparer(new RecommendedMaturityEnhancementComparer(materialLuckCharacterIds), this.lastComparer);
            }
        }
  
        /// <summary>
        /// An omitted weight type is Default.
        /// </summary>
        public CharacterComparer(
            CharacterAttributeWeightType characterAttributeWeightType = CharacterAttributeWeightType.Default,
            IList<uint> materialLuckCharacterIds = null)
        {
            // Fills the sixteen sort types used here, in both directions, with no tie-breaker yet,
            // so each entry falls back to descending character ID on a tie.
            this.characterAttributeWeightType = characterAttributeWeightType;
            this.materialLuckCharacterIds = materialLuckCharacterIds;
            // SortedList keeps the sort types in key order, but lookups here go by key only, so
            // that order does not affect any result.
            this.sortingFunctions = new SortedList<SortType, IDictionary<Order, IComparer<IScrollableGridContent>>>();
            this.sortingFunctions[SortType.Date] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Rarity] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Life] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Defense] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Cost] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.BelongingTo] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Level] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.CharacterType] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Attribute] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Attack] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Wisdom] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Kana] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.Luck] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.RecommendedEnhancement] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.RecommendedBanishment] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            this.sortingFunctions[SortType.RecommendedMaturityEnhancement] = new Dictionary<Order, IComparer<IScrollableGridContent>>();
            // These entries have null tie-breakers, and the LastComparer setter later replaces
            // every one of them.
            this.sortingFunctions[SortType.Date][Order.Asc] = new DefaultComparer(new DateAscComparer(), null);
            this.sortingFunctions[SortType.Date][Order.Desc] = new DefaultComparer(new DateDescComparer(), null);
            this.sortingFunctions[SortType.Rarity][Order.Asc] = new DefaultComparer(new RarityAscComparer(), null);
            this.sortingFunctions[SortType.Rarity][Order.Desc] = new DefaultComparer(new RarityDescComparer(), null);
            this.sortingFunctions[SortType.Life][Order.Asc] = new DefaultComparer(new LifeAscComparer(), null);
            this.sortingFunctions[SortType.Life][Order.Desc] = new DefaultComparer(new LifeDescComparer(), null);
            this.sortingFunctions[SortType.Defense][Order.Asc] = new DefaultComparer(new DefenseAscComparer(), null);
            this.sortingFunctions[SortType.Defense][Order.Desc] = new DefaultComparer(new DefenseDescComparer(), null);
            this.sortingFunctions[SortType.Cost][Order.Asc] = new DefaultComparer(new CostAscComparer(), null);
            this.sortingFunctions[SortType.Cost][Order.Desc] = new DefaultComparer(new CostDescComparer(), null);
            this.sortingFunctions[SortType.BelongingTo][Order.Asc] = new DefaultComparer(new BelongingToAscComparer(), null);
            this.sortingFunctions[SortType.BelongingTo][Order.Desc] = new DefaultComparer(new BelongingToDescComparer(), null);
            this.sortingFunctions[SortType.Level][Order.Asc] = new DefaultComparer(new LevelAscComparer(), null);
            this.sortingFunctions[SortType.Level][Order.Desc] = new DefaultComparer(new LevelDescComparer(), null);
            this.sortingFunctions[SortType.CharacterType][Order.Asc] = new DefaultComparer(new CharacterTypeAscComparer(), null);
            this.sortingFunctions[SortType.CharacterType][Order.Desc] = new DefaultComparer(new CharacterTypeDescComparer(), null);
            // The weight map is chosen here; a weight type that is not a key of
            // characterAttributeWeightMap throws KeyNotFoundException at this line.
            this.sortingFunctions[SortType.Attribute][Order.Asc] = new DefaultComparer(new AttributeAscComparer(characterAttributeWeightMap[(byte)this.characterAttributeWeightType]), null);
            this.sortingFunctions[SortType.Attribute][Order.Desc] = new DefaultComparer(new AttributeDescComparer(characterAttributeWeightMap[(byte)this.characterAttributeWeightType]), null);
            this.sortingFunctions[SortType.Attack][Order.Asc] = new DefaultComparer(new AttackAscComparer(), null);
            this.sortingFunctions[SortType.Attack][Order.Desc] = new DefaultComparer(new AttackDescComparer(), null);
            this.sortingFunctions[SortType.Wisdom][Order.Asc] = new DefaultComparer(new WisdomAscComparer(), null);
            this.sortingFunctions[SortType.Wisdom][Order.Desc] = new DefaultComparer(new WisdomDescComparer(), null);
            this.sortingFunctions[SortType.Kana][Order.Asc] = new DefaultComparer(new KanaAscComparer(), null);
            this.sortingFunctions[SortType.Kana][Order.Desc] = new DefaultComparer(new KanaDescComparer(), null);
            this.sortingFunctions[SortType.Luck][Order.Asc] = new DefaultComparer(new LuckAscComparer(), null);
            this.sortingFunctions[SortType.Luck][Order.Desc] = new DefaultComparer(new LuckDescComparer(), null);
            // These comparers share the materialLuckCharacterIds reference. A null list is
            // accepted here and fails only when one of them compares.
            this.sortingFunctions[SortType.RecommendedEnhancement][Order.Asc] = new DefaultComparer(new RecommendedEnhancementComparer(materialLuckCharacterIds), null);
            this.sortingFunctions[SortType.RecommendedEnhancement][Order.Desc] = new DefaultComparer(new RecommendedEnhancementComparer(materialLuckCharacterIds), null);
            this.sortingFunctions[SortType.RecommendedBanishment][Order.Asc] = new DefaultComparer(new RecommendedBanishmentComparer(), null);
            this.sortingFunctions[SortType.RecommendedBanishment][Order.Desc] = new DefaultComparer(new RecommendedBanishmentComparer(), null);
            this.sortingFunctions[SortType.RecommendedMaturityEnhancement][Order.Asc] = new DefaultComparer(new RecommendedMaturityEnhancementComparer(materialLuckCharacterIds), null);
            this.sortingFunctions[SortType.RecommendedMaturityEnhancement][Order.Desc] = new DefaultComparer(new RecommendedMaturityEnhancementComparer(materialLuckCharacterIds), null);
        }

        /// <summary>
        /// The favourite detection is handed in by the base select scenes; no comparer reads it.
        /// </summary>
        public CharacterComparer(FavoriteCharacterDetectionModel favoriteCharacterDetectionModel)
            : this(CharacterAttributeWeightType.Default)
        {
        }

        /// <summary>
        /// The enhancement base select scene's comparer, with its own attribute weights; the
        /// server time and the favourite detection are not read.
        /// </summary>
        public CharacterComparer(long currentServerTime, FavoriteCharacterDetectionModel favoriteCharacterDetectionModel)
            : this(CharacterAttributeWeightType.CharacterEnhancementBaseSelect)
        {
        }

        /// <summary>
        /// Makes the comparer of sortType and order the tie-breaker of every sort, in front of the
        /// tie-breakers set before, so the last one set is consulted first.
        /// </summary>
        public CharacterComparer<T> SetSubComparer(SortType sortType, Order order)
        {
            // GetComparer returns the entry that already wraps the current tie-breaker, which is
            // what makes repeated calls stack. Returning this lets calls be chained.
            LastComparer = GetComparer(sortType, order);
            return this;
        }

        public IComparer<IScrollableGridContent> GetComparer(SortType sortType, Order order)
        {
            // Throws KeyNotFoundException for a sort type or order that the table does not hold.
            return sortingFunctions[sortType][order];
        }

        /// <summary>
        /// Orders grid entries in four stages: removal rows against candidates, then the property
        /// comparer, then the tie-breaker if there is one, and otherwise descending character ID.
        /// </summary>
        public class DefaultComparer : IComparer<IScrollableGridContent>
        {
            protected IComparer<ICharacterSortable> propertyComparer;
            protected IComparer<IScrollableGridContent> lastComparer;
            /// <summary>
            /// Consulted only when no tie-breaker was given, so a chain of nested DefaultComparers
            /// ends in the innermost one's ID comparison.
            /// </summary>
            private IComparer<ICharacterSortable> characterIDComparer = new CharacterIDComparer();

            public DefaultComparer(IComparer<ICharacterSortable> propertyComparer, IComparer<IScrollableGridContent> lastComparer)
            {
                this.propertyComparer = propertyComparer;
                // A null tie-breaker leaves the field null, and Compare treats that as having no
                // tie-breaker.
                if (lastComparer != null)
                {
                    this.lastComparer = lastComparer;
                }
            }

            public int Compare(IScrollableGridContent a, IScrollableGridContent b)
            {
                // Nonzero only when a removal row is paired with a material candidate or a special
                // feature entry; that pair is decided here outright.
                int result = characterAndRemoveComparer.Compare(a, b);
                if (result != 0)
                {
                    return result;
                }
                // Two removal rows compare equal and are never cast below.
                if (a is ListedRemoveCharacter && b is ListedRemoveCharacter)
                {
                    return 0;
                }
                // Any pair that reaches this point must implement ICharacterSortable on both
                // sides, or the cast throws InvalidCastException.
                ICharacterSortable characterA = (ICharacterSortable)a;
                ICharacterSortable characterB = (ICharacterSortable)b;
                result = this.propertyComparer.Compare(characterA, characterB);
                if (result != 0)
                {
                    return result;
                }
                // The tie-breaker receives the original grid entries and runs its own full
                // four-stage comparison, including its own fallbacks.
                if (this.lastComparer != null)
                {
                    return this.lastComparer.Compare(a, b);
                }
                // Example: with equal rarity, no tie-breaker and IDs 5 and 9, the result is
                // positive, so ID 9 sorts first.
                return this.characterIDComparer.Compare(characterA, characterB);
            }
        }

        //0:通常　1:bが消去用キャラ　-1:aが消去用キャラ
        public class CharacterAndRemoveComparer : IComparer<IScrollableGridContent>
        {
            public CharacterAndRemoveComparer() { }
            public int Compare(IScrollableGridContent a, IScrollableGridContent b)
            {
                // A removal row sorts before material candidates and special feature entries
                // whichever argument it is. For example, a candidate as a and a removal row as b
                // places the removal row first.
                if (a is ListedMaterialCandidateUserCharacter && b is ListedRemoveCharacter)
                {
                    return 1;
                }
                if (a is ListedSpecialFeatureUserCharacterModel && b is ListedRemoveCharacter)
                {
                    return 1;
                }

                if (a is ListedRemoveCharacter && b is ListedMaterialCandidateUserCharacter)
                {
                    return -1;
                }
                if (a is ListedRemoveCharacter && b is ListedSpecialFeatureUserCharacterModel)
                {
                    return -1;
                }
                // Every other pairing, including two characters or two removal rows, is left to
                // the later stages.
                return 0;
            }
        }

        /// <summary>
        /// Entries with a UnitID sort before entries without one. When both have one they compare
        /// by value ascending, and when neither has one they are equal.
        /// </summary>
        public class UnitComparer : IComparer<ICharacterSortable>
        {
            public UnitComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                    if (!a.UnitID.HasValue && !b.UnitID.HasValue) { return 0; }
                    if (!a.UnitID.HasValue && b.UnitID.HasValue) { return 1; }
                    if (a.UnitID.HasValue && !b.UnitID.HasValue) { return -1; }
                    // Reached only when both values are present, so the explicit cast on a cannot
                    // fail for a missing value.
                    return ((byte)a.UnitID).CompareTo(b.UnitID.Value);
            }
        }

        public class CharacterIDComparer : IComparer<ICharacterSortable>
        {
            public CharacterIDComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // The operands are reversed, so higher IDs come first. This is the final tie-break
                // at the end of every DefaultComparer chain.
                return b.CharacterID.CompareTo(a.CharacterID);
            }
        }

        public class DateAscComparer : IComparer<ICharacterSortable>
        {
            public DateAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // The Asc comparers compare a to b, and each Desc twin swaps the operands, which
                // reverses the order without negating a result.
                return a.Date.CompareTo(b.Date);
            }
        }

        public class DateDescComparer : IComparer<ICharacterSortable>
        {
            public DateDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Date.CompareTo(a.Date);
            }
        }

        public class RarityAscComparer : IComparer<ICharacterSortable>
        {
            public RarityAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Rarity.CompareTo(b.Rarity);
            }
        }

        public class RarityDescComparer : IComparer<ICharacterSortable>
        {
            public RarityDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Rarity.CompareTo(a.Rarity);
            }
        }

        public class LifeAscComparer : IComparer<ICharacterSortable>
        {
            public LifeAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Life.CompareTo(b.Life);
            }
        }

        public class LifeDescComparer : IComparer<ICharacterSortable>
        {
            public LifeDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Life.CompareTo(a.Life);
            }
        }

        public class DefenseAscComparer : IComparer<ICharacterSortable>
        {
            public DefenseAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Defense.CompareTo(b.Defense);
            }
        }

        public class DefenseDescComparer : IComparer<ICharacterSortable>
        {
            public DefenseDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Defense.CompareTo(a.Defense);
            }
        }

        public class CostAscComparer : IComparer<ICharacterSortable>
        {
            public CostAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Cost.CompareTo(b.Cost);
            }
        }

        public class CostDescComparer : IComparer<ICharacterSortable>
        {
            public CostDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Cost.CompareTo(a.Cost);
            }
        }

        public class BelongingToAscComparer : IComparer<ICharacterSortable>
        {
            public BelongingToAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // Orders by ClanName rather than by any ID.
                return a.ClanName.CompareTo(b.ClanName);
            }
        }

        public class BelongingToDescComparer : IComparer<ICharacterSortable>
        {
            public BelongingToDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.ClanName.CompareTo(a.ClanName);
            }
        }

        public class LevelAscComparer : IComparer<ICharacterSortable>
        {
            public LevelAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.CharacterLevel.CompareTo(b.CharacterLevel);
            }
        }

        public class LevelDescComparer : IComparer<ICharacterSortable>
        {
            public LevelDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.CharacterLevel.CompareTo(a.CharacterLevel);
            }
        }

        public class CharacterTypeAscComparer : IComparer<ICharacterSortable>
        {
            public CharacterTypeAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // Unlisted type IDs all weigh 0, so they tie here and fall through to the
                // tie-breaker. For example, two unlisted types with IDs 3 and 1 compare equal.
                uint aWeight = characterTypeWeight.ContainsKey(a.CharacterTypeID) ? characterTypeWeight[a.CharacterTypeID] : 0;
                uint bWeight = characterTypeWeight.ContainsKey(b.CharacterTypeID) ? characterTypeWeight[b.CharacterTypeID] : 0;
                return aWeight.CompareTo(bWeight);
            }
        }

        public class CharacterTypeDescComparer : IComparer<ICharacterSortable>
        {
            public CharacterTypeDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                uint aWeight = characterTypeWeight.ContainsKey(a.CharacterTypeID) ? characterTypeWeight[a.CharacterTypeID] : 0;
                uint bWeight = characterTypeWeight.ContainsKey(b.CharacterTypeID) ? characterTypeWeight[b.CharacterTypeID] : 0;
                return bWeight.CompareTo(aWeight);
            }
        }

        public class AttributeAscComparer : IComparer<ICharacterSortable>
        {
            private IDictionary<byte,byte> attributeWeightMap;
            public AttributeAscComparer(IDictionary<byte,byte> attributeWeightMap) {
                this.attributeWeightMap = attributeWeightMap;
            }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // Compares the weights of the two attribute IDs in the map given at construction.
                // With the default map, attribute 7 weighs 6 and attribute 6 weighs 7, so 7 comes
                // first in ascending order.
                return attributeWeightMap[(byte)a.AttributeID].CompareTo(attributeWeightMap[(byte)b.AttributeID]);
            }
        }

        public class AttributeDescComparer : IComparer<ICharacterSortable>
        {
            private IDictionary<byte,byte> attributeWeightMap;
            public AttributeDescComparer(IDictionary<byte,byte> attributeWeightMap) {
                this.attributeWeightMap = attributeWeightMap;
            }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // Weights are reversed here, so with the banishment map attribute 7, weighing 0,
                // sorts last.
                return attributeWeightMap[(byte)b.AttributeID].CompareTo(attributeWeightMap[(byte)a.AttributeID]);
            }
        }

        public class AttackAscComparer : IComparer<ICharacterSortable>
        {
            public AttackAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Attack.CompareTo(b.Attack);
            }
        }

        public class AttackDescComparer : IComparer<ICharacterSortable>
        {
            public AttackDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Attack.CompareTo(a.Attack);
            }
        }

        public class WisdomAscComparer : IComparer<ICharacterSortable>
        {
            public WisdomAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Wisdom.CompareTo(b.Wisdom);
            }
        }

        public class WisdomDescComparer : IComparer<ICharacterSortable>
        {
            public WisdomDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Wisdom.CompareTo(a.Wisdom);
            }
        }

        public class KanaAscComparer : IComparer<ICharacterSortable>
        {
            public KanaAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return a.Kana.CompareTo(b.Kana);
            }
        }

        public class KanaDescComparer : IComparer<ICharacterSortable>
        {
            public KanaDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                return b.Kana.CompareTo(a.Kana);
            }
        }

        public class LuckAscComparer : IComparer<ICharacterSortable>
        {
            public LuckAscComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                int resutl = a.Luck.CompareTo(b.Luck);
                // When Luck ties, Life breaks the tie in the same direction. For example, with
                // both Luck 3 and Life 100 against 80, the Life 80 entry comes first ascending.
                return resutl != 0 ? resutl : a.Life.CompareTo(b.Life);
            }
        }

        public class LuckDescComparer : IComparer<ICharacterSortable>
        {
            public LuckDescComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                int result = b.Luck.CompareTo(a.Luck);
                // Both keys run descending, so with Luck tied the higher Life comes first.
                return result != 0 ? result : b.Life.CompareTo(a.Life);
            }
        }

        /// <summary>
        /// Ranks enhancement candidates: listed material IDs first, then attribute 6, then rarity.
        /// The same comparer serves both directions.
        /// </summary>
        public class RecommendedEnhancementComparer : IComparer<ICharacterSortable>
        {
            private IList<uint> materialLuckCharacterIds;

            public RecommendedEnhancementComparer(IList<uint> materialLuckCharacterIds)
            {
                this.materialLuckCharacterIds = materialLuckCharacterIds;
            }

            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                // A listed ID beats an unlisted one in either argument position.
                if (this.materialLuckCharacterIds.Contains(a.CharacterID) && !this.materialLuckCharacterIds.Contains(b.CharacterID)) { return -1; }
                if (!this.materialLuckCharacterIds.Contains(a.CharacterID) && this.materialLuckCharacterIds.Contains(b.CharacterID)) { return 1; }
                // Two listed IDs compare by Luck ascending and skip the attribute and rarity
                // checks.
                if (this.materialLuckCharacterIds.Contains(a.CharacterID) && this.materialLuckCharacterIds.Contains(b.CharacterID)) { return a.Luck.CompareTo(b.Luck); }
                // Among unlisted entries, attribute 6 comes first regardless of rarity, so
                // attribute 6 with rarity 5 precedes attribute 2 with rarity 1.
                if (a.AttributeID == 6 && b.AttributeID != 6) { return -1; }
                if (a.AttributeID != 6 && b.AttributeID == 6) { return 1; }
                // When both or neither have attribute 6, lower rarity comes first. Equal rarity
                // returns 0, and DefaultComparer moves on to its tie-breaker.
                return a.Rarity.CompareTo(b.Rarity);
            }
        }

        /// <summary>
        /// The maturity enhancement order, used for both directions. Each key decides only when all
        /// earlier keys tie.
        /// </summary>
        public class RecommendedMaturityEnhancementComparer : IComparer<ICharacterSortable>
        {
            private IList<uint> materialLuckCharacterIds;

            public RecommendedMaturityEnhancementComparer(IList<uint> materialLuckCharacterIds)
            {
                this.materialLuckCharacterIds = materialLuckCharacterIds;
            }

            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                int result = 0;
                //保護の有無
                result = a.IsProtected.CompareTo(b.IsProtected);
                // IsProtected is compared ascending and is the first key, ahead of the listed IDs.
                if (result != 0)
                {
                    return result;
                }
                // Listed IDs come first, but unlike RecommendedEnhancementComparer, two listed IDs
                // are not compared by Luck; they continue to maturity.
                if (this.materialLuckCharacterIds.Contains(a.CharacterID) && !this.materialLuckCharacterIds.Contains(b.CharacterID)) { return -1; }
                if (!this.materialLuckCharacterIds.Contains(a.CharacterID) && this.materialLuckCharacterIds.Contains(b.CharacterID)) { return 1; }
                //限界突破回数(降順)
                result = b.EnhancementMaturity.CompareTo(a.EnhancementMaturity);
                // Maturity is compared with b first, so higher EnhancementMaturity sorts earlier;
                // for example, 4 precedes 1.
                if (result != 0)
                {
                    return result;
                }
                //種類(年齢)(昇順)
                result = a.CharacterTypeID.CompareTo(b.CharacterTypeID);
                // CharacterTypeID is compared ascending by its raw value, not through
                // characterTypeWeight.
                if (result != 0)
                {
                    return result;
                }
                //CharacterID(昇順)
                result = a.CharacterID.CompareTo(b.CharacterID);
                // Distinct character IDs decide here, ascending, so DefaultComparer's tie-breaker
                // and ID fallback are reached only when the IDs are the same.
                if (result != 0)
                {
                    return result;
                }
                // Reached only with result 0.
                return result;
            }
        }

        /// <summary>
        /// Ranks entries for banishment: attribute 7 first, then attribute 6, then rarity
        /// ascending. The same comparer serves both directions.
        /// </summary>
        public class RecommendedBanishmentComparer : IComparer<ICharacterSortable>
        {
            public RecommendedBanishmentComparer() { }
            public int Compare(ICharacterSortable a, ICharacterSortable b)
            {
                //属性 無属性一択
                if (a.AttributeID == 7 && b.AttributeID != 7) { return -1; }
                // Attribute 7 beats every other attribute in either argument position.
                if (a.AttributeID != 7 && b.AttributeID == 7) { return 1; }
                // Two attribute 7 entries compare by rarity and skip the attribute 6 checks; for
                // example, rarity 2 precedes rarity 4.
                if (a.AttributeID == 7 && b.AttributeID == 7) { return a.Rarity.CompareTo(b.Rarity); }
                // Among entries without attribute 7, attribute 6 comes next. Two attribute 6
                // entries, or two entries with neither attribute, fall through to rarity.
                if (a.AttributeID == 6 && b.AttributeID != 6) { return -1; }
                if (a.AttributeID != 6 && b.AttributeID == 6) { return 1; }
                //レア度
                return a.Rarity.CompareTo(b.Rarity);
            }
        }


    }

}
