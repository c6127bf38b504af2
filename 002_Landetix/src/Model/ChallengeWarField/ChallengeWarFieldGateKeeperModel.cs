/*
 * Decides whether a player may enter a challenge war field and reports every reason that blocks
 * entry. The constructor captures the user, their challenge-war-field state, the deck, the
 * optional enter-condition entry, the war field master and the theme. CheckIfEnterable then runs
 * each private check against these and collects one status per failure. The time checks read the
 * clock on each call, so results can change between calls. IsNearClosedTime is a separate query
 * over the same war field master.
 */
namespace Landetix.Model.ChallengeWarField
{
   using Landetix.Dao.MasterData;
   using Landetix.Model.Character;
   using System.Collections.Generic;

   public class ChallengeWarFieldGateKeeperModel
   {
      #region Constant
      /// <summary>
      /// 近接締め切り
      /// </summary>
      const long NearClosedTime = 1800;
      #endregion

      #region Processing Data
      UserModel userModel;
      UserChallengeWarFieldModel userChallengeWarFieldModel;
      Landetix.Model.Deck.UserDeckModel userDeckModel;
      ChallengeWarFieldEnterConditionMasterEntry enterConditionMaster;
      ChallengeWarFieldMasterEntry challengeWarFieldMaster;
      ChallengeWarFieldThemeModel challengeWarFieldThemeModel;
      #endregion

      /// <summary>
      /// Success is only ever reported alone; every other value names one failed check, and several
      /// can appear together.
      /// </summary>
      public enum Status
      {
         /// <summary>
         /// No member has the value 0.
         /// </summary>
         Success = 1,
         LackOfCurrentPower,
         DeckCostOver,
         EnterConditionDeckCostOver,
         NoCharacterInDeck,
         CharacterCapacityOver,
         OutOfTime,
         NonQualified,
         DuringCounting
      };

      public ChallengeWarFieldGateKeeperModel(UserModel userModel, UserChallengeWarFieldModel userChallengeWarFieldModel, Landetix.Model.Deck.UserDeckModel userDeckModel, ChallengeWarFieldEnterConditionMasterEntry enterConditionMaster, ChallengeWarFieldMasterEntry challengeWarFieldMaster, ChallengeWarFieldThemeModel challengeWarFieldThemeModel)
      {
         this.userModel = userModel;
         this.userChallengeWarFieldModel = userChallengeWarFieldModel;
         this.userDeckModel = userDeckModel;
         this.enterConditionMaster = enterConditionMaster;
         this.challengeWarFieldMaster = challengeWarFieldMaster;
         this.challengeWarFieldThemeModel = challengeWarFieldThemeModel;
      }

      /// <summary>
      /// Runs all checks without stopping at the first failure, so the list holds every blocking
      /// reason in check order, for example [LackOfCurrentPower, OutOfTime]; Success is added only
      /// when no check failed.
      /// </summary>
      public List<Status> CheckIfEnterable()
      {
         List<Status> result = new List<Status>();

         if (HasEnoughCurrentChallengePower() == false)
            result.Add(Status.LackOfCurrentPower);

         // A cost-limit enter condition replaces the user's own deck cost maximum, and a failure
         // under it is reported with a distinct status.
         bool isCostLimit = enterConditionMaster != null && enterConditionMaster.Type == (uint)EnterConditionType.CostLimit;
         if (IsNotOverDeckCost(isCostLimit) == false)
         {
            Status status = isCostLimit ? Status.EnterConditionDeckCostOver : Status.DeckCostOver;
            result.Add(status);
         }

         if (HasCharacterOnDeck() == false)
            result.Add(Status.NoCharacterInDeck);

         if (IsNotOverCharacterCapacity() == false)
            result.Add(Status.CharacterCapacityOver);

         if (IsInTimeLimitation() == false)
            result.Add(Status.OutOfTime);         

         if (IsQualifiedEnterCondition() == false)
            result.Add(Status.NonQualified);

         if (IsDuringCounting() == true)
            result.Add(Status.DuringCounting);

         if (result.Count == 0)
            result.Add(Status.Success);

         return result;
      }

      /// <summary>
      /// 締め切り近接？
      /// </summary>
      public bool IsNearClosedTime()
      {
         // With ClosedAt 10000 and a scaled time of 8300, 10000 < 8300 + 1800 holds, so this
         // returns true; it also stays true once ClosedAt has passed.
         long nowUnixTime = DateUtil.UnixTime() / 1000;
         return challengeWarFieldMaster.ClosedAt < nowUnixTime + NearClosedTime;
      }

      bool HasEnoughCurrentChallengePower()
      {
         // Only zero power blocks entry; any positive value passes.
         uint currentPower = this.userChallengeWarFieldModel.ChallengePower.Value;
         return currentPower != 0;
      }

