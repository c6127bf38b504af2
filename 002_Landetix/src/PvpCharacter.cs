/*
 * Represents one character in a PvP deck, built from the player's own deck entry, from an opponent
 * character or from save data. Each Initialize overload sets the unit, slot and ID, wraps its
 * source in a UserCharacterData that most properties read from, captures MaxLife from its
 * EffectiveLife, and rebuilds the matured character type effects. The Effective* stats and the
 * ranks pass values through CharacterTypeEffectApplicationModel, which no Initialize sets, so it
 * must be assigned from outside before they are read. ToSaveData writes the same keys that the
 * dictionary overload of Initialize parses.
 */
using System.Collections.Generic;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.City;
using Landetix.Model.Clan;
using Landetix.Model.Pvp;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Character;
using Landetix.Model.DeckUnit;
using Landetix.GameComponent;
using Landetix.Dao.PlayerData;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Model.Battle;
using Landetix.Model.Character.CharacterType;

namespace Landetix
{
    namespace GameComponent
    {
        namespace Pvp.Model
        {
            public class PvpCharacter : GameBehaviour, IPvpCharacter
            {
                /// <summary>
                /// Unit, slot and ID are taken from the source rather than from UserCharacterData,
                /// and these are the values ToSaveData writes.
                /// </summary>
                byte unitID;
                byte slotID;
                uint id;

                public Landetix.GameComponent.WarField.Model.Character.UserCharacterData UserCharacterData { get; private set; }

                public uint ID { get { return this.id; } }
                public uint CharacterID { get { return this.UserCharacterData.CharacterID; } }
                public string Name { get { return this.UserCharacterData.Name; } }
                public byte UnitID { get { return this.unitID; } }
                public byte SlotID { get { return this.slotID; } }
                public uint AttributeID { get { return this.UserCharacterData.AttributeID; } }
                public uint BelongingTo { get { return this.UserCharacterData.BelongingTo; } }
                public Landetix.Model.Clan.ClanModel Clan { get { return this.UserCharacterData.Clan; } }
                public uint Rarity { get { return this.UserCharacterData.Rarity; } }
                public uint Lv { get { return this.UserCharacterData.Lv; } }
                public uint MaxLv { get { return this.UserCharacterData.MaxLv; } }
                public int ExpForCurrentLv { get { return this.UserCharacterData.ExpForCurrentLv; } }
                public int MaxExpForCurrentLv { get { return this.UserCharacterData.MaxExpForCurrentLv; } }
                /// <summary>
                /// A value captured at each Initialize, unlike the other stats, which read the
                /// wrapped data every time they are accessed.
                /// </summary>
                public uint MaxLife { get; protected set; }
                /// <summary>
                /// Uses the captured MaxLife as its base, whereas the other Effective stats read
                /// their base from UserCharacterData each time.
                /// </summary>
                public uint EffectiveMaxLife { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(MaxLife, CharacterModel.Properties.Life); } }
                /// <summary>
                /// The Attack base is UserCharacterData.EffectiveAtk, the same value
                /// AtkWithCityPowerUp returns, so type effects are applied on top of the city
                /// boost.
                /// </summary>
                public uint EffectiveAtk { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(UserCharacterData.EffectiveAtk, CharacterModel.Properties.Attack); } }
                public uint EffectiveDef { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(UserCharacterData.EffectiveDef, CharacterModel.Properties.Defence); } }
                public uint EffectiveWis { get { return this.CharacterTypeEffectApplicationModel.ApplyParameterEffect(UserCharacterData.EffectiveWis, CharacterModel.Properties.Wisdom); } }
                /// <summary>
                /// Atk, Def and Wis are the unboosted values. The WithCityPowerUp trio below
                /// includes the city boost but no type effects.
                /// </summary>
                public uint Atk { get { return this.UserCharacterData.Atk; } }
                public uint Def { get { return this.UserCharacterData.Def; } }
                public uint Wis { get { return this.UserCharacterData.Wis; } }
                public uint AtkWithCityPowerUp { get { return this.UserCharacterData.EffectiveAtk; } }
                public uint DefWithCityPowerUp { get { return this.UserCharacterData.EffectiveDef; } }
                public uint WisWithCityPowerUp { get { return this.UserCharacterData.EffectiveWis; } }
                /// <summary>
                /// Ranks are computed by the character model from the fully effective values, that
                /// is city boost plus type effects, so they follow whatever effect application
                /// model is assigned.
                /// </summary>
                public Landetix.Model.Character.CharacterParameterRankModel AtkRank { get { return this.UserCharacterData.CharacterModel.EnrankValue(this.EffectiveAtk); } }
                public Landetix.Model.Character.CharacterParameterRankModel DefRank { get { return this.UserCharacterData.CharacterModel.EnrankValue(this.EffectiveDef); } }
                public Landetix.Model.Character.CharacterParameterRankModel WisRank { get { return this.UserCharacterData.CharacterModel.EnrankValue(this.EffectiveWis); } }
        
