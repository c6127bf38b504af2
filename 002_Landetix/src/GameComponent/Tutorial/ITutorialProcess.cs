using System;

namespace Landetix.GameComponent.Tutorial {
    /// <summary>
    /// チュートリアルアクション型
    /// </summary>
    /// <param name="callback">終わったら呼ぶコールバック</param>
    public delegate void TutorialAction(Action callback);

    /// <summary>
    /// チュートリアルアクションID
    /// </summary>
    public enum TutorialActionID {
        #region WarFieldシーンの画面操作を禁止する

        /// <summary>
        /// WarFieldシーンのカメラ操作を禁止する
        /// </summary>
        SetDisabledCameraOperation = 1,

        /// <summary>
        /// WarFieldシーンの通常スキル以外の入力を禁止する
        /// </summary>
        SetEnableOnlySkillInput = 2,

        /// <summary>
        /// ウォーフィールドの通常スキル・スペシャルスキル入力を禁止する
        /// </summary>
        SetEnableOnlyNormalInput = 3,

        #endregion WarFieldシーンの画面操作を禁止する
        #region Field Action

        /// <summary>
        /// デッキ選択画面の戻るボタン無効
        /// </summary>
        DisableGoBackButtonOfDeckSelection = 201

        #endregion
    }

    /// <summary>
    /// チュートリアルタイプ
    /// </summary>
    public enum TutorialID {
        /// <summary>
        /// 無効な値
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// 初のバトル
        /// </summary>
        FirstBattle = 1,

        /// <summary>
        /// 最初の城
        /// </summary>
        City = 2,

        /// <summary>
        /// 初のエリア移動と行動
        /// </summary>
        FirstWarField = 3,

        /// <summary>
        /// ウォーフィールドから城へ戻る
        /// </summary>
        ReturnToWorldMapFromWarField = 4,

        /// <summary>
        /// The start of the app: the opening movie and the first battle, played until cleared.
        /// It takes 5, the one number the list leaves free.
        /// </summary>
        AppStart = 5,

        /// <summary>
        /// シティ、ラストカットインの有り無し
        /// </summary>
        CityLastCutScene = 6,

        /// <summary>
        /// スキルパネルのはじめての開
        /// </summary>
        FirstSkillPanelOpen = 7,

        /// <summary>
        /// オートモードのはじめてのON
        /// </summary>
        FirstAutoModeOn = 8,

        /// <summary>
        /// エンハンスのはじめての開放
        /// </summary>
        FirstEnhanceOpen = 9,

        /// <summary>
        /// 進化のはじめての開放
        /// </summary>
        FirstEvolutionOpen = 10,

        /// <summary>
        /// イベントシナリオのはじめての開放
        /// </summary>
        FirstLimitedScenarioOpen = 11,

        /// <summary>
        /// 売却のはじめての開放
        /// </summary>
        FirstCharaSellOpen = 12,

        /// <summary>
        /// はじめて名声ランクアップ
        /// </summary>
        FirstHonorRankUp = 13,

        /// <summary>
        /// デッキ編成解放
        /// </summary>
        FirstOrganizeDeck = 14,

        /// <summary>
        /// はじめて異常状態の攻撃を受けた
        /// </summary>
        FirstGotAbnormalDamage = 15,

        /// <summary>
        /// 自動デッキ選出解放
        /// </summary>
        AutoDeckSelection = 16,

        /// <summary>
        /// 初めてイベントポータルが開かれた
        /// </summary>
        FirstOpenEventPortal = 17,

        /// <summary>
        /// はじめて陣取得ユーザーに+効果が付与のされたエリアへ行く
        /// </summary>
        FirstAppearedPositiveForUserArea = 18,

        /// <summary>
        /// はじめて陣取得ユーザーに±効果が付与のされたエリアへ行く
        /// </summary>
        FirstAppearedPositiveOrNegativeArea = 19,

        /// <summary>
        /// はじめてプラス効果が出現するエリアから敵を攻撃
        /// </summary>
        FirstAppearedPositiveArea = 20,

        /// <summary>
        /// はじめてプラスかマイナスの効果が出現するエリアから敵を攻撃
        /// </summary>
        FirstAppearedPositiveAtLeastAnyOneArea = 21,

        /// <summary>
        /// 初めて特性伝播が発動した
        /// </summary>
        FirstTraitTransmission = 22,

        /// <summary>
        /// 初めて特性継承が発動した
        /// </summary>
        FirstTraitInheritance = 23,

        /// <summary>
        /// チャレンジバトルのはじめてのバトル開始
        /// </summary>
        FirstChallengeWarFieldTop = 24,
    }
}