      bool IsNotOverDeckCost(bool isCostLimit)
      {
         // Value1 is read only when isCostLimit is true, which the caller sets only for a non-null
         // cost-limit entry. Validate may report several errors, but only CostOver matters here.
         uint DeckCostLimit = isCostLimit ? enterConditionMaster.Value1 : (uint)userModel.DeckCostMax;
         IList<Landetix.Model.Deck.ValidationError> errorList = userDeckModel.Validate(DeckCostLimit);
         return !errorList.Contains(Landetix.Model.Deck.ValidationError.CostOver);
      }

      bool HasCharacterOnDeck()
      {
         // Repeats the limit choice and validation of IsNotOverDeckCost, this time looking only
         // for NoUnitAvailable.
         uint DeckCostLimit = enterConditionMaster != null && enterConditionMaster.Type == (uint)EnterConditionType.CostLimit ? enterConditionMaster.Value1 : (uint)this.userModel.DeckCostMax;
         IList<Landetix.Model.Deck.ValidationError> errorList = userDeckModel.Validate(DeckCostLimit);
         return !errorList.Contains(Landetix.Model.Deck.ValidationError.NoUnitAvailable);
      }

      bool IsNotOverCharacterCapacity()
      {
         return true;
      }

      bool IsInTimeLimitation()
      {
         long nowUnixTime = DateUtil.UnixTime() / 1000;
         // Passes strictly before CountedAt, so it fails at exactly CountedAt. Between ClosedAt
         // and CountedAt this passes while IsDuringCounting is also true.
         return challengeWarFieldMaster.CountedAt > nowUnixTime;
      }

      bool IsQualifiedEnterCondition()
      {
         // No enter condition means every deck qualifies.
         if (enterConditionMaster == null)
            return true;

         // Deck-wide totals are compared with Value1 when the theme carries the matching type, and
         // a total equal to the limit passes: with Value1 50, a TotalCost of 52 fails but 50
         // passes.
         if (challengeWarFieldThemeModel.HasEnterConditionType(EnterConditionType.CostLimit))
         {
            if (enterConditionMaster.Value1 < this.userDeckModel.TotalCost)
               return false;
         }

         if (challengeWarFieldThemeModel.HasEnterConditionType(EnterConditionType.RarityTotalLimit))
         {
            if (enterConditionMaster.Value1 < this.userDeckModel.TotalRarity)
               return false;
         }

         //計算量が大きいので一端ThemeModelに判定計算させてLookup
         foreach (IOrganizedUserCharacter userCharacter in userDeckModel.AllCharacters)
         {
            // Builds the theme's feature data for this character before the ExtraFeatureToLimit
            // case below reads it for the same character.
            if (challengeWarFieldThemeModel.HasEnterConditionType(EnterConditionType.ExtraFeatureToLimit))
               challengeWarFieldThemeModel.ExtraFeatureBuildByCharacter(userCharacter);

            // Per-character rules: the first character that breaks the rule ends the check with
            // false. An empty deck never enters the loop and qualifies.
            switch (enterConditionMaster.Type)
            {
               case (uint)EnterConditionType.RarityLimit:
                  if (userCharacter.Rarity > enterConditionMaster.Value1)
                     return false;

                  break;
               case (uint)EnterConditionType.AttributeIDForbiddance:
                  // A match with either Value1 or Value2 forbids the character.
                  if (userCharacter.AttributeID == enterConditionMaster.Value1 || userCharacter.AttributeID == enterConditionMaster.Value2)
                     return false;

                  break;
               case (uint)EnterConditionType.BelongingToForbiddance:
                  if (userCharacter.BelongingTo == enterConditionMaster.Value1 || userCharacter.BelongingTo == enterConditionMaster.Value2)
                     return false;

                  break;
               case (uint)EnterConditionType.BelongingToLimit:
                  // This is the inverse of the forbiddance case: the character must belong to
                  // Value1 or Value2.
                  if (userCharacter.BelongingTo != enterConditionMaster.Value1 && userCharacter.BelongingTo != enterConditionMaster.Value2)
                     return false;

                  break;
               case (uint)EnterConditionType.ExtraFeatureToLimit:
                  if (userCharacter.IsExtraFeatureMatch(enterConditionMaster.MatchTypeID.Value) == false)
                     return false;

                  break;
               // Other types, including the deck-wide ones handled above, add no per-character
               // rule.
               default:
                  break;
            }
         }//UserCharacter

         return true;
      }

      bool IsDuringCounting()
      {
         long nowUnixTime = DateUtil.UnixTime() / 1000;
         // True only after ClosedAt and up to and including CountedAt. With ClosedAt 100 and
         // CountedAt 200, a time of 150 gives true and 201 gives false.
         return challengeWarFieldMaster.ClosedAt < nowUnixTime && challengeWarFieldMaster.CountedAt >= nowUnixTime;
      }
   }
}
