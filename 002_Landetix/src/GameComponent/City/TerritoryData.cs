/*
 * Holds one territory's layout and converts it to and from MiniJSON text: a background ID, an
 * optional signboard position, the castle panel, the facility panels, path nodes with their links,
 * and lights. Serialize nests dictionaries under a root key "TerritoryData" and wraps each panel,
 * node, light and link in a one-key dictionary ("Panel", "Node", "Light", "LinkedNode").
 * Deserialize reads that same shape back. Each value goes through the Parse helpers, which call
 * ToString and then int.Parse or float.Parse. Node positions and curve control points are saved
 * without Z; on load, Z is recomputed from Y through CityController.GetFixedPosZ.
 */
using System;
using System.Collections;
using MiniJSON;
using UnityEngine;
using System.Collections.Generic;


namespace Landetix.GameComponent.City
{
  /// <summary>
  /// 領域データ管理用のクラスじゃ
  /// </summary>
  public class TerritoryData
  {
    /// <summary>
    /// 領域データファイルのフォーマットじゃ。{0}はIDで置き換えるんじゃよ
    /// </summary>
    public const string FileNameFormat = "Territory{0}.json";

    /// <summary>
    /// 領域データファイルのフォーマット(フルパス)じゃ。{0}はIDで置き換えるんじゃよ
    /// </summary>
    public const string FullFileNameFormat = "Assets/Landetix/Editor/City/TerritoryData/Territory{0}.json";


    /// <summary>
    /// 背景データファイルのフォーマットじゃ。{0}はIDで置き換えるんじゃよ
    /// </summary>
    public const string BackgroundSpriteFormat = "Textures/City/Background/city_background_{0}_main.png";

    /// <summary>
    /// 背景オブジェクトスプライトデータファイルのフォーマットじゃ。{0}はIDで置き換えるんじゃよ
    /// </summary>
    public const string BackgroundObjectSpriteFormat = "Textures/City/Background/city_background_{0}_object.png";

    /// <summary>
    /// 背景Prefabデータファイルのフォーマットじゃ。{0}はIDで置き換えるんじゃよ
    /// </summary>
    public const string BackgroundPrefabFormat = "Prefabs/City/Background/city_background_{0}.prefab";


    /// <summary>
    /// 領域背景画像のID
    /// </summary>
    public int BackgroundID = 0;

    /// <summary>
    /// 看板の表示位置
    /// </summary>
    public Vector3? SignboardPosition = null;

    /// <summary>
    /// 領主城パネル情報
    /// </summary>
    public Panel CastlePanel;

    /// <summary>
    /// 施設パネルのリスト
    /// </summary>
    public List<Panel> FacilityPanels;

    /// <summary>
    /// パスノードリスト
    /// </summary>
    public List<Node> PathNodes;

    /// <summary>
    /// ライティング情報リスト
    /// </summary>
    public List<Light> lights;

    /// <summary>
    /// 施設パネル情報
    /// </summary>
    public class Panel
    {
      /// <summary>
      /// パネルのID
      /// </summary>
      public int PanelID;

      /// <summary>
      /// パネルの位置
      /// </summary>
      public Vector2 Pos;

      /// <summary>
      /// キャラクターが建設を行うためにパネルの前へ移動するためのノードID
      /// </summary>
      public int BuildNodeID;
    }

    /// <summary>
    /// パスノード情報
    /// </summary>
    public class Node
    {
      /// <summary>
      /// ノードのID
      /// </summary>
      public int NodeID;

      /// <summary>
      /// ノードの位置
      /// </summary>
      public Vector3 Pos;

      /// <summary>
      /// ノードのタイプ
      /// </summary>
      public PathNode.NodeType NodeType;

      /// <summary>
      /// ランダム生成ノードかどうか
      /// </summary>
      /// <remarks>
      /// 0:ランダム生成ノード(invisible)
      /// 1:通常ノード
      /// </remarks>
      public bool GenerationNode;

      /// <summary>
      /// LinkedNodeリスト
      /// </summary>
      public List<LinkedNode> LinkedNodes;

