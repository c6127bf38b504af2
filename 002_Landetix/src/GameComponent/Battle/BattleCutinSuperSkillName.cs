/*
 * Plays the super-skill name cut-in. Callers set SkillNameSrc, comboInfo and damageType, then call
 * PlayStart, which fills the text, turns on the dedicated camera and runs the Animation until it
 * stops. Initialize hides the object, sets the alpha of each text's animated color to zero and
 * clears every text. When the clip finishes, the camera is turned off and the object is
 * deactivated again, ready for the next PlayStart.
 */
using UnityEngine;
using System.Collections;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent(typeof(Animation))]
	public class BattleCutinSuperSkillName : GameBehaviour
	{
		[SerializeField] private Animation cutinAnime;
		[SerializeField] private Renderer skillName;
		[SerializeField] private Renderer abnormalName;
		[SerializeField] private Renderer comboCount;
		[SerializeField] private Renderer comboDamage;
		[SerializeField] private Camera cutinCamera;
		[SerializeField] private BattleUIParticlePlayer particlePlayer;

		/// <summary>
		/// BattleCutInFont splits this source name into the plain and abnormal texts; set it,
		/// together with comboInfo and damageType, before calling PlayStart, because PlayStart
		/// reads all three.
		/// </summary>
		[SerializeField]
		public string SkillNameSrc = string.Empty;
		public ActiveSkillComboInfo comboInfo;
		public DamageType damageType;

		public void Initialize()
		{
			gameObject.SetActive(false);

			if (skillName != null)
			{
				// A renderer without a BattleAnimatedColor keeps its alpha.
				var a = skillName.gameObject.GetComponent<BattleAnimatedColor>();
				if (a != null)
				{
					a.mAnimatedColor.a = 0f;
				}
			}
			if (abnormalName != null)
			{
				var a = abnormalName.gameObject.GetComponent<BattleAnimatedColor>();
				if (a != null)
				{
					a.mAnimatedColor.a = 0f;
				}
			}
			if (comboCount != null)
			{
				var a = comboCount.gameObject.GetComponent<BattleAnimatedColor>();
				if (a != null)
				{
					a.mAnimatedColor.a = 0f;
				}
			}
			if (comboDamage != null)
			{
				var a = comboDamage.gameObject.GetComponent<BattleAnimatedColor>();
				if (a != null)
				{
					a.mAnimatedColor.a = 0f;
				}
			}

			if (skillName != null)
			{
				var f = skillName.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}
			if (abnormalName != null)
			{
				var f = abnormalName.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}
			if (comboCount != null)
			{
				var f = comboCount.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}
			if (comboDamage != null)
			{
				var f = comboDamage.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}
		}

		public void PlayStart() {
			// The object is activated first because a coroutine cannot be started on an inactive
			// GameObject.
			gameObject.SetActive(true);
			SetSkillNameTexture(SkillNameSrc);
			SetComboInfo(comboInfo, damageType);
			StartCoroutine(PlaySub());
		}

		void SetSkillNameTexture(string _skillNameSrc)
		{
			if (skillName != null)
			{
				BattleCutInFont f = skillName.GetComponent<BattleCutInFont>();
				string planeName = BattleCutInFont.GetSkillPlaneName(_skillNameSrc);
				// Passing true selects the super-skill font scale, whereas the normal cut-in
				// passes false.
				float fontScale = BattleCutInFont.GetFontScale(planeName, isSuperSkill: true);

				f.Text = planeName;
				f.gameObject.transform.localScale = new Vector3(fontScale, fontScale, 1f);
			}
			if (abnormalName != null)
			{
				BattleCutInFont f = abnormalName.GetComponent<BattleCutInFont>();
				var abnormal = BattleCutInFont.GetSkillAbnormalName(_skillNameSrc);
				float fontScale = BattleCutInFont.GetFontScale(abnormal, isSuperSkill: true);

				f.Text = abnormal;
				f.gameObject.transform.localScale = new Vector3(fontScale, fontScale, 1f);
			}
		}

		void SetComboInfo(ActiveSkillComboInfo comboInfo, DamageType damageType)
		{
			// Combo text is always filled here, whereas the normal cut-in disables it for super
			// skills.
			BattleCutInFont.SetComboInfo(comboCount, comboDamage, comboInfo, damageType);
		}

		IEnumerator PlaySub()
		{
			cutinCamera.enabled = true;
			// The speed-up is checked once before playing, then every frame until a check
			// succeeds, so a speed-up requested mid-clip is still applied; after a success no
			// further checks are made.
			var isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cutinAnime);
			cutinAnime.Play();
			while (cutinAnime.isPlaying)
			{
				// カットイン中にTapSpeedupボタンを押した場合を考慮してアニメーション再生中に
				// onTapSpeedupフラグを確認
				if (!isTapSpeedUpped) {
					isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cutinAnime);
				}
				yield return null;
			}
			// The cut-in camera is enabled only while the clip is playing.
			cutinCamera.enabled = false;
			gameObject.SetActive(false);
		}
		
		// アニメーションファイルからイベントで緑色のゲージを発射（カットインD&Dによる発生前提）
		void ShotParticle()
		{
			if(particlePlayer != null)
			{
				particlePlayer.Show(false);
			}
		}
	}
}
