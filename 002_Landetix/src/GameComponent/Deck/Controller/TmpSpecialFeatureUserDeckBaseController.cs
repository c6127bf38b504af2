/*
 * Builds one deck unit object per unit of a deck model, stacks them top to bottom and centres them
 * across this widget, and keeps a map from unit ID to each unit's controller. It also re-raises
 * every character input event from those units with itself added as the first argument.
 * GetInitializer must run first, because it sets DeckModel and creates the map that the indexer,
 * the lookups, the bulk operations and the IsLongTapIconEnabled setter all read. The per-unit
 * initializers are gathered into a list and started together as one coroutine.
 */
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Deck.Controller
{
	/// <summary>
	/// デッキ機能作用操作クラス.
	/// </summary>
	public class TmpSpecialFeatureUserDeckBaseController : GameBehaviour
	{
		/// <summary>
		/// デッキユニットオブジェクト生成用プレハブ.
		/// </summary>
		[SerializeField]
		private GameObject deckUnitPrefab;

		/// <summary>
		/// モデル.
		/// </summary>
		/// <value>Value.</value>
		public IDeck<TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckModel { get; private set; }

		/// <summary>
		/// デッキユニット毎のコントローラーマップ.
		/// </summary>
		private IDictionary< byte, TmpSpecialFeatureUserDeckUnitController > unitControllerMap;

		/// <summary>
		/// [パフォーマンスチューニング] キャラクタースロット長押し時のハイライトをオフにするか？.
		/// </summary>
		private bool isLongTapIconEnabled;
		/// <summary>
		/// The setter passes the value to every unit controller already in the map before storing
		/// it. Calling it before GetInitializer fails because the map is still null. Units that
		/// GetInitializer creates later are not given the stored value.
		/// </summary>
		public bool IsLongTapIconEnabled
		{
			get
			{
				return this.isLongTapIconEnabled;
			}
			set
			{
				foreach( var unit in this.unitControllerMap.Values )
				{
					unit.IsLongTapIconEnabled = value;
				}
				
				this.isLongTapIconEnabled = value;
			}
		}

		/// <summary>
		/// キャラポートがプレスされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, bool > CharacterPress = delegate {};

		/// <summary>
		/// キャラポートがタップされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController > CharacterTapped = delegate {};

		/// <summary>
		/// キャラポートが長押しされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController > CharacterLongTapped = delegate {};
		
		/// <summary>
		/// キャラポートがスワイプされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController > CharacterBeginSwipe = delegate {};

		/// <summary>
		/// キャラポートがドラッグ開始した.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController > CharacterDragStarted = delegate {};

		/// <summary>
		/// キャラポートがドラッグされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, Vector2 > CharacterDragging = delegate {};

		/// <summary>
		/// キャラポートがドロップされた.
		/// </summary>
		public event Action< TmpSpecialFeatureUserDeckBaseController, TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController, GameObject > CharacterDropped = delegate {};

		/// <summary>
		/// Checks that this object and the prefab both carry a UIWidget, because GetInitializer
		/// reads the width and height of both.
		/// </summary>
		private void Awake()
		{
			Validator.HasComponent< UIWidget >( this.gameObject );
			Validator.HasComponent< UIWidget >( this.deckUnitPrefab );
		}

		/// <summary>
		/// 初期化処理取得.
		/// </summary>
		/// <param name="deckModel">デッキモデル.</param>
		/// <param name="detailLabelTimer">ユニット詳細ラベルスイッチングデリゲート</param>
		/// <returns>コルーチン.</returns>
		public IEnumerator GetInitializer( IResourceCache resourceCache, IDeck< TmpSpecialFeatureUserDeckUnitModel, IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter > deckModel, uint maxCost, TimeLine timeLine, UIAtlas additiveDeckUIAtlas, Func< SwitchingTimingInfo > detailLabelTimer = null, uint? maxRarityCost = null )
		{
			this.DeckModel = deckModel;
			// A new map is made on each call, so lookups only see the units created by the latest
			// initialization.
			this.unitControllerMap = new Dictionary< byte, TmpSpecialFeatureUserDeckUnitController >();

			var unitWidth = this.deckUnitPrefab.GetComponent< UIWidget >().width;
			var unitHeight = this.deckUnitPrefab.GetComponent< UIWidget >().height;
			// There is one gap above the first unit, one between each pair and one below the last,
			// so count+1 gaps share the space the units leave free. Example: container height 600,
			// unit height 150, 3 units gives (600 − 450) / 4, which is 37 after integer division.
			// With no units the divisor is 1. If the units are taller than the container, the gap
			// is negative.
			var yGap = (base.GetComponent< UIWidget >().height - unitHeight * deckModel.DeckUnits.Count) / (2 + deckModel.DeckUnits.Count - 1);
			// Centres each unit across the container. For example, width 400 and unit width 300
			// give x = 50.
			var x = ( base.GetComponent< UIWidget >().width - unitWidth ) / 2;

			// y grows more negative as it goes, so units run downward from one gap below the local
			// origin. With the numbers above, units sit at −37, −224 and −411.
			var y = -yGap;
			var coroutines = new List< IEnumerator >();
			foreach ( var deckUnitModel in deckModel.DeckUnits )
			{
				var deckUnit = NGUITools.AddChild( this.gameObject, this.deckUnitPrefab );
				var position = Vector3.zero;
				position.x = x;
				position.y = y;
				deckUnit.transform.localPosition = position;
				y -= yGap + unitHeight;

				var unitController = deckUnit.GetComponent< TmpSpecialFeatureUserDeckUnitController >();
				// The unit's ID becomes the key. A repeated UnitID replaces the earlier entry, but
				// the earlier child object and its event subscriptions stay in place.
				this.unitControllerMap[deckUnitModel.UnitID] = unitController;
				// These handlers are what let outside code subscribe once to this controller
				// instead of to every unit.
				unitController.CharacterTapped += ChildCharacterTapped;
				unitController.CharacterLongTapped += ChildCharacterLongTapped;
				unitController.CharacterBeginSwipe += ChildCharacterBeginSwipe;
				unitController.CharacterDragStarted += ChildCharacterDragStarted;
				unitController.CharacterDragging += ChildCharacterDragging;
				unitController.CharacterPress += ChildCharacterPress;
				unitController.CharacterDropped += ChildCharacterDropped;

				var viewModel = this.CreateViewModel( deckUnitModel );

				// The unit initializers are collected here and handed to
				// Enumerator.GetParallelized together, not yielded one after another.
				coroutines.Add( unitController.GetInitializer( resourceCache, viewModel, maxCost, timeLine, additiveDeckUIAtlas, detailLabelTimer, maxRarityCost ) );
			}

			// All unit objects, positions and subscriptions are set up before this yield. Only the
			// per-unit initialization is left to the combined coroutine.
			yield return StartCoroutine( Enumerator.GetParallelized( coroutines ) );
		}

		/// <summary>
		/// <see cref="unitControllerMap"/>にアクセスするインデクサ.
		/// </summary>
		/// <value> デッキユニットコントローラー. </value>
		/// <param name="unitID"> デッキユニットID. </param>
		public TmpSpecialFeatureUserDeckUnitController this[ byte unitID ]
		{
			get
			{
				// Reads the dictionary directly, so an ID that was never created throws
				// KeyNotFoundException.
				return this.unitControllerMap[ unitID ];
			}
		}

		/// <summary>
		/// 各ユニットの所持キャラクターを更新
		/// </summary>
		public void UpdateUserCharacter()
		{
			// For each unit, the characters are refreshed before the cost label is updated.
			foreach( var unitController in this.unitControllerMap.Values )
			{
				unitController.UpdateUserCharacter();
				unitController.UpdateCostLabel();
			}
		}

		/// <summary>
		/// 全てのユニットと、その所持全てのキャラクターに対しての処理<br/>
		/// 空キャラクタースロットの場合、エラー
		/// </summary>
		/// <param name="each">処理デリゲート</param>
		public void ForEachUnitAndCharacter( Action< TmpSpecialFeatureUserDeckUnitController, SpecialFeatureUserDeckCharacterController > each )
		{
			// The loop follows the order of DeckModel.UnitIds, not the map's order. An ID that is
			// missing from the map throws before the null check runs. Null entries, such as one
			// left when the prefab lacked the unit controller component, are skipped.
			foreach( var unitID in this.DeckModel.UnitIds )
			{
				var unitController = this.unitControllerMap[ unitID ];
				if ( unitController != null )
				{
					// The slot ID from the unit is dropped, and only the unit and character
					// controllers reach the delegate.
					unitController.ForEachCharacter(
						( byte slotID, SpecialFeatureUserDeckCharacterController characterController ) =>
						{
							each( unitController, characterController );
						}
					);
				}
			}
		}

		/// <summary>
		/// 全ユニットに対しての処理<br/>
		/// </summary>
		/// <param name="each">処理デリゲート</param>
		public void ForEachUnit( Action< TmpSpecialFeatureUserDeckUnitController > each )
		{
			// Same order and lookup rules as ForEachUnitAndCharacter, but the delegate gets the
			// unit alone.
			foreach( var unitID in this.DeckModel.UnitIds )
			{
				var unitController = this.unitControllerMap[ unitID ];
				if ( unitController != null )
				{
					each( unitController );
				}
			}
		}

		/// <summary>
		/// ユニットIDに応じたユニットコントローラを取得する
		/// </summary>
		/// <param name="unitID">ユニットID</param>
		/// <returns>ユニットコントローラー</returns>
		public TmpSpecialFeatureUserDeckUnitController GetUnitController( byte unitID )
		{
			// Same as the indexer: an unknown ID throws KeyNotFoundException.
			return this.unitControllerMap[ unitID ];
		}

		/// <summary>
		/// 管理しているマークのアニメーション同期
		/// </summary>
		public void SyncAllMarkAnimation()
		{
			// Goes through the map's values directly, in dictionary order, with no null check.
			foreach( var unit in this.unitControllerMap.Values )
			{
				unit.SyncAllMarkAnimation();
			}
		}

		/// <summary>
		/// 管理しているマークのスプライトのタイミング同期
		/// </summary>
		public void SyncMarkSpriteTiming()
		{
			// Null entries in the map are skipped.
			foreach( var unitController in this.unitControllerMap.Values )
			{
				if ( unitController != null )
				{
					unitController.SyncMarkSpriteTiming();
				}
			}
		}

		/// <summary>
		/// ユニット詳細ラベルのタイミング同期
		/// </summary>
		public void SyncDetailLabelTiming()
		{
			// Null entries in the map are skipped, as in SyncMarkSpriteTiming.
			foreach( var unitController in this.unitControllerMap.Values )
			{
				if ( unitController != null )
				{
					unitController.SyncDetailLabelTiming();
				}
			}
		}

		/// <summary>
		/// 指定したIDのユニットのキャラにチュートリアル用のコライダーを追加登録する<br/>
		/// 既に登録されている場合は上書きする
		/// </summary>
		/// <param name="unitID">ユニットID</param>
		public void RegisterUnitColliderForTutorial( byte unitID )
		{
			// Every call registers the same slot index, 3, whatever the unit.
			byte slotIdx = 3;
			// Checks for the key explicitly so an unknown unit ID gets an exception whose message
			// names that ID.
			if( this.unitControllerMap.ContainsKey( unitID ) )
			{
				this.unitControllerMap[ unitID ].RegisterCharacterColliderForTutorial( slotIdx );
			}
			else
			{
				throw new KeyNotFoundException( "unitID:" + unitID + "is invalid" );
			}
		}

		/// <summary>
		/// デッキユニットビューモデル生成.
		/// </summary>
		/// <returns>デッキユニットビューモデル.</returns>
		/// <param name="deckUnitModel">DeckModel.</param>
		protected TmpSpecialFeatureUserDeckUnitViewModel CreateViewModel( TmpSpecialFeatureUserDeckUnitModel deckUnitModel )
		{
			// A fresh view model is built on each call, and GetInitializer calls this once per
			// unit model.
			return new TmpSpecialFeatureUserDeckUnitViewModel( deckUnitModel );
		}


		/// <summary>
		/// 子キャラ立ち絵タップ処理.
		/// </summary>
		protected void ChildCharacterTapped( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController )
		{
			// Every public event starts with an empty delegate, so raising it here never hits null
			// even with no subscribers. This controller is passed in front of the unit's
			// arguments.
			this.CharacterTapped( this, unitController, characterController );
		}
		
		/// <summary>
		/// 子キャラ立ち絵長押し処理.
		/// </summary>
		protected void ChildCharacterLongTapped( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController )
		{
			// Forwards a long tap from a unit, adding this controller as the sender.
			this.CharacterLongTapped( this, unitController, characterController );
		}
		
		/// <summary>
		/// 子キャラ立ち絵スワイプ開始処理.
		/// </summary>
		protected void ChildCharacterBeginSwipe( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController )
		{
			// Forwards the start of a swipe from a unit, adding this controller as the sender.
			this.CharacterBeginSwipe( this, unitController, characterController );
		}

		/// <summary>
		/// 子キャラ立ち絵ドラッグ開始処理.
		/// </summary>
		protected void ChildCharacterDragStarted( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController )
		{
			// Forwards the start of a drag from a unit, adding this controller as the sender.
			this.CharacterDragStarted( this, unitController, characterController );
		}
		
		/// <summary>
		/// 子キャラ立ち絵ドラッグ処理.
		/// </summary>
		protected void ChildCharacterDragging( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, Vector2 delta )
		{
			// The drag delta from the unit is passed on unchanged.
			this.CharacterDragging( this, unitController, characterController, delta );
		}

		/// <summary>
		/// 子キャラ立ち絵プレス時処理.
		/// </summary>
		/// <param name="characterController">キャラ立ち絵.</param>
		/// <param name="isPressed">プレス状態.</param>
		protected void ChildCharacterPress( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, bool isPressed )
		{
			// The press state is passed through, so subscribers see both press and release.
			this.CharacterPress( this, unitController, characterController, isPressed );
		}

		/// <summary>
		/// 子キャラ立ち絵ドロップ処理.
		/// </summary>
		protected void ChildCharacterDropped( TmpSpecialFeatureUserDeckUnitController unitController, SpecialFeatureUserDeckCharacterController characterController, GameObject dropped )
		{
			// The dropped GameObject from the unit is passed through as the last argument.
			this.CharacterDropped( this, unitController, characterController, dropped );
		}

	}
}