      /// <summary>
      /// LinkedNode情報
      /// </summary>
      public class LinkedNode
      {
        /// <summary>
        /// リンク先ノードのID
        /// </summary>
        public int NodeID;

        /// <summary>
        /// 線のタイプ
        /// </summary>
        public PathNodeInfo.PathType PathType;

        /// <summary>
        /// 制御点の位置
        /// </summary>
        /// <remarks>曲線を作成する際に使用するため、現在はゲーム上では使用されていないじゃよ</remarks>
        public Vector3 CurveCtrlPointPos;
      }
    }

    /// <summary>
    /// 環境光情報
    /// </summary>
    public class Light 
    {
      /// <summary>
      /// ライトの位置
      /// </summary>
      public Vector3 Pos;
      
      /// <summary>
      /// ライトの角度
      /// </summary>
      public Quaternion Rotation;

      /// <summary>
      /// ライトの種類
      /// </summary>
      public LightType Type;
      
      /// <summary>
      /// ライトの影響範囲
      /// </summary>
      public float Range;
      
      /// <summary>
      /// ライトの照らす範囲（スポットライトのみ）
      /// </summary>
      public float SpotAngle;
      
      /// <summary>
      /// ライトの強さ
      /// </summary>
      public float Intensity;
      
      /// <summary>
      /// ライトの色
      /// </summary>
      public Color Color;
      
      /// <summary>
      /// 影響をうける領域のレイヤー
      /// </summary>
      public int CullingMask;
    }

    /// <summary>
    /// Leaves every list and CastlePanel null. Serialize reads CastlePanel, FacilityPanels,
    /// PathNodes and lights without null checks, so these must be filled first, either by
    /// Deserialize or by the caller.
    /// </summary>
    public TerritoryData() { }


    /// <summary>
    /// 自身の持つ領域データをJSON形式にシリアライズする
    /// </summary>
    public string Serialize() {
      // 出力用Dictionary
      var outputDic = new Dictionary<string, object>();

      // 領域データDictionaryを作成
      var territoryDataDic = new Dictionary<string, object>();
      // MiniJSON writes the boxed int as a JSON number; ParseToInt turns it back through its
      // string form.
      territoryDataDic.Add( "BackgroundID", BackgroundID );

      // The Signboard key is written only when a position is set. On load, a missing key reads
      // back as null through the non-generic IDictionary indexer, which restores SignboardPosition
      // to null.
      if (SignboardPosition.HasValue) {
        var pos = SignboardPosition.Value;
        var signboardDic = new Dictionary<string, object>();
        signboardDic.Add( "PosX", pos.x );
        signboardDic.Add( "PosY", pos.y );
        signboardDic.Add( "PosZ", pos.z );
        territoryDataDic.Add( "Signboard", signboardDic );
      }

      // 領主城パネルをシリアライズして追加
      var castlePanelDic = SerializePanel( CastlePanel );
      // The castle panel uses the same "Panel" wrapper as the facility panels, so DeserializePanel
      // reads both.
      territoryDataDic.Add( "CastlePanel", castlePanelDic );

      // 施設パネルリストを作成
      var facilityPanelsList = new List<Dictionary<string, object>>();
      foreach (var panel in FacilityPanels)
        facilityPanelsList.Add( SerializePanel( panel ) );
      // List order is kept as it was, so facility panels load back in the same order.
      territoryDataDic.Add( "FacilityPanels", facilityPanelsList );

      // パスノードリストを作成
      var pathNodesList = new List<Dictionary<string, object>>();
      foreach (var node in PathNodes)
        pathNodesList.Add( SerializeNode( node ) );
      // Each node carries its own LinkedNodes list, so SerializeNode needs every node's
      // LinkedNodes to be non-null.
      territoryDataDic.Add( "PathNodes", pathNodesList );

      // ライティングリストを作成
      var lightsList = new List<Dictionary<string, object>>();
      foreach (var light in lights)
        lightsList.Add( SerializeLight( light ) );
      // The JSON key is "Lights" with a capital L, although the field is named lights; Deserialize
      // reads the same key.
      territoryDataDic.Add( "Lights", lightsList );

      // 全体を追加
      outputDic.Add( "TerritoryData", territoryDataDic );

      return Json.Serialize( outputDic );
    }

