/*
 * Turns user character IDs into enhancement material wrappers and remembers which user character
 * each wrapper came from. Building rejects protected characters and returns the existing wrapper
 * when that instance ID was already built. RemoveEvenUserData deletes the user character's data
 * through UserCharacterBuilder and then forgets the wrapper, while Remove only forgets it; both
 * accept only wrappers this builder produced.
 */
namespace Landetix.Model.Character.Enhancement
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Enhancement material character builder.
  /// </summary>
  public class EnhancementMaterialCharacterBuilder
  {
    private IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy;
    /// <summary>
    /// Keyed by wrapper, so finding a wrapper by instance ID takes a linear scan over the values.
    /// </summary>
    private IDictionary<EnhancementMaterialCharacterModel, UserCharacterModel> userCharacterMap;

    private UserCharacterBuilder userCharacterBuilder;

    public EnhancementMaterialCharacterBuilder(IEnhancementMaterialCharacterLuckStrategy materialLuckStrategy)
    {
      this.materialLuckStrategy = materialLuckStrategy;

      this.userCharacterMap = new Dictionary<EnhancementMaterialCharacterModel, UserCharacterModel>();

      this.userCharacterBuilder = new UserCharacterBuilder();
    }

    /// <summary>
    /// Builds the by user character identifier.
    /// </summary>
    /// <returns>The by user character identifier.</returns>
    /// <param name="id">Identifier.</param>
    public EnhancementMaterialCharacterModel BuildByUserCharacterID(uint id)
    {
      UserCharacterModel userCharacterModel = this.userCharacterBuilder.BuildByID(id);

      // This check uses the model fetched by this call and runs before the cache lookup, so a
      // cached wrapper is not returned when that model is protected.
      if (userCharacterModel.IsProtected)
      {
        throw new System.Exception("Protected character can not be a material!");
      }

      // Returning the cached wrapper means repeated builds for one instance ID give the same
      // object.
      foreach (KeyValuePair<EnhancementMaterialCharacterModel, UserCharacterModel> objectMap in this.userCharacterMap)
      {
        if (objectMap.Value.InstanceID == id)
        {
          return objectMap.Key;
        }
      }

      EnhancementMaterialCharacterModel enhancementMaterialCharacterModel = new EnhancementMaterialCharacterModel(userCharacterModel, this.materialLuckStrategy);
      // Registering the wrapper here is what lets Remove and RemoveEvenUserData accept it later.
      this.userCharacterMap[enhancementMaterialCharacterModel] = userCharacterModel;

      return enhancementMaterialCharacterModel;
    }

    public void RemoveEvenUserData(EnhancementMaterialCharacterModel enhanceMaterialCharacterModel)
    {
      if (!this.userCharacterMap.ContainsKey(enhanceMaterialCharacterModel))
      {
        throw new System.Exception("The enhanceMaterialCharacterModel was not build with this builder");
      }

      UserCharacterModel userCharacterModel = this.userCharacterMap[enhanceMaterialCharacterModel];

      // Protection is checked again on the stored model before its data is deleted.
      if (userCharacterModel.IsProtected)
      {
        throw new System.Exception("Protected character can not be a consumed!");
      }
      // Data is deleted before the wrapper is forgotten, so if deletion throws the wrapper stays
      // registered.
      this.userCharacterBuilder.RemoveEvenUserData(userCharacterModel);

      this.Remove(enhanceMaterialCharacterModel);
    }

    public void Remove(EnhancementMaterialCharacterModel enhanceMaterialCharacterModel)
    {
      if (!this.userCharacterMap.ContainsKey(enhanceMaterialCharacterModel))
      {
        throw new System.Exception("The enhanceMaterialCharacterModel was not build with this builder");
      }
      this.userCharacterMap.Remove(enhanceMaterialCharacterModel);
    }
  }
}
