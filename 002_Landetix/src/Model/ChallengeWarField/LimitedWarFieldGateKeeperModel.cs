/*
 * Checks whether a deck may enter a limited war field, and builds the theme that supplies its
 * enter condition and special effect. The gate keeper takes its enter-condition entry from the
 * theme passed in. A LimitedWarFieldThemeModel built without a condition therefore leaves that
 * entry null, and the cost checks fall back to the user's deck cost maximum. The theme resolves
 * master entries only for ids that are present, and exposes their descriptions, or localized
 * placeholder text, through GetThemes.
 */
namespace Landetix.Model.ChallengeWarField
{
   using Landetix.Dao.MasterData;
   using Landetix.Library;
   using System.Collections.Generic;

   public partial class LimitedWarFieldGateKeeperModel
   {
      #region Processing Data
      UserModel UserModel;
      Landetix.Model.Deck.UserDeckModel UserDeckModel;
      ChallengeWarFieldEnterConditionMasterEntry EnterConditionMaster;
      WarFieldThemeModelBase WarFieldThemeModel;
      #endregion

      /// <summary>
      /// There is no Success member: an empty list from CheckIfEnterable means entry is allowed.
      /// </summary>
      public enum Status
      {
         DeckCostOver = 1,
         EnterConditionDeckCostOver,
         NoCharacterInDeck,
         NonQualified,
      };

      public LimitedWarFieldGateKeeperModel(UserModel userModel, Landetix.Model.Deck.UserDeckModel userDeckModel, WarFieldThemeModelBase warFieldThemeModel)
      {
         this.UserModel = userModel;
         this.UserDeckModel = userDeckModel;
         this.WarFieldThemeModel = warFieldThemeModel;
         // Read once at construction, so a later reassignment of the theme's property is not seen
         // here.
         this.EnterConditionMaster = warFieldThemeModel.EnterConditionMaster;
      }

      /// <summary>
      /// Collects every failing check in order. Unlike the challenge gate, it has no power or time
      /// checks.
      /// </summary>
      public List<Status> CheckIfEnterable()
      {
         List<Status> results = new List<Status>();

         bool isCostLimit = EnterConditionMaster != null && EnterConditionMaster.Type == (uint)EnterConditionType.CostLimit;
         if (IsNotOverDeckCost(isCostLimit) == false)
         {
            Status status = isCostLimit ? Status.EnterConditionDeckCostOver : Status.DeckCostOver;
            results.Add(status);
         }

         if (HasCharacterOnDeck() == false)
            results.Add(Status.NoCharacterInDeck);
         if (IsQualifiedEnterCondition() == false)
            results.Add(Status.NonQualified);

         return results;
      }


      bool IsNotOverDeckCost(bool isCostLimit)
      {
         // Value1 is read only when isCostLimit is true, which CheckIfEnterable sets only for a
         // non-null cost-limit entry.
         uint DeckCostLimit = isCostLimit ? EnterConditionMaster.Value1 : (uint)this.UserModel.DeckCostMax;
         IList<Landetix.Model.Deck.ValidationError> errorList = UserDeckModel.Validate(DeckCostLimit);
         return !errorList.Contains(Landetix.Model.Deck.ValidationError.CostOver);
      }

      bool HasCharacterOnDeck()
      {
         // Recomputes the same limit as CheckIfEnterable and validates the deck again, this time
         // looking only for NoUnitAvailable.
         uint DeckCostLimit = EnterConditionMaster != null && EnterConditionMaster.Type == (uint)EnterConditionType.CostLimit ? EnterConditionMaster.Value1 : (uint)this.UserModel.DeckCostMax;
         IList<Landetix.Model.Deck.ValidationError> errorList = UserDeckModel.Validate(DeckCostLimit);
         return !errorList.Contains(Landetix.Model.Deck.ValidationError.NoUnitAvailable);
      }
   }

   public class LimitedWarFieldThemeModel : WarFieldThemeModelBase
   {
      public LimitedWarFieldThemeModel(WarFieldMasterEntry warFieldMaster)
      {
         ChallengeWarFieldEnterConditionMaster enterConitionMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldEnterConditionMaster).ToString()) as ChallengeWarFieldEnterConditionMaster;
         ChallengeWarFieldSpecialEffectMaster specialEffectMasterDao = TeldaRel.Transaction.HeapManager.Get(typeof(ChallengeWarFieldSpecialEffectMaster).ToString()) as ChallengeWarFieldSpecialEffectMaster;

         // Ids are optional here; an absent id leaves the matching property unset.
         if (warFieldMaster.Condition.HasValue)
            EnterConditionMaster = enterConitionMasterDao.GetEntry<ChallengeWarFieldEnterConditionMasterEntry>(warFieldMaster.Condition.Value);
         if (warFieldMaster.SpecialEffect.HasValue)
            SpecialEffectMaster = specialEffectMasterDao.GetEntry<ChallengeWarFieldSpecialEffectMasterEntry>(warFieldMaster.SpecialEffect.Value);
      }

      /// <summary>
      /// True only when both an enter condition and a special effect were resolved.
      /// </summary>
      public bool HasLimitedMaster()
      {
         return EnterConditionMaster != null && SpecialEffectMaster != null;
      }

      /// <summary>
      /// Always returns two entries, condition first and special effect second, and uses localized
      /// no-condition text in place of a missing master.
      /// </summary>
      public override IList<string> GetThemes()
      {
         IList<string> themes = new List<string>();
         if (EnterConditionMaster != null)
            themes.Add(EnterConditionMaster.Description);
         else
            themes.Add(TeldaRel.Localize.Text.Get("challenge_War_field.enter_condition.no_condition"));

         if (SpecialEffectMaster != null)
            themes.Add(SpecialEffectMaster.Description);
         else
            themes.Add(TeldaRel.Localize.Text.Get("challenge_War_field.special_effect.no_condition"));

         return themes;
      }
   }
}
