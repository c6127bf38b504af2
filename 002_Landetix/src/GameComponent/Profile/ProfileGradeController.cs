/*
 * Draws a profile's rank-match grade: a name label, two frame sprites named by color category, and
 * an icon material whose textures are swapped per grade ID. Initialize takes grade, category and
 * name from the model. When the model says not to show the grade, it falls back to grade 0, the
 * first color and a localized name. UpdateGradeFrame reads category and UpdateGradeIcon reads
 * grade, so both fields must be set before either is called. While a rank-match event runs, the
 * icon loads ID 0 and only the event label is shown.
 */
using UnityEngine;
using System;
using TeldaRel;
using TeldaRel.Scene;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.Item;
using Landetix.Model.User;
using Landetix.Model.Profile;
using Landetix.Model.RankMatch;
using Landetix.GameComponent;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character;
using Landetix.GameComponent.Friend;
using Landetix.GameComponent.Profile.FavoriteCharacter;
using Landetix.Library.Resource;
using TeldaRel.Localize;

namespace Landetix.GameComponent.Profile
{
	public class ProfileGradeController : GameBehaviour
	{
		[SerializeField]UILabel	gradeLabel;
		[SerializeField]UITexture	gradeIcon;			// グレードアイコンのメイン画像
		[SerializeField]UISprite	gradeFrameA;		// グレードアイコンのフレーム
		[SerializeField]UISprite	gradeFrameB;		// グレード名テキストのフレーム
		[SerializeField]UILabel		duringEventLabel;	// イベント中は表示されない
		[SerializeField]UILabel		nonParticipatingLabel;	// 参加者全員表示設定 非参加者に対して表示される
		[SerializeField]UILabel		expiredGradeLabel;	// 制限時間表示設定 期限切れのプレイヤーに対して表示される

		/// <summary>
		/// Serialized defaults that Initialize overwrites.
		/// </summary>
		[SerializeField,Range(1,16)]int grade=1;
		[SerializeField,Range(0,2)]int category=1;

		/// <summary>
		/// ID 0 serves as the hidden-grade icon and the event-period icon. It is also the value
		/// that shows the non-participant label.
		/// </summary>
		static readonly int NonPaticipatingGradeID = 0;

		/// <summary>
		/// category indexes this array, so it must stay from 0 to 2. For example, 1 gives the
		/// sprite names "GradeIconSilver" and "GradeFrameSilver".
		/// </summary>
		static string[] CategoryToColor = new string[]{"Bronze","Silver","Gold"};

		public void Initialize( ProfileUserModel profileUserModel )
		{
			if( profileUserModel.IsShowGrade )
			{
				// グレード表示フラグが立っているとき
				grade = (int)profileUserModel.GradeID;
				// The model's category is cast straight to an index into CategoryToColor.
				category = (int)profileUserModel.GradeCategory;
				gradeLabel.text = profileUserModel.GradeName;
			}
			else
			{
				// グレード表示フラグが立っていないとき
				grade = NonPaticipatingGradeID;

				// グレード非所持色で表示
				category = 0;
				gradeLabel.text = Text.Get("friend.limit_expired_grade_name");
			}

			UpdateGradeFrame();
			UpdateGradeIcon( profileUserModel );
		}

		// アイコン枠の更新
		public void UpdateGradeFrame()
		{
			this.gradeFrameA.spriteName = "GradeIcon" + CategoryToColor[category];
			this.gradeFrameB.spriteName = "GradeFrame" + CategoryToColor[category];
		}

		// アイコンの更新
		// グレードID,色カテゴリー が流れて来た前提
		// ランキングマッチシステム.フレンドにグレード表示機能を付ける対応
		public void UpdateGradeIcon( ProfileUserModel profileUserModel )
		{
			// 前回の情報をすべて非表示にしておく
			if( this.duringEventLabel != null )
			{
				this.duringEventLabel.gameObject.SetActive(false);
			}
			if( this.nonParticipatingLabel != null )
			{
				this.nonParticipatingLabel.gameObject.SetActive(false);
			}
			if( this.expiredGradeLabel != null )
			{
				this.expiredGradeLabel.gameObject.SetActive(false);
			}


			// With no material on the icon, nothing is loaded and all three labels stay hidden.
			if( this.gradeIcon.material != null )
			{
				// イベント期間中はアイコンが表示されない
				if( RmcSystemAPI.IsDuringEvent()==true )
				{
					this.gradeIcon.material = ReplaceMaterial( this.gradeIcon.material, 0u );
					if( this.duringEventLabel != null )
					{
						// 情報を表示
						this.duringEventLabel.gameObject.SetActive(true);
					}
				}
				else
				{
					// SetLabelInGradeIcon runs only outside event periods, so its labels never
					// appear alongside the event label.
					this.gradeIcon.material = ReplaceMaterial( this.gradeIcon.material, (uint)this.grade );
					SetLabelInGradeIcon( profileUserModel );
				}
			}
		}

		// アイコンに表示するラベルの設定処理
		private void SetLabelInGradeIcon( ProfileUserModel profileUserModel )
		{
			// When the grade is shown, the non-participant label appears only for grade 0. When it
			// is hidden, Initialize has already set grade 0 and the expired label appears instead.
			if( profileUserModel.IsShowGrade == true )
			{
				// 参加者全員表示設定がfalseの時は非参加者用の表示
				if( this.nonParticipatingLabel != null )
				{
					this.nonParticipatingLabel.gameObject.SetActive(this.grade==NonPaticipatingGradeID);
				}
			}
			else
			{
				// グレード表示機能が無効で、グレードが取得できない場合はそのように表示
				if ( this.expiredGradeLabel != null )
				{
					this.expiredGradeLabel.gameObject.SetActive( true );
				}
			}
		}

		// テクスチャを入れ替える
		private Material ReplaceMaterial( Material mat, uint nID )
		{
			// The icon's material is copied before textures are set, and the copy becomes the
			// icon's material.
			Material copyMat = new Material( mat );
			if( copyMat != null )
			{
				// acbファイルで登録してるのですべては使用できない
				// メインと合成するマスク部分をオーバーライドする
				string path = Path.Grade.IconPath( nID );
				Texture2D icon = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>( path );
				string maskPath = Path.Grade.IconMaskPath( nID );
				Texture2D mask = CachedResourceManager.Instance.ResourceCache.GetResource<Texture2D>( maskPath );
				// Both the main texture and its mask must load. If either is missing, the copy
				// keeps the copied material's textures and only the icon path is logged.
				if( icon != null && mask != null )
				{
					copyMat.SetTexture("_MainTex", icon);
					copyMat.SetTexture("_MaskTex", mask);
				}
				else
				{
					Debug.LogError( "failed to load assetbundle textue : " + path );
				}
			}

			return copyMat;
		}
	}
}