    /// <summary>
    /// 引数で渡された施設パネルの情報をDictionaryに変換して返す
    /// </summary>
    /// <returns>施設パネル情報をシリアライズしたDictionary</returns>
    private Dictionary<string, object> SerializePanel(Panel panel) {
      var outputDic = new Dictionary<string, object>();
      var panelDic = new Dictionary<string, object>();

      panelDic.Add( "PanelID", panel.PanelID );
      // Pos is a Vector2, so only X and Y exist to write.
      panelDic.Add( "PosX", panel.Pos.x );
      panelDic.Add( "PosY", panel.Pos.y );
      panelDic.Add( "BuildNodeID", panel.BuildNodeID );

      outputDic.Add( "Panel", panelDic );

      return outputDic;
    }

    /// <summary>
    /// 引数で渡されたノードの情報をDictionaryに変換して返す
    /// </summary>
    /// <returns>ノード情報をシリアライズしたDictionary</returns>
    private Dictionary<string, object> SerializeNode(Node node) {
      var outputDic = new Dictionary<string, object>();
      var nodeDic = new Dictionary<string, object>();

      nodeDic.Add( "NodeID", node.NodeID );
      // Only X and Y are written. DeserializeNode rebuilds Z from Y, so a Z value set in memory
      // does not survive a round trip.
      nodeDic.Add( "PosX", node.Pos.x );
      nodeDic.Add( "PosY", node.Pos.y );
      // The enum is stored as its integer value; renumbering PathNode.NodeType changes how saved
      // files read back.
      nodeDic.Add( "NodeType", (int)node.NodeType );
      // Stored as 1 or 0; ParseToBool maps any nonzero number back to true.
      nodeDic.Add( "GenerationNode", node.GenerationNode ? 1 : 0 );

      var linkedNodesList = new List<Dictionary<string, object>>();
      foreach (var linkedNode in node.LinkedNodes)
        linkedNodesList.Add( SerializeLinkedNode( linkedNode ) );
        
      nodeDic.Add( "LinkedNodes", linkedNodesList );
      outputDic.Add( "Node", nodeDic );

      return outputDic;
    }

    /// <summary>
    /// 引数で渡されたLightの情報をDictionaryに変換して返す
    /// </summary>
    /// <returns>ライティング情報をシリアライズしたDictionary</returns>
    private Dictionary<string, object> SerializeLight(Light light) {
      var outputDic = new Dictionary<string, object>();
      var lightDic = new Dictionary<string, object>();

      lightDic.Add( "PosX", light.Pos.x );
      lightDic.Add( "PosY", light.Pos.y );
      lightDic.Add( "PosZ", light.Pos.z );

      // The quaternion is stored as raw X, Y, Z, W components, and DeserializeLight rebuilds it in
      // the same order.
      lightDic.Add( "RotX", light.Rotation.x );
      lightDic.Add( "RotY", light.Rotation.y );
      lightDic.Add( "RotZ", light.Rotation.z );
      lightDic.Add( "RotW", light.Rotation.w );

      // The Unity LightType enum is stored as its integer value.
      lightDic.Add( "Type", (int)light.Type );

      lightDic.Add( "Range", light.Range );
      lightDic.Add( "SpotAngle", light.SpotAngle );
      lightDic.Add( "Intensity", light.Intensity );

      lightDic.Add( "ColorR", light.Color.r );
      lightDic.Add( "ColorG", light.Color.g );
      lightDic.Add( "ColorB", light.Color.b );
      lightDic.Add( "ColorA", light.Color.a );

      lightDic.Add( "CullingMask", light.CullingMask );

      outputDic.Add( "Light", lightDic );

      return outputDic;
    }

