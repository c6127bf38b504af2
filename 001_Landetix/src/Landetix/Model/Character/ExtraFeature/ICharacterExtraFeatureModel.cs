using System.Collections.Generic;

namespace Landetix.Model.Character.ExtraFeature
{
    /// <summary>
    /// Each feature list holds raw uint IDs from one enum's thousand band, e.g. GenderList holds
    /// 1001 to 1004 and EraTypeList holds 5001 to 5003.
    /// </summary>
    public interface ICharacterExtraFeatureModel
    {
        /// <summary>
        /// ID.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// キャラクターID.
        /// </summary>
        uint CharacterID { get; }

        /// <summary>
        /// 性別
        /// </summary>
        List<uint> GenderList { get; }

        /// <summary>
        /// キラータイプ
        /// </summary>
        List<uint> CharacterKillerTypeList { get; }

        /// <summary>
        /// 髪型
        /// </summary>
        List<uint> CharacterHairTypeList { get; }

        /// <summary>
        /// 役割
        /// </summary>
        List<uint> RoleTypeList { get; }

        /// <summary>
        /// 合戦
        /// </summary>
        List<uint> BattleFieldTypeList { get; }

        /// <summary>
        /// 合戦地域
        /// </summary>
        List<uint> BattledPlaceTypeList { get; }

        /// <summary>
        /// 時代
        /// </summary>
        List<uint> EraTypeList { get; }

        /// <summary>
        /// 特徴
        /// </summary>
        List<uint> ExtraFeatureList { get; }

        /// <summary>
        /// A single typed value, unlike the raw uint list in GenderList.
        /// </summary>
        GenderType CharacterGenderType { get; }
    }
}
