/*
 * Loads a territory prefab chosen by its ID from Resources, creates an instance under this object
 * and hands the city controller and model to the prefab's TerritoryGenerator, which builds the
 * territory over several frames. Initialize stores the references, adds the caller's callback to
 * OnTerritoryGenerationFinished and creates the model's first territory. Previous and next
 * switching finds the current ID in the user's territory ID list, steps one place with
 * wrap-around, writes the new ID into the model and rebuilds through ChangeTerritory, which
 * destroys the old instance first. The resident, signboard, panel lookup and effect queries all
 * forward to the generator of the territory created last.
 */
using UnityEngine;
using System;

namespace Landetix.GameComponent.City
{
  /// <summary>
  /// 領域にアタッチされておりじゃ
  /// </summary>
  public class TerritoryController : GameBehaviour
  {
    /// <summary>
    /// 領域プレハブのパスのフォーマットじゃ
    /// </summary>
    private const string territoryPathFormat = "Prefabs/City/Territory/{0}Territory";

    /// <summary>
    /// Fetches the TerritoryGenerator from territoryObj on every read, so it needs a territory to
    /// have been created by Initialize first.
    /// </summary>
    public Transform BackgroundTransform
    {
      get { return territoryObj.GetComponent<TerritoryGenerator>().BackgroundObj.transform; }
    }

    /// <summary>
    /// 街コントローラ
    /// </summary>
    private CityController cityCtrl;

    /// <summary>
    /// 街モデル
    /// </summary>
    private Landetix.Model.City.CityModel cityModel;

    /// <summary>
    /// 領域のゲームオブジェクト
    /// </summary>
    private GameObject territoryObj;

    /// <summary>
    /// 施設パネルの生成コントローラ
    /// </summary>
    private TerritoryGenerator territoryGenerator;


    /// <summary>
    /// 住人コントローラ
    /// </summary>
    public ResidentController ResidentCtrl
    {
      get { return territoryGenerator.ResidentCtrl; }
    }

    /// <summary>
    /// ロビーの看板
    /// </summary>
    public GameObject Signboard
    {
      get { return territoryGenerator.Signboard; }
    }

    /// <summary>
    /// 領域の生成が初めて完了した時に呼び出されるデリゲートじゃ
    /// </summary>
    public event Action OnTerritoryGenerationFinished = () => { };


    /// <summary>
    /// 初期化じゃ
    /// </summary>
    public void Initialize( CityController cityCtrl, Landetix.Model.City.CityModel cityModel, Action onTerritoryGenerationFinished )
    {
      // 必要な情報を保持する
      this.cityCtrl = cityCtrl;
      this.cityModel = cityModel;
      // The callback has to be added before CreateTerritory runs, because CreateTerritory hands
      // the event's current delegate value to the new generator; handlers added to this event
      // afterwards do not reach a generator that already exists.
      OnTerritoryGenerationFinished += onTerritoryGenerationFinished;

      // 初めの領域を作成など
      CreateTerritory( this.cityModel.GetFirstTerritoryID() );
    }


    /// <summary>
    /// 領域データを取得し、街を生成する。オブジェクトは破棄しない
    /// </summary>
    /// <param name="territoryID">生成する領域ID</param>
    private void CreateTerritory(int territoryID)
    {
      // リソース読み込み
      var loadTerritoryObj = Resources.Load<GameObject>( string.Format( territoryPathFormat, territoryID.ToString( "D2" ) ) );

      // 領域オブジェクトを生成する
      territoryObj = (GameObject)Instantiate( loadTerritoryObj );
      // The instance is parented under this controller, then its world position is set to the
      // origin and its local scale to one.
      territoryObj.transform.parent = this.gameObject.transform;
      territoryObj.transform.position = Vector3.zero;
      territoryObj.transform.localScale = Vector3.one;

      // 施設パネルの生成コントローラを取得する
      territoryGenerator = territoryObj.GetComponent<TerritoryGenerator>();

      // 初期化を行う
      territoryGenerator.Initialize( cityCtrl, cityModel );

      // 領域の生成が完了したら、自身のデリゲートを呼ぶようにデリゲートを追加
      territoryGenerator.OnGenerationFinished += OnTerritoryGenerationFinished;
    }