    /// <summary>
    /// 引数で渡されたリンクノードの情報をDictionaryに変換して返す
    /// </summary>
    private Dictionary<string, object> SerializeLinkedNode(Node.LinkedNode linkedNode) {
      var outputDic = new Dictionary<string, object>();
      var linkedNodeDic = new Dictionary<string, object>();

      linkedNodeDic.Add( "NodeID", linkedNode.NodeID );
      linkedNodeDic.Add( "PathType", (int)linkedNode.PathType );
      // The control point's Z is dropped; DeserializeLinkedNode derives it again from Y.
      linkedNodeDic.Add( "CurveCtrlPosX", linkedNode.CurveCtrlPointPos.x );
      linkedNodeDic.Add( "CurveCtrlPosY", linkedNode.CurveCtrlPointPos.y );
      outputDic.Add( "LinkedNode", linkedNodeDic );

      return outputDic;
    }


    /// <summary>
    /// jsonで保存された領域ファイルのデータを復元する
    /// </summary>
    public void Deserialize(string jsonString) {
      // Expects the shape that Serialize writes. If the text does not parse to an object, or a
      // required section is missing, the reads that follow throw.
      var rootDic = Json.Deserialize( jsonString ) as IDictionary;
      var territoryRootDic = rootDic["TerritoryData"] as IDictionary;

      var rawBackgroundID = territoryRootDic["BackgroundID"];
      // The Parse helpers go through ToString, so they accept whichever boxed number type MiniJSON
      // produced for the value.
      BackgroundID = ParseToInt( rawBackgroundID );

      var rawSignboard = territoryRootDic["Signboard"] as IDictionary;
      if (rawSignboard != null) {
        SignboardPosition = new Vector3( ParseToFloat( rawSignboard["PosX"] ), ParseToFloat( rawSignboard["PosY"] ), ParseToFloat( rawSignboard["PosZ"] ) );
      } else {
        SignboardPosition = null;
      }

      var rawCastlePanel = territoryRootDic["CastlePanel"] as IDictionary;
      CastlePanel = DeserializePanel( rawCastlePanel );

      var rawFacilityPanels = territoryRootDic["FacilityPanels"] as IList;
      var tmpList1 = new List<Panel>();
      // Each list element is cast to IDictionary by the foreach; an element of another type throws
      // InvalidCastException.
      foreach (IDictionary item in rawFacilityPanels)
        tmpList1.Add( DeserializePanel( item ) );
      // The new list is built in a temporary and assigned only after every element has been
      // parsed, so an exception part way through leaves the previous FacilityPanels in place.
      FacilityPanels = tmpList1;

      var rawPathNodes = territoryRootDic["PathNodes"] as IList;
      var tmpList2 = new List<Node>();
      foreach (IDictionary item in rawPathNodes)
        tmpList2.Add( DeserializeNode( item ) );
      PathNodes = tmpList2;

      var rawLights = territoryRootDic["Lights"] as IList;
      var tmpList3 = new List<Light>();
      foreach (IDictionary item in rawLights)
        tmpList3.Add( DeserializeLight( item ) );
      lights = tmpList3;
    }

    /// <summary>
    /// シリアライズされたデータから施設パネルを生成して返す
    /// </summary>
    private Panel DeserializePanel(IDictionary panelRootDic) {
      var panel = new Panel();

      var rawPanel = panelRootDic["Panel"] as IDictionary;
      panel.PanelID = ParseToInt(rawPanel["PanelID"]);
      panel.Pos = new Vector2(ParseToFloat(rawPanel["PosX"]), ParseToFloat(rawPanel["PosY"]));
      panel.BuildNodeID = ParseToInt(rawPanel["BuildNodeID"]);
      
      return panel;
    }

    /// <summary>
    /// シリアライズされたデータからノードを生成して返す
    /// </summary>
    private Node DeserializeNode(IDictionary nodeRootDic) {
      var node = new Node();

      var rawNode = nodeRootDic["Node"] as IDictionary;
      node.NodeID = ParseToInt(rawNode["NodeID"]);

      // The two-argument Vector3 constructor sets Z to 0, and the next line replaces that value.
      var posVect = new Vector3(ParseToFloat(rawNode["PosX"]), ParseToFloat(rawNode["PosY"]));
      // Z depends only on Y through GetFixedPosZ; the file carries no Z for nodes.
      posVect.z = CityController.GetFixedPosZ( posVect.y );
      node.Pos = posVect;

      node.NodeType = (PathNode.NodeType)ParseToInt(rawNode["NodeType"]);
      node.GenerationNode = ParseToBool(rawNode["GenerationNode"]);

      var rawLinkedNodesList = rawNode["LinkedNodes"] as IList;
      var tempList = new List<Node.LinkedNode>();
      foreach (IDictionary item in rawLinkedNodesList)
        tempList.Add( DeserializeLinkedNode( item ) );
      node.LinkedNodes = tempList;

      return node;
    }

