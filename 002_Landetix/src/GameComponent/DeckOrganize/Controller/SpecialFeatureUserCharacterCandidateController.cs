/*
 * Holds a special-feature user character and a resource cache, and applies them to a list cell's
 * ListSpecialFeatureUserCharacterController. Attach reinitializes that component only when its
 * character differs from the held one, then runs the initializer enumerator to completion
 * synchronously.
 */
using System.Collections;
using Landetix.GameComponent.Character.Controller;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    /// <summary>
    /// 特技ユーザキャラクターの候補コントローラ。
    /// 
    /// 指定のゲームオブジェクトが持つ ListSpecialFeatureUserCharacterController に
    /// 保持しているキャラクターをセットし、キャラクターが変わった場合のみ初期化し直す
    /// </summary>
    public class SpecialFeatureUserCharacterCandidateController : ICandidateCharacterController
    {
        Landetix.Library.Resource.IResourceCache resourceCache;

        ///<summary>
        ///キャラクタープロパティ
        /// 描画に利用するキャラクターを保持する
        ///</summary>
        public ISpecialFeatureUserCharacter SpecialFeatureUserCharacterModel { get; private set; }


        /// <summary>
        /// A null model is accepted; Attach then reinitializes any cell that currently holds a
        /// character.
        /// </summary>
        public SpecialFeatureUserCharacterCandidateController(IResourceCache resourceCache, ISpecialFeatureUserCharacter userCharacterModel)
        {
            this.resourceCache = resourceCache;
            this.SpecialFeatureUserCharacterModel = userCharacterModel;
        }

        ///<summary>
        ///コンポーネントのアタッチ
        /// 指定のゲームオブジェクトに描画用コンポーネントをアタッチする
        ///</summary>
        ///<param name="gameObject">アタッチ対象のゲームオブジェクト</param>
        public void Attach(GameObject gameObject)
        {
            // The target object must carry this component, because its result is used below
            // without a null check.
            ListSpecialFeatureUserCharacterController listSpecialFeatureUserCharacterController =
                gameObject.GetComponent<ListSpecialFeatureUserCharacterController>();

            // Reinitializes when exactly one side is null or both CharacterIDs differ; two nulls
            // or equal IDs leave the cell untouched.
            if (listSpecialFeatureUserCharacterController.SpecialFeatureUserCharacter == null && this.SpecialFeatureUserCharacterModel != null ||
                listSpecialFeatureUserCharacterController.SpecialFeatureUserCharacter != null && this.SpecialFeatureUserCharacterModel == null ||
                listSpecialFeatureUserCharacterController.SpecialFeatureUserCharacter != null && this.SpecialFeatureUserCharacterModel != null &&
                listSpecialFeatureUserCharacterController.SpecialFeatureUserCharacter.CharacterID != this.SpecialFeatureUserCharacterModel.CharacterID)
            {
                IEnumerator initializer = listSpecialFeatureUserCharacterController.GetInitializer(this.resourceCache, this.SpecialFeatureUserCharacterModel, null, null);
                // Drains the enumerator within the current call and discards every yielded value,
                // so frame waits inside it do not delay anything.
                while (initializer.MoveNext())
                {
                }
            }
        }
    }
}
