/*
 * Builds the contents of one territory as a chain of coroutines that starts in Initialize. First
 * it sets the background, then it spawns the lighting and panel prefabs. Next it initializes the
 * FacilityPanel components one per frame, matching each to the user's panel record or creating a
 * record for it, and caches them by PanelID. A second stage then spawns the path nodes, gives
 * their NavigationPathSystem to the resident controller, initializes each cached panel's carpenter
 * and raises OnGenerationFinished. Queries against panelsCache see only the panels cached so far
 * while this chain is still running.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Tutorial;

namespace Landetix.GameComponent.City
{
  /// <summary>
  /// 領域の生成をおこなうじゃ
  /// </summary>
  public class TerritoryGenerator : GameBehaviour
  {
    // 施設パネルのキャッシュ
    private Dictionary<int, FacilityPanel> panelsCache = new Dictionary<int, FacilityPanel>();

    public GameObject Signboard;

    /// <summary>
    /// 領域の生成が完了したら呼び出されるデリゲートじゃ
    /// </summary>
    public event Action OnGenerationFinished = () => { };

    /// <summary>
    /// These serialized prefab and object references are set in the Inspector or through the
    /// accessors, and each is used during generation.
    /// </summary>
    [SerializeField] private GameObject prefabLighting;
    public GameObject PrefabLighting
    {
      set { prefabLighting = value; }
      get { return prefabLighting; }
    }

    [SerializeField] private GameObject prefabPanel;
    public GameObject PrefabPanel
    {
      set { prefabPanel = value; }
      get { return prefabPanel; }
    }

    [SerializeField] private GameObject prefabPathNode;
    public GameObject PrefabPathNode
    {
      set { prefabPathNode = value; }
      get { return prefabPathNode; }
    }

    [SerializeField] private GameObject backgroundObj;
    public GameObject BackgroundObj
    {
      set { backgroundObj = value; }
      get { return backgroundObj; }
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
    /// 住人コントローラ
    /// </summary>
    [SerializeField]
    private ResidentController residentCtrl;
    public ResidentController ResidentCtrl
    {
      set { residentCtrl = value; }
      get { return residentCtrl; }
    }

    /// <summary>
    /// 領域の初期化を行うじゃ。コンストラクタのようなものじゃ
    /// </summary>
    public void Initialize( CityController cityCtrl, Landetix.Model.City.CityModel cityModel ) 
    {
      this.cityCtrl = cityCtrl;
      this.cityModel = cityModel;
      // StartCoroutine runs GenerateStage1 at once up to its first yield, so the background is
      // already set when Initialize returns; the rest continues over later frames.
      StartCoroutine( GenerateStage1() );
    }

    /// <summary>
    /// パネルのIDから合致する施設パネルのコントローラの取得じゃ
    /// </summary>
    public FacilityPanel GetFacilityPanelByPanelID(int id)
    {
      // Returns null for an unknown ID, or for a panel not yet cached.
      if (panelsCache.ContainsKey(id))
        return panelsCache[id];
      return null;
    }


    /// <summary>
    /// 施設の演出中かを返す
    /// </summary>
    public bool IsFacilityLevelUpEffectExist {
      get {
        // Stops at the first panel with an active effect; an empty cache gives false.
        foreach ( var panel in panelsCache ) 
        {
          if ( panel.Value.IsLevelUpEffectExist )
            return true;
        }
        return false;
      }
    }

    /// <summary>
    /// 領域を生成する
    /// </summary>
    private IEnumerator GenerateStage1()
    {
      // 背景の生成
      var background = backgroundObj.GetComponent<TerritoryBackground>();
      background.SetBackground();

      // Each yield returns null, which moves the next step to a later frame and spreads the build
      // across frames.
      yield return null;

      // 自動生成ライティング情報を座標から作成
      CityUITools.SpawnPrefab(prefabLighting, this.gameObject.transform);

      yield return null;

      // 施設パネルの生成
      GameObject panelObj = CityUITools.SpawnPrefab(prefabPanel, this.gameObject.transform);

      // Waits for InitializePanel to finish. InitializePanel starts GenerateStage2 without waiting
      // for it, so this coroutine ends before stage two completes.
      yield return StartCoroutine( InitializePanel( panelObj ) );
    }

    /// <summary>
    /// 指定したパネルの初期化を行うコルーチン。初期化に時間がかかって重い場合はyield returnを挟む
    /// </summary>
    private IEnumerator InitializePanel(GameObject panelObj) 
    {
      yield return null;
      var facilityPanels = panelObj.GetComponentsInChildren<FacilityPanel>();
      var panelInfos = cityModel.GetUserFacilityPanelInfosInCurrent();
      for (int i = 0; i < facilityPanels.Length; i++) 
      {
        // i % 1 is always 0, so the loop yields on every pass and initializes one panel per frame.
        if (i % 1 == 0) yield return null;   // 1フレームに一箇所

        // The lambda reads i while Find runs within the same pass, so it compares against the
        // current panel's ID.
        var panelInfo = panelInfos.Find( (info) => { return info.PanelID == facilityPanels[i].PanelID; } );

        // プレイヤーデータにない場合（新規に追加された施設の場合も含む）はデフォルトで初期化
        if (panelInfo == null) 
        {
          // A panel with no user record gets a new record created in the model for the current
          // territory, passing 0 as the second argument.
          panelInfo = cityModel.CreateUserFacilityPanelInfoInCurrent(facilityPanels[i].PanelID, 0);
        }

        facilityPanels[i].Initialize( cityModel, panelInfo, this.cityCtrl );
        // The panel with PanelID 1 is registered with the tutorial as the target for the
        // vacancy-selection mask.
        if ( facilityPanels[i].PanelID == 1 )
          TutorialDirector.Instance.RegisterTouchManagerMaskedGameObject( TouchMaskDataHolder.TutorialMaskID.CityVacancyPlaceSelection, facilityPanels[i].gameObject );
        // Dictionary.Add throws ArgumentException if two panels in the prefab share a PanelID.
        panelsCache.Add( facilityPanels[i].PanelID, facilityPanels[i] );
      }

      yield return null;

      // その他必要なオブジェクトの生成
      StartCoroutine( GenerateStage2() );
    }

    /// <summary>
    /// 施設パネルの生成が終了した段階の処理
    /// </summary>
    private IEnumerator GenerateStage2() 
    {
      yield return null;

      // パスノードの生成
      var pathNodeObj = CityUITools.SpawnPrefab( prefabPathNode, this.gameObject.transform );

      yield return null;

      // 住人の作成
      residentCtrl.Initialize( pathNodeObj.GetComponent<NavigationPathSystem>(), cityModel );

      yield return null;

      // 施設が持つ大工データを初期化する
      foreach ( var panel in panelsCache.Values ) 
      {
        // Carpenters are initialized only after every panel is cached and the residents exist.
        panel.InitializeCarpenter();
      }

      // Raised once per Initialize call, after all stages have run.
      OnGenerationFinished();
    }

  }
}