    /// <summary>
    /// シリアライズされたデータからライティング情報を生成して返す
    /// </summary>
    private Light DeserializeLight(IDictionary lightRootDic) {
      var light = new Light();

      var rawLight = lightRootDic["Light"] as IDictionary;

      light.Pos = new Vector3(ParseToFloat(rawLight["PosX"]), ParseToFloat(rawLight["PosY"]), ParseToFloat(rawLight["PosZ"]));

      // The quaternion is built directly from the four stored components, with no normalising
      // step.
      light.Rotation = new Quaternion(ParseToFloat(rawLight["RotX"]), ParseToFloat(rawLight["RotY"]), ParseToFloat(rawLight["RotZ"]), ParseToFloat(rawLight["RotW"]));

      light.Type = (LightType)ParseToInt(rawLight["Type"]);

      light.Range = ParseToFloat(rawLight["Range"]);
      light.SpotAngle = ParseToFloat(rawLight["SpotAngle"]);
      light.Intensity = ParseToFloat(rawLight["Intensity"]);

      var colorR = ParseToFloat(rawLight["ColorR"]);
      var colorG = ParseToFloat(rawLight["ColorG"]);
      var colorB = ParseToFloat(rawLight["ColorB"]);
      var colorA = ParseToFloat(rawLight["ColorA"]);
      light.Color = new Color(colorR, colorG, colorB, colorA);

      light.CullingMask = ParseToInt(rawLight["CullingMask"]);

      return light;
    }

    /// <summary>
    /// シリアライズされたデータからリンクノードを生成して返す
    /// </summary>
    private Node.LinkedNode DeserializeLinkedNode(IDictionary linkedNodeRootDic) {
      var linkedNode = new Node.LinkedNode();

      var rawLinkedNode = linkedNodeRootDic["LinkedNode"] as IDictionary;
      linkedNode.NodeID = ParseToInt(rawLinkedNode["NodeID"]);
      linkedNode.PathType = (PathNodeInfo.PathType)ParseToInt(rawLinkedNode["PathType"]);

      Vector3 posVect = new Vector3(ParseToFloat(rawLinkedNode["CurveCtrlPosX"]), ParseToFloat(rawLinkedNode["CurveCtrlPosY"]));
      posVect.z = CityController.GetFixedPosZ(posVect.y);
      linkedNode.CurveCtrlPointPos = posVect;

      return linkedNode;
    }


    /// <summary>
    /// rawデータからintへの変換をおこなう
    /// </summary>
    /// <returns>intに変換された値</returns>
    private int ParseToInt(System.Object obj) {
      // int.Parse throws FormatException for text that is not a whole number. For example, a
      // fractional JSON value such as 2.5 gives the text "2.5" and fails here.
      return int.Parse( obj.ToString() );
    }

    /// <summary>
    /// rawデータからfloatへの変換をおこなう
    /// </summary>
    /// <returns>floatに変換された値</returns>
    private float ParseToFloat(System.Object obj) {
      return float.Parse( obj.ToString() );
    }

    /// <summary>
    /// rawデータからstringへの変換をおこなう
    /// </summary>
    /// <returns>stringに変換された値</returns>
    private string ParseToString(System.Object obj) {
      return obj.ToString();
    }

    /// <summary>
    /// rawデータからboolへの変換をおこなう
    /// </summary>
    /// <returns>boolに変換された値</returns>
    private bool ParseToBool(System.Object obj) {
      // Any nonzero integer counts as true. For example, 2 gives true and 0 gives false.
      return (ParseToInt( obj ) == 0 ? false:true);
    }

  }

}
