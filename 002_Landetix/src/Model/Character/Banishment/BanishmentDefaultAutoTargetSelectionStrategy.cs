/*
 * Recommends banishment targets with no configuration: drops protected, material-attribute and
 * favorite characters, then sorts the rest with Money characters first and the others by ascending
 * rarity, sell value and creation time. Every remaining candidate is returned, with no rarity
 * bands or group cap.
 */
using Landetix.GameComponent.CharacterBanishment.AutoBanishment;
using System.Collections;
using System.Collections.Generic;
using System;

namespace Landetix.Model.Character.Banishment
{
	public class BanishmentDefaultAutoTargetSelectionStrategy : IBanishmentAutoTargetSelectionStrategy
	{
		public IList<UserCharacterModel> GetRecommendedTarget(IList<UserCharacterModel> candidates)
		{
			IList<UserCharacterModel> results = new List<UserCharacterModel>();
            var detectModel = new FavoriteCharacterDetectionModel();

			foreach (var candidate in candidates)
			{
                //保護対象は除外
                if (candidate.IsProtected)
                {
                    continue;
                }

                if (candidate.IsAttribute(CharacterAttributeModel.Types.Material))
                {
                    continue;
                }
                
                //お気に入り登録したキャラクターは除外
                if (detectModel.IsFavoriteCharacter(candidate))
                {
                    continue;
                }

				results.Add(candidate);
			}

            //アサリンをソートの上部分に表示する
			((List<UserCharacterModel>)results).Sort((UserCharacterModel a, UserCharacterModel b) =>
			{
				// 最優先でアサリンにする。他のキャラの売却値次第で、アサリンの方が多い場合がある。
				if (a.IsAttribute(CharacterAttributeModel.Types.Money) && !b.IsAttribute(CharacterAttributeModel.Types.Money))
				{
					return -1;
				}
				if (!a.IsAttribute(CharacterAttributeModel.Types.Money) && b.IsAttribute(CharacterAttributeModel.Types.Money))
				{
					return 1;
				}

				var result = 0;

				// レアリティの昇順
				result = a.Rarity.CompareTo(b.Rarity);
				if (result != 0) return result;

				// 売却値の昇順
				var earnMoneyA = BanishmentModel.GetEarnMoney(a);
				var earnMoneyB = BanishmentModel.GetEarnMoney(b);
				result = earnMoneyA.CompareTo(earnMoneyB);
				if (result != 0) return result;

				// 登録タイミング順
				result = a.CreatedAt.CompareTo(b.CreatedAt);

				return result;
			});

			return results;
		}
	}
}
