namespace Landetix.Dao.PlayerData
{
    /// <summary>
    /// Every member is nullable, so a boost can leave out the side, clan, attribute or any of the
    /// four stat modifiers.
    /// </summary>
    public interface IUserWarFieldParameterBoostSettingData
    {
        /// <summary>
        /// 陣営.
        /// </summary>
        uint? Side { get; }

        /// <summary>
        /// 所属. 種類ID.
        /// </summary>
        uint? ClanID { get; }

        /// <summary>
        /// 属性. 属性ID.
        /// </summary>
        byte? AttributeID { get; }

        /// <summary>
        /// Life ステータス補正.
        /// </summary>
        float? Life { get; }

        /// <summary>
        /// Atk ステータス補正.
        /// </summary>
        float? Atk { get; }

        /// <summary>
        /// Def ステータス補正.
        /// </summary>
        float? Def { get; }

        /// <summary>
        /// Wis ステータス補正.
        /// </summary>
        float? Wis { get; }
    }
}