                public uint BattleAIID { get { return this.UserCharacterData.BattleAIID; } }
                public uint JobID { get { return this.UserCharacterData.JobID; } }
                public uint MaxBtlSklGauge { get { return this.UserCharacterData.MaxBtlSklGauge; } }
                public Landetix.Model.Character.Trait.TraitModel Trait { get { return this.UserCharacterData.Trait; } }
                public Landetix.Model.Character.Trait.IResistance Resistance { get { return this.UserCharacterData.Resistance; } }
                public uint Luck { get { return this.UserCharacterData.Luck; } }
                public uint LuckLifeBonus { get { return this.UserCharacterData.LuckLifeBonus; } }
                public uint CurrentCharacterTypeID { get { return this.UserCharacterData.CurrentCharacterTypeID;} }
                public int CurrentCharacterTypeMaturity { get { return this.UserCharacterData.CurrentCharacterTypeMaturity; } }
                public IList<uint> MaturedCharacterTypeIDs { get { return this.UserCharacterData.MaturedCharacterTypeIDs; } }
                public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; set; }
                /// <summary>
                /// Rebuilt at the end of every Initialize from the matured type IDs, and read by
                /// GetCharacterTypeEffect.
                /// </summary>
                public IList<CharacterTypeModel.MaturedEffectModel> MaturedCharacterTypeEffects { get; private set; }

                /// <summary>
                /// Sums Value over the matured effects whose ParameterType matches. For example,
                /// Attack effects of 5 and 10 give 15, and no match gives 0. It can only be called
                /// after an Initialize has filled the list.
                /// </summary>
                public uint GetCharacterTypeEffect(CharacterModel.Properties property)
                {
                    uint total = 0;                        
                    foreach (var effect in MaturedCharacterTypeEffects)
                    {
                        if (effect.ParameterType == property)
                        {
                            total += effect.Value;
                        }
                    }
                    return total;
                }
                
                /// <summary>
                /// Builds the player's own deck character: unit, slot and ID come from the deck
                /// entry, and the last argument to the UserCharacterData constructor is null.
                /// </summary>
                public void Initialize( UserDeckCharacterDataEntry userDeckCharacter, Landetix.Model.Character.UserCharacterModel userCharacterModel, CityModel.PowerUpParams? cityPowerUpParams )
                {
                    this.unitID                     = userDeckCharacter.UnitID;
                    this.slotID                     = userDeckCharacter.SlotID;
                    this.id                         = userDeckCharacter.UserCharacterID;
                    UserCharacterData               = new Landetix.GameComponent.WarField.Model.Character.UserCharacterData( userDeckCharacter, userCharacterModel, cityPowerUpParams, null );
                    this.MaxLife                    = UserCharacterData == null ? 0u : UserCharacterData.EffectiveLife;
                    UpdateMaturedCharacterTypeEffects();
                }

                /// <summary>
                /// Builds an opponent character: unit, slot and ID come from the opponent record.
                /// </summary>
                public void Initialize( PvpOpponentCharacter opponentCharacter, CityModel.PowerUpParams? cityPowerUpParams )
                {
                    this.unitID                     = opponentCharacter.UnitID;
                    this.slotID                     = opponentCharacter.SlotID;
                    this.id                         = opponentCharacter.ID;
                    UserCharacterData               = new Landetix.GameComponent.WarField.Model.Character.UserCharacterData( opponentCharacter, cityPowerUpParams );
                    this.MaxLife                    = UserCharacterData == null ? 0u : UserCharacterData.EffectiveLife;
                    UpdateMaturedCharacterTypeEffects();
                }

                /// <summary>
                /// Restores a character from a dictionary in the shape ToSaveData writes. Values go
                /// through ToString before parsing, so both 3 and "3" give a UnitID of 3. A missing
                /// key throws KeyNotFoundException, and a value such as 300 for a byte throws
                /// OverflowException.
                /// </summary>
                public void Initialize( Dictionary<string, object> saveData )
                {
                    this.unitID                     = byte.Parse( saveData[ "UnitID" ].ToString() );
                    this.slotID                     = byte.Parse( saveData[ "SlotID" ].ToString() );
                    this.id                         = uint.Parse( saveData[ "ID" ].ToString() );
                    UserCharacterData               = new Landetix.GameComponent.WarField.Model.Character.UserCharacterData( saveData[ "Data" ] as Dictionary<string, object>, null );
                    this.MaxLife                    = UserCharacterData == null ? 0u : UserCharacterData.EffectiveLife;
                    UpdateMaturedCharacterTypeEffects();
                }

                /// <summary>
                /// Writes the keys that Initialize(saveData) reads back, and passes true to
                /// UserCharacterData.ToSaveData for the nested data.
                /// </summary>
                public Dictionary<string, object> ToSaveData()
                {
                    var dict        = new Dictionary<string, object>();
                    dict[ "UnitID" ]    = this.UnitID;
                    dict[ "SlotID" ]    = this.SlotID;
                    dict[ "ID" ]        = this.ID;
                    dict[ "Data" ]      = this.UserCharacterData.ToSaveData( true );

                    return dict;
                }

                /// <summary>
                /// Reads MaturedCharacterTypeIDs through UserCharacterData, so it must run after
                /// that is assigned; every Initialize calls it last.
                /// </summary>
                private void UpdateMaturedCharacterTypeEffects()
                {
                    this.MaturedCharacterTypeEffects = new CharacterTypeBuilder().BuildMaturedEffectByCharacterTypeIDs(MaturedCharacterTypeIDs);
                }
            }
        }
    }
}
