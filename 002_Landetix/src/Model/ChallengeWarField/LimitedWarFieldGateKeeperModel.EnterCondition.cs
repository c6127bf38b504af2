namespace Landetix.Model.ChallengeWarField
{
   using Landetix.Model.Character;

   public partial class LimitedWarFieldGateKeeperModel
   {
      /// <summary>
      /// The theme's enter condition holds for the deck: its total rarity is within the theme's
      /// limit and every character in it passes the theme's per-character rule.
      /// </summary>
      bool IsQualifiedEnterCondition()
      {
         if (EnterConditionMaster == null)
            return true;

         if (WarFieldThemeModel.IsGetCurrentDeckTotalRarityLimitOver(UserDeckModel))
            return false;

         foreach (IOrganizedUserCharacter userCharacter in UserDeckModel.AllCharacters)
         {
            if (WarFieldThemeModel.IsClearedEnterCondition(userCharacter) == false)
               return false;
         }
         return true;
      }
   }
}
