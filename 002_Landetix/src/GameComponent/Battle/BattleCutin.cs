/*
 * Drives the normal-skill cut-in for a battle character. It fills in the skill name, combo and
 * character name text, picks one of two serialized parameter sets depending on whether the skill
 * is a super skill, and applies the background color, particle names and name placement from that
 * set. Initialize prepares every text renderer and leaves the object inactive. SetParams runs
 * before each showing and ends by handing over to the base class. The chosen set is remembered in
 * isSuperSkill, so the later calls OnShakeCamera, OnShotParticle and OnSwitchCamera act on
 * whichever set the last SetParams picked.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	public class BattleCutin: BattleCutInBase
	{
		/// <summary>
		/// Length-to-scale bounds and x offset that SetCharaNameFont uses to size and place the
		/// name background plate.
		/// </summary>
		[SerializeField] CutInCharaNameBGLayoutParam charaNameLayoutBGParam = new CutInCharaNameBGLayoutParam();
		[SerializeField] private Renderer charaName = null;
		[SerializeField] private GameObject charaNameBG = null;
		[SerializeField] private Renderer skillName = null;
		[SerializeField] private Renderer skillAbnormalName = null;
		[SerializeField] private Renderer comboCount = null;
		[SerializeField] private Renderer comboDamage = null;

		/// <summary>
		/// Looked up by GameObject name in ApplyParam, and shown or hidden as a group by
		/// OnShotParticle and OnSwitchCamera.
		/// </summary>
		[SerializeField] private List<BattleUIParticlePlayer> particles = new List<BattleUIParticlePlayer>();

		[SerializeField] private Renderer bgRenderer = null;
		/// <summary>
		/// GetCurrentParam returns superCutInParam when isSuperSkill is true, and normalCutInParam
		/// otherwise.
		/// </summary>
		[SerializeField] private CutInParam normalCutInParam = new CutInParam();
		[SerializeField] private CutInParam superCutInParam = new CutInParam();
		
		// Super or 必殺 でカットイン用パラメータを選択するので
		private bool isSuperSkill = false;

		public override void Initialize()
		{
			gameObject.SetActive(true);
			base.Initialize();
			
			// 一旦表示状態にしないとlocalPositionがずれるようなので
			gameObject.SetActive(true);

			// Each font renderer has its outlines built once here and its text cleared, so no text
			// from an earlier use is visible; a renderer that is not assigned is skipped.
			if (skillName != null)
			{
				var f = skillName.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}
			if (skillAbnormalName != null)
			{
				var f = skillAbnormalName.GetComponent<BattleCutInFont>();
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
			if (charaName != null)
			{
				var f = charaName.GetComponent<BattleCutInFont>();
				f.CreateOutLines();
				f.Text = string.Empty;
			}

			// Resetting the flag means an OnShakeCamera call before any SetParams uses the normal
			// preset.
			isSuperSkill = false;

			// Setup ends with the object hidden, even though it was forced active above.
			gameObject.SetActive(false);
		}

		public override void Release()
		{
			base.Release();
		}

		/// <summary>
		/// Order matters: the flag must be stored before GetCurrentParam reads it, and the name
		/// layout is set from param.charaNameAlign before ApplyParam moves and scales the name. For
		/// a super skill both skill-name renderers are hidden and the combo text is disabled;
		/// otherwise they are shown and filled from the character's current active skill.
		/// </summary>
		override protected void SetParams(IBattleChara chara, bool isSuperSkill, ActiveSkillComboInfo comboInfo, DamageType damageType)
		{
			// super skill であるかをアニメーション切り替え用に保存
			this.isSuperSkill = isSuperSkill;

			// 技名
			if (isSuperSkill)
			{
				if (skillName != null) { skillName.gameObject.SetActive(false); }
				if (skillAbnormalName != null) { skillAbnormalName.gameObject.SetActive(false); }
			}
			else
			{
				if (skillName != null) { skillName.gameObject.SetActive(true); }
				if (skillAbnormalName != null) { skillAbnormalName.gameObject.SetActive(true); }
				SetSkillNameFont(chara);
			};

			// コンボ数・コンボダメージ数
			SetComboInfo(comboInfo, isSuperSkill, damageType);

			// 現在のカットインパラメータ
			CutInParam param = this.GetCurrentParam();

			// キャラ名
			SetCharaNameFont(chara, param.charaNameAlign);

			// 共通カットインパラメータ
			ApplyParam(param);

			// 自カットインパラメータ
			base.SetParams(chara, isSuperSkill, comboInfo, damageType);
		}

		private CutInParam GetCurrentParam()
		{
			return (this.isSuperSkill ? this.superCutInParam : this.normalCutInParam);
		}

		private void ApplyParam(CutInParam param)
		{
			// 背景色
			if (bgRenderer != null)
			{
				// Renderer.material gives this renderer its own material copy, so the color change
				// does not reach other users of the shared material.
				bgRenderer.material.SetColor("_MainColor", param.bgColor);
			}
			
			// Inkパーティクル変更
			BattleUIParticlePlayer inkPlayer =
				this.particles.Find(x => x.name == "Particle_Ink");
			// Particles are matched by exact GameObject name, so if no entry has that name the
			// particle change is skipped without any error.
			if (inkPlayer != null) 
			{
				inkPlayer.ParticleName = param.inkParticleName; ;
			}

			// 属性パーティクル変更
			BattleUIParticlePlayer elementPlayer =
				this.particles.Find(x => x.name == "Particle_Element");
			if (elementPlayer != null)
			{
				elementPlayer.ParticleName = param.elementParticleName; ;
			}

			// チャラ名位置
			charaName.gameObject.transform.localPosition = param.charaNameLocalPos;
			charaName.gameObject.transform.localScale = param.charaNameLocalScale;
		}

		void SetSkillNameFont(IBattleChara chara)
		{
			if (chara == null)
			{
				Debug.LogError("chara is null");
				return;
			}
			// When the current skill is invalid, an error is logged and the skill name text is
			// left as it was.
			if (chara.GetActiveSkillIF().CurrentSkillParam.IsValid == false)
			{
				Debug.LogError("skill is invalid");
				return;
			}

			if (skillName != null)
			{
				BattleCutInFont f = skillName.GetComponent<BattleCutInFont>();
				// BattleCutInFont turns the skill name into a plain part and an abnormal part, and
				// each part is scaled by the factor GetFontScale returns for it; passing false
				// selects the non-super scale.
				string planeName = BattleCutInFont.GetSkillPlaneName(chara.GetActiveSkillIF().CurrentSkillParam.Name);
				float fontScale = BattleCutInFont.GetFontScale(planeName, isSuperSkill: false);

				f.Text = planeName;
				f.gameObject.transform.localScale = new Vector3(fontScale, fontScale, 1f);
			}
			if (skillAbnormalName != null)
			{
				BattleCutInFont f = skillAbnormalName.GetComponent<BattleCutInFont>();
				var abnormal = BattleCutInFont.GetSkillAbnormalName(chara.GetActiveSkillIF().CurrentSkillParam.Name);
				float fontScale = BattleCutInFont.GetFontScale(abnormal, isSuperSkill: false);

				f.Text = abnormal;
				f.gameObject.transform.localScale = new Vector3(fontScale, fontScale, 1f);
			}
		}

		void SetComboInfo(ActiveSkillComboInfo comboInfo, bool isSuperSkill, DamageType damageType)
		{
			if (isSuperSkill)
			{
				BattleCutInFont.DisableComboInfo(comboCount, comboDamage);
			}
			else
			{
				BattleCutInFont.SetComboInfo(comboCount, comboDamage, comboInfo, damageType);
			}
		}

		void SetCharaNameFont(IBattleChara chara, CutInParam.Alignment align)
		{
			if (chara == null)
			{
				Debug.LogError("chara is null");
				return;
			}

			if (charaName != null)
			{
				// The TextMesh anchor and alignment both follow align; an Alignment value outside
				// the three cases leaves them unchanged.
				var textMesh = charaName.GetComponent<TextMesh>();
				if (textMesh != null)
				{
					switch (align)
					{
						case CutInParam.Alignment.center:
							textMesh.anchor = TextAnchor.MiddleCenter;
							textMesh.alignment = TextAlignment.Center;
							break;
						case CutInParam.Alignment.left:
							textMesh.anchor = TextAnchor.MiddleLeft;
							textMesh.alignment = TextAlignment.Left;
							break;
						case CutInParam.Alignment.right:
							textMesh.anchor = TextAnchor.MiddleRight;
							textMesh.alignment = TextAlignment.Right;
							break;
					}
				}

				// フォントテクスチャ出力
				BattleCutInFont f = charaName.GetComponent<BattleCutInFont>();
				// The force flag is set before Text is assigned, so it applies to this assignment.
				f.IsForceUpdateTextOnSetText = true;
				f.Text = chara.GetName();
			}

			// The plate's x and y scale come from the name's character count, mapped between
			// minLength/maxLength and the per-axis min/max scales. With left alignment the plate's
			// center sits half its width plus posXOffset to the right, and right alignment mirrors
			// that; for example, w = 2 and posXOffset = 0.1 give x = 1.1 or -1.1. The existing z
			// position is kept.
			if (charaNameBG != null)
			{
				// 背景
				float w = BattleCutInFont.GetScaleByStringLength(chara.GetName().Length, charaNameLayoutBGParam.minLength, charaNameLayoutBGParam.minScaleX, charaNameLayoutBGParam.maxLength, charaNameLayoutBGParam.maxScaleX);
				float h = BattleCutInFont.GetScaleByStringLength(chara.GetName().Length, charaNameLayoutBGParam.minLength, charaNameLayoutBGParam.minScaleY, charaNameLayoutBGParam.maxLength, charaNameLayoutBGParam.maxScaleY);
				charaNameBG.transform.localScale = new Vector3(w, h, 1f);
				float z = charaNameBG.transform.localPosition.z;
				switch (align)
				{
					case CutInParam.Alignment.center:
						charaNameBG.transform.localPosition = new Vector3(0f, 0f, z);
						break;
					case CutInParam.Alignment.left:
						charaNameBG.transform.localPosition = new Vector3((w * 0.5f) + charaNameLayoutBGParam.posXOffset, 0f, z);
						break;
					case CutInParam.Alignment.right:
						charaNameBG.transform.localPosition = new Vector3((((w * 0.5f) + charaNameLayoutBGParam.posXOffset) * -1f), 0f, z);
						break;
				}
			}
		}

		override public void OnShakeCamera()
		{
			if (BattleCameraDirector.Instance != null)
			{
				// This uses the preset picked by the last SetParams, so normal and super cut-ins
				// can shake the camera differently; nothing happens without a camera director
				// instance.
				var camshakeParam = GetCurrentParam().camShakeParam;
				BattleCameraDirector.Instance.ActiveCamera.Shake(camshakeParam);
			}
		}

		override public void OnShotParticle()
		{
			foreach (var particle in this.particles)
			{
				particle.Show(false);
			}
		}

		override public void OnSwitchCamera()
		{
			// The base handling runs first, then every particle is hidden with the same fixed
			// argument.
			base.OnSwitchCamera();
			foreach (var particle in this.particles)
			{
				particle.Hide(0.16666667f);
			}
		}
	}
}
