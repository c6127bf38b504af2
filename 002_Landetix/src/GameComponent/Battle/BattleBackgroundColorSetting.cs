/*
 * Combines any number of indexed tint channels into one total color and writes it, scaled by each
 * renderer's original value, into the COlOR_PROPATY_NAME property of the shared materials of child
 * renderers. SetColorRGB updates a channel, UpdateTintColor folds all channels into the total, and
 * the totalColor setter pushes that total to the renderers through UpdateColor. The renderer list
 * and each original color are captured once, at the first write or at Initialize, so renderers
 * added later are not tinted.
 */
namespace Landetix.GameComponent.Battle
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// バトルシーン中の背景に現れる色調を制御するComponent.
	/// </summary>
	public class BattleBackgroundColorSetting : MonoBehaviour
	{
		/// <summary>
		/// 色情報.
		/// </summary>
		public class ColorChannel
		{
			/// <summary>
			/// 指定したインデックスで色情報を作りたい場合に利用する
			/// </summary>
			public ColorChannel(int _index)
			{
				// A channel starts at mid gray, which gives a mulColor of 1 and an addColor of 0,
				// so a new channel leaves the total unchanged.
				this.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
				this.index = _index;
			}

			#region properties

			/// <summary>
			/// 色情報(元データ).
			/// </summary>
			public UnityEngine.Color color { get; set; }

			/// <summary>
			/// インデックス.
			/// </summary>
			public int index { get; private set; }

			/// <summary>
			/// Shaderに反映されるMul Color.
			/// </summary>
			public Color mulColor
			{
				// Maps 0..0.5 onto a 0..1 multiplier and clamps above; for example a red of 0.25
				// gives 0.5, and any red of 0.5 or more gives 1. Alpha stays 1 from Color.black.
				get
				{
					Color _color = UnityEngine.Color.black;
					_color.r = Mathf.Clamp01(this.color.r * 2);
					_color.g = Mathf.Clamp01(this.color.g * 2);
					_color.b = Mathf.Clamp01(this.color.b * 2);

					return _color;
				}
			}

			/// <summary>
			/// Shaderに反映されるAdd Color.
			/// </summary>
			public Color addColor
			{
				// Only the part above 0.5 adds light: 0.75 gives 0.5, and anything at or below 0.5
				// gives 0.
				get
				{
					Color _color = UnityEngine.Color.black;
					_color.r = Mathf.Clamp01((this.color.r - 0.5f) * 2);
					_color.g = Mathf.Clamp01((this.color.g - 0.5f) * 2);
					_color.b = Mathf.Clamp01((this.color.b - 0.5f) * 2);

					return _color;
				}
			}
			#endregion
		}

		/// <summary>
		/// 色情報を制御対象のマテリアル設定.
		/// </summary>
		private const string COlOR_PROPATY_NAME = "_TintColor";

		/// <summary>
		/// 制御する色情報.
		/// </summary>
		private List<ColorChannel> colorChannels = new List<ColorChannel>();

		/// <summary>
		/// 100%算出した色合い (総合).
		/// </summary>
		private Color _totalColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

		/// <summary>
		/// Filled on first use by GetRenderes and never rebuilt; pairs each renderer with the
		/// COlOR_PROPATY_NAME value its material held before this component first wrote it.
		/// </summary>
		private List<RendererColor> rendererList;

		#region private functions
		/// <summary>
		/// 色情報を全て集めて総合色を算出.
		/// </summary>
		private void UpdateTintColor()
		{
			// Starting at 0.5 means one channel of 0.25, 0.5, 0.75 ends as 0.25, 0.5, 1.0
			// (0.5*0.5, 0.5*1, 0.5*1+0.5); with no channels the total stays mid gray with alpha 1.
			Color tmpMulColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
			Color tmpAddColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
			float tmpFinalAlpha = 1.0f;

			foreach (var colorRGB in this.colorChannels)
			{
				tmpMulColor *= colorRGB.mulColor;
				tmpAddColor += colorRGB.addColor;
				// Alpha takes no part in the mul/add split: the total alpha is the product of
				// every channel's alpha.
				tmpFinalAlpha *= colorRGB.color.a;
			}
			var c = tmpMulColor + tmpAddColor;
			c.a = tmpFinalAlpha;
			totalColor = c;
		}

		/// <summary>
		/// 100%算出した色合い (総合).
		/// </summary>
		private Color totalColor
		{
			get
			{
				return this._totalColor;
			}
			set
			{
				_totalColor = value;
				// Each assignment rewrites the materials at once, so every SetColorRGB call costs
				// one pass over all cached renderers.
				UpdateColor();
			}
		}
		#endregion

		#region public functions
		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize(int layer)
		{
			UpdateColor();//色を反映させる. 必ず色反映(Play()呼ぶ)直後にシェーダに設定したいので、Initialize()内で呼び出しを行う.
			SetLayer(layer);
		}

		/// <summary>
		/// 指定したインデックスに色情報を設定する.
		/// </summary>
		/// <param name="colorRGB">設定する色情報.</param>
		/// <param name="index">Index.</param>
		public void SetColorRGB(UnityEngine.Color colorRGB, int index = 0)
		{
			// Indexes stay unique because a channel is added only when none with that index
			// exists.
			var colorChannel = colorChannels.Find(x => x.index == index);

			if (colorChannel == null)
			{
				colorChannel = new ColorChannel(index);
				colorChannels.Add(colorChannel);//インデックスに指定された色情報が無ければ追加する.
			}

			var _colorRGB = colorRGB;
			_colorRGB.a = colorChannel.color.a;//乗算している間はカラーのalpha(opacity)は変更してはいけない.(プリセットのalphaを引き継ぐ)		

			colorChannel.color = _colorRGB;//インデックスの色情報を更新.

			UpdateTintColor();
		}

		/// <summary>
		/// 指定したインデックスに設定されている色情報を取得する.
		/// </summary>
		/// <returns>指定したインデックスの色情報.</returns>
		/// <param name="index">Index.</param>
		public UnityEngine.Color GetColorRGB(int index = 0)
		{
			var colorChannel = colorChannels.Find(x => x.index ==  index);

			if (colorChannel == null)
			{
				colorChannel = new ColorChannel(index);
				colorChannels.Add(colorChannel);//インデックスに指定された色情報が無ければ生成する.
			}

			return colorChannel.color;
		}

		/// <summary>
		/// 色の更新.
		/// </summary>
		private void UpdateColor()
		{
			GetRenderes();

			foreach (var row in this.rendererList)
			{
				if (row.renderer != null && row.renderer.sharedMaterial != null)
				{
					// A mid gray total times 2 gives back the captured rgb, so the neutral tint
					// leaves the material as it was found, though the alpha is doubled. Writing
					// sharedMaterial changes the material for every object that uses it.
					Color c = row.defaultColor * this.totalColor * 2.0f;
					row.renderer.sharedMaterial.SetColor(COlOR_PROPATY_NAME, c);
				}
			}
		}

		private void SetLayer(int layer)
		{
			GetRenderes();

			foreach(var rec in rendererList)
			{
				rec.renderer.gameObject.layer = layer;
			}
		}
		#endregion

		private struct RendererColor
		{
			public Renderer renderer;
			public Color defaultColor;
		}

		private void GetRenderes()
		{
			// Because GetRenderes runs before any write in UpdateColor, the captured defaults are
			// taken before this instance first tints the materials.
			if (rendererList == null)
			{
				rendererList = new List<RendererColor>();
				// true includes inactive children; only renderers whose material has the property
				// are kept, and SetLayer moves this same set.
				var renderers = GetComponentsInChildren<Renderer>(true);

				if (renderers != null)
				{
					foreach (var renderer in renderers)
					{
						if (renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.HasProperty(COlOR_PROPATY_NAME))
						{
							var recd = new RendererColor();
							recd.renderer = renderer;
							recd.defaultColor = renderer.sharedMaterial.GetColor(COlOR_PROPATY_NAME);
							global::Debug.Log("default color " + recd.defaultColor);
							rendererList.Add(recd);
						}
					}
				}
			}
		}
	}
}
