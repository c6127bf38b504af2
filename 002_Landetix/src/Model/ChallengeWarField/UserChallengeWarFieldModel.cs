/*
 * Wraps the player's challenge-war-field data entry, exposing its fields through typed properties
 * that write changes straight back into that entry. The builder either wraps a given entry or
 * fetches the first entry of the player data table from the transaction heap. When the table has
 * none, it creates and inserts an empty entry, so Build always returns a model. Challenge power is
 * derived from the same entry on first use.
 */
namespace Landetix.Model.ChallengeWarField
{
   using Landetix.Dao.PlayerData;
   using Landetix.Model.Shop;
   using System.Collections.Generic;

   public class UserChallengeWarFieldModel
   {
      UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry;
      ChallengePower challengePower;

      public uint RemainChallengePower
      {
         get { return userChallengeWarFieldDataEntry.RemainChallengePower; }
         set { userChallengeWarFieldDataEntry.RemainChallengePower = value; }
      }

      public long ChallengePowerReferencePointTime
      {
         get { return userChallengeWarFieldDataEntry.ChallengePowerReferencePointTime; }
         set { userChallengeWarFieldDataEntry.ChallengePowerReferencePointTime = value; }
      }

      public long LastVisitedAt
      {
         get { return userChallengeWarFieldDataEntry.LastVistedAt; }
         set { userChallengeWarFieldDataEntry.LastVistedAt = value; }
      }

      /// <summary>
      /// Created lazily from the wrapped entry and cached, so every read returns the same instance.
      /// </summary>
      public ChallengePower ChallengePower
      {
         get
         {
            if (challengePower == null)
               challengePower = new ChallengePower(userChallengeWarFieldDataEntry);
            return challengePower;
         }
      }

      public uint GemNumToEnterChallengeWarField
      {
         get
         {
            // Uses the price of the first StaminaRecovery product, so the list must hold at least
            // one item.
            IList<IShopProduct> Product = Landetix.Model.Shop.ShopModel.GetProducts(ShopProductType.StaminaRecovery);
            uint gem = Product[0].Price;

            return gem;
         }
      }

      public UserChallengeWarFieldModel(UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry)
      {
         this.userChallengeWarFieldDataEntry = userChallengeWarFieldDataEntry;
      }
   }

   public class UserChallengeWarFieldBuilder
   {
      public UserChallengeWarFieldModel BuildByUserChallengeWarFieldData(UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry)
      {
         return new UserChallengeWarFieldModel(userChallengeWarFieldDataEntry);
      }

      public UserChallengeWarFieldModel Build()
      {
         UserChallengeWarFieldData userChallengeWarFieldData = (UserChallengeWarFieldData)TeldaRel.Transaction.HeapManager.Get(typeof(UserChallengeWarFieldData).ToString());
         // The always-true predicate takes whichever entry comes first.
         UserChallengeWarFieldDataEntry userChallengeWarFieldDataEntry = userChallengeWarFieldData.GetFirstMatchedEntry<UserChallengeWarFieldDataEntry>(e => true);

         if (userChallengeWarFieldDataEntry == null)
         {
            // The fresh entry is inserted into the table so that later Build calls find it instead
            // of creating another.
            userChallengeWarFieldDataEntry = new UserChallengeWarFieldDataEntry();
            userChallengeWarFieldData.InsertEntry(userChallengeWarFieldDataEntry);
         }

         return this.BuildByUserChallengeWarFieldData(userChallengeWarFieldDataEntry);
      }
   }

}