    /// <summary>
    /// 表示する領域を別の領域へ切り替えるじゃ
    /// </summary>
    /// <param name="territoryID">切り替える領域ID</param>
    public void ChangeTerritory(int territoryID)
    {
      //古い領域を削除する
      Destroy(territoryObj);
      // Unity's Destroy takes effect at the end of the frame, so the old and new territory objects
      // both exist for the rest of the current frame.
      CreateTerritory(territoryID);
    }


    /// <summary>
    /// 表示する領域を一つ前の領域に切り替える
    /// </summary>
    public void SwitchTerritoryToPrev()
    {
      var userCityData = cityModel.GetUserCityData();
      // FindIndex gives -1 when the current ID is missing from the list. Example with IDs [3,5,8]:
      // current 3 is at index 0, minus one gives -1, and SwitchTerritory wraps that to the last
      // ID, 8.
      SwitchTerritory(userCityData.TerritoryIDs.FindIndex(territoryID => territoryID == cityModel.CurrentTerritoryID) - 1);
    }


    /// <summary>
    /// 表示する領域を一つ後ろの領域に切り替える
    /// </summary>
    public void SwitchTerritoryToNext()
    {
      var userCityData = cityModel.GetUserCityData();
      // Example with IDs [3,5,8]: current 8 is at index 2, plus one gives 3, which equals Count
      // and wraps to the first ID, 3. A missing current ID gives -1 + 1 = 0, the first ID.
      SwitchTerritory(userCityData.TerritoryIDs.FindIndex(territoryID => territoryID == cityModel.CurrentTerritoryID) + 1);
    }


    /// <summary>
    /// 指定したインデックスにあるプレイヤーが所持する領域データを表示する
    /// </summary>
    private void SwitchTerritory(int territoryIDIndex)
    {
      var userCityData = cityModel.GetUserCityData();
      // Any negative index wraps to the last entry, so the list must not be empty; with an empty
      // list, both this branch and the next one index outside the list and throw.
      if (territoryIDIndex < 0) {                                 // 領域IDのインデックスが領域idリストの末端より下に行ってしまった場合
        cityModel.CurrentTerritoryID = userCityData.TerritoryIDs[userCityData.TerritoryIDs.Count - 1];     //   領域IDのインデックスを一番上へループさせる
      } else if (userCityData.TerritoryIDs.Count <= territoryIDIndex) {  // 領域IDのインデックスが領域idリストの末端を超えてしまった場合
        cityModel.CurrentTerritoryID = userCityData.TerritoryIDs[0];                //   領域IDのインデックスを一番下へループさせる
      } else {
        cityModel.CurrentTerritoryID = userCityData.TerritoryIDs[territoryIDIndex]; //   インデックスの位置にある領域IDを所得
      }
      // The model's CurrentTerritoryID is updated before the rebuild, so the model already holds
      // the new ID when the new generator starts reading the current territory's panel data.
      ChangeTerritory( cityModel.CurrentTerritoryID );
    }


    /// <summary>
    /// パネルのIDから合致する施設パネルのコントローラの取得じゃ
    /// </summary>
    public FacilityPanel GetFacilityPanelByPanelID(int id)
    {
      // Returns null when no panel with that ID has been cached yet. This includes the frames
      // while the generator is still adding panels one at a time.
      return territoryGenerator.GetFacilityPanelByPanelID( id );
    }

    /// <summary>
    /// 施設レベルアップの演出中であるかを返す
    /// </summary>
    public bool IsPerformanceExist
    {
      // True while any panel already cached by the current generator reports a level-up effect.
      get { return territoryGenerator.IsFacilityLevelUpEffectExist; }
    }
  }
}
