using Landetix.Dao.MasterData;

namespace Landetix.Model.SpecialFeature
{
	/// <summary>
	/// 特別特性のインスタンスを生成する
	/// </summary>
	public interface ISpecialFeatureBuilder
	{
		/// <summary>
		/// SpecialFeature マスターのエントリを受け取って特別特性のインスタンスを返す
		/// </summary>
		ISpecialFeature BuildBySpecialFeatureMaster(SpecialFeatureMasterEntry specialFeatureMaster);
	}
}
