/*
 * Builds and then drives the battle backdrop lighting. Init creates the asset loader and runs
 * Loading, which loads the background and light map for the chosen stage, weather and area, finds
 * the BattleBackgroundColorSetting and BattleLight under this object, records their starting
 * values as defaults and may create storm lightning; PostInit follows to find the storm rain
 * particles. After that, timed fades of background tint, main light color, fog and rain opacity
 * run as coroutines, and each kind keeps one handle so a new request stops the one already
 * running. A single pooled point light serves skill flashes.
 */
namespace Landetix.GameComponent.Battle
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using TeldaRel;
	using Landetix.Model.Battle;

	/// <summary>
	/// 指定位置にPointLightを置き、指定方法で照らして消す.
	/// </summary>
	[Serializable]
	public class PointLightParam
	{
		/// <summary>
		/// 置いたり置かなかったりの指定.
		/// </summary>
		public bool isPutPointLight;

		/// <summary>
		/// 世界空間上で置きたい位置.
		/// </summary>
		public Vector3 worldPos= default(Vector3);

		/// <summary>
		/// ランプの色.
		/// </summary>
		public Color color = new Color (0.96f, 1.0f, 0.1f);

		/// <summary>
		/// フェードの時間.
		/// </summary>
		public float timeSpan = 1.5f;

		/// <summary>
		/// 明るさの強度
		/// </summary>
		public float intensity = 1.0f;

		/// <summary>
		/// Clone this instance.
		/// </summary>
		public PointLightParam Clone()
		{						
			// Every field is a value type, so the copy shares no state with this instance.
			return new PointLightParam(){isPutPointLight = this.isPutPointLight, worldPos= this.worldPos, color = this.color, timeSpan = this.timeSpan, intensity = this.intensity};
		}
	}


	/// <summary>
	/// バトルシーン中のライト制御.
	/// </summary>
	public class BattleLightDirector : BattleSceneSingletonBase<BattleLightDirector>
	{
		/// <summary>
		/// 光源までの諸々のパラメータ
		/// </summary>
		public class LightParam
		{
			/// <summary>
			/// Fogを掛け始める開始点
			/// </summary>
			public float fogStartDistance;

			/// <summary>
			/// Fogを完全に掛けた状態になる点
			/// </summary>
			public float fogEndDistance;

			/// <summary>
			/// 背景色距離
			/// </summary>
			public UnityEngine.Color bgColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.5f);

			/// <summary>
			/// 登場キャラの色(大抵逆光下になっている)
			/// </summary>
			public UnityEngine.Color mainLightColor = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 1.0f);

			/// <summary>
			/// 光源の強さ
			/// </summary>
			public float mainLightIntensity = 1.0f;

			/// <summary>
			/// fogの開始地点で当てはめる色
			/// </summary>
			public float fogDensity = 0.05f;

			/// <summary>
			/// 光源の向き
			/// </summary>
			public UnityEngine.Vector3 mainLightDir = UnityEngine.Vector3.forward;


			/// <summary>
			/// Cache flag for doubleLDRColor; whoever changes mainLightColor or mainLightIntensity
			/// must set it to false, as GetDefaultLightParam does, or the old result is returned.
			/// </summary>
			public bool isValidDoubleLDRColor = false;

			/// <summary>
			/// Holds the last result of CalcDoubleLDRColor while isValidDoubleLDRColor is true.
			/// </summary>
			private UnityEngine.Color doubleLDRColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0.5f);

			/// <summary>
			/// <para>Double Low Dynamic Range Rendering Color.</para>
			/// <para>各 要素 を 2倍しているため、通常のカラー値と乗算すると【0.0 ～ 2.0】の範囲で色が変化する.</para>
			/// <para>そのため、1.0を超えた応答性を持つ背景で利用するのに向いている.</para>
			/// <para>例: 3.0(明るすぎる状態をLDRで表現は無理.色の範囲をはみ出てしまう). 2.0(一番明るい状態)</para>
			/// </summary>
			/// <returns></returns>
			public UnityEngine.Color CalcDoubleLDRColor()
			{
				if (!this.isValidDoubleLDRColor)
				{
					var doubleLightIntensity = Mathf.Clamp(this.mainLightIntensity, 0.2f, 1.5f);	//lightの強度範囲は0.2～1.5. それ以外の値に設定すると変(これまでの仕様)
					// Example: white at intensity 1.0 gives 0.5 in every component, alpha
					// included; intensity 3.0 is clamped to 1.5 and gives 0.75.
					this.doubleLDRColor = this.mainLightColor * (doubleLightIntensity * 0.5f);
					this.isValidDoubleLDRColor = true;
				}

				return this.doubleLDRColor;
			}
		}

		/// <summary>
		/// 光源等の初期化に必要なパラメータ.
		/// </summary>
		[Serializable]
		public class InitParam
		{
			/// <summary>
			/// エリア種別
			/// </summary>
			public int AreaType;

			/// <summary>
			/// デフォルト
			/// </summary>
			public int StageType = 3;

			/// <summary>
			/// デフォルト
			/// </summary>
			public int WeatherType = 1;

			/// <summary>
			/// バトルパラメータから初期化.
			/// </summary>
			/// <param name="battleInitParam">Battle init parameter.</param>
			public InitParam(BattleInitParam battleInitParam)
			{
				// The enum values are kept as ints, and Loading compares WeatherType back against
				// the enum.
				this.AreaType = (int)battleInitParam.AreaType;
				this.StageType = (int)battleInitParam.StageType;
				this.WeatherType = (int)battleInitParam.WeatherType;
			}

			/// <summary>
			/// Used for the serialized field default, which leaves StageType 3 and WeatherType 1.
			/// </summary>
			public InitParam()
			{
			}
		}
		/// <summary>
		/// Skillのエフェクト実行時に、ライトを当てるPointLight Prefabオブジェクト.
		/// </summary>
		[SerializeField]
		private BattlePointLight skillPointLightPrefab;

		/// <summary>
		/// 背景の主光源.
		/// </summary>
		[SerializeField]
		private BattleLight mainLight;

		/// <summary>
		/// 背景色data.
		/// </summary>
		[SerializeField]
		private BattleBackgroundColorSetting bgColorSetting;

		/// <summary>
		/// Skillライトのインスタンス.
		/// </summary>
		private BattlePointLight skillPointLightInstance;

		/// <summary> 自身で初期化するか </summary>
		[SerializeField]
		private bool isAutoInit = false;

		/// <summary> 背景と気象変化に必要なリソースを取り扱うクラス </summary>
		private BattleBGCachedAssetLoader assetLoader;

		/// <summary> ストームの密林雷 </summary>
		private BattleStormLightning stormLightning;

		/// <summary>
		/// Background Layer Name
		/// </summary>
		private string BGLayerName = "Background";

		/// <summary>デフォルトのライトパラメータ</summary>
		private LightParam defaultLightParam = new LightParam();

		/// <summary>初期化用パラメータ</summary>
		[SerializeField]
		public InitParam initParam = new InitParam();

		[SerializeField]
		public bool resetBGShaders = true;

		/// <summary> ストーム密林雷を表示している際に雨が降ってるように見える billboard particle system の配列 </summary>
		private List<BattleParticleInstance.PsFader> stormBillboardParticleSystems;

		/// <summary> ストーム密林雷を表示している際に雨が降ってるように見える billboard particle systemの不透明度の変更制御用</summary>
		private IEnumerator billboardParticleOpacityJob;

		/// <summary> フォグ変更の制御用 </summary>
		private IEnumerator updateFogEffectivenessJob;

		/// <summary> 背景色変更の制御用 </summary>
		private IEnumerator setBackGroundColorJob;

		/// <summary> 主光源色変更の制御用 </summary>
		private IEnumerator setMainLightColorJob;

		/// <summary>
		/// 戦場のエリアに合わせた背景とオブジェクトをロードする方法
		/// </summary>
		[SerializeField]
		public BattleBGAssetLoader.LoadMode bgAssetLoadMode = BattleBGAssetLoader.LoadMode.FromAssetBundleLoader;

		/// <summary>
		/// Returns the cached color from the recorded defaults; before Init runs, it is built from
		/// white at intensity 1, giving 0.5 gray with alpha 0.5.
		/// </summary>
		public Color GetLightColorDoubleLDR()
		{
			return defaultLightParam.CalcDoubleLDRColor();
		}

		// Use this for initialization
		private void Start()
		{
			// With isAutoInit off, another caller has to run Init and then PostInit, or nothing is
			// loaded.
			if (isAutoInit)
			{
				Init();
			}
		}

		/// <summary>
		/// Init(初期化)
		/// </summary>
		public void Init()
		{
			// ロード後にリソースを保持できるように、先にインスタンスを作って参照できるようにしておく
			this.assetLoader = new BattleBGCachedAssetLoader(
				BattleGraphicsConfig.Instance.Config.IsBGTextureSD,
				BattleGraphicsConfig.Instance.Config.IsBGShaderLow,
				BattleGraphicsConfig.Instance.Config.DisableBGUVScrollAnime);

			// ロードを制御・展開
			this.Loading(null);
		}

		/// <summary>
		/// ロード後に必要な初期化(動きのあるオブジェクト位置確認とか)
		/// </summary>
		public void PostInit(Action finishCallback)
		{
			// フレーム待ちが必要な特定エリアの BillBoardの位置を特定する必要があるので以下のように対応
			StartCoroutine(FindStormBillboardEffectJob(finishCallback));
		}

		/// <summary>
		/// 空部分のClearColorを設定する
		/// </summary>
		private void SetClearColor()
		{
			// Needs both the loaded background and an active battle camera, so Loading calls it
			// after the background lookup.
			if (this.bgColorSetting == null)
			{
				global::Debug.LogError("bg object is null");
				return;
			}

			var bgClearColor = this.bgColorSetting.gameObject.GetComponentInChildren<BattleBGClearColor>();

			if (bgClearColor == null)
			{
				// 空部分の色指定がない場合は何もしない
				return;
			}

			if (BattleCameraDirector.Instance == null || BattleCameraDirector.Instance.ActiveCamera == null)
			{
				// エラーだけど、処理を止めてしまうのもアレなので、log出力に抑えておく
				global::Debug.LogError("battle main camera is null");
				return;
			}

			BattleCameraDirector.Instance.ActiveCamera.GetComponent<Camera>().backgroundColor = bgClearColor.CameraClearColor;
			bgClearColor.enabled = false;
		}

		/// <summary>
		/// デフォルトの背景色、mainLight情報を取得する
		/// </summary>
		private void GetDefaultLightParam()
		{
			// Snapshot taken right after loading; SetDefaultColor, EnableFog and the second half
			// of EndarkOnce return to these values.
			if (this.mainLight != null)
			{
				var light = this.mainLight.GetComponent<Light>();

				if (light != null)
				{
					this.defaultLightParam.mainLightColor = light.color;
					this.defaultLightParam.mainLightIntensity = light.intensity;
					this.defaultLightParam.mainLightDir = light.transform.forward;
					// Forces CalcDoubleLDRColor to recompute from the color and intensity just
					// read.
					this.defaultLightParam.isValidDoubleLDRColor = false;

					// The values above are recorded before the light is switched off, so the
					// defaults stay valid when lighting is disabled.
					if (BattleGraphicsConfig.Instance.Config.DisableLighting)
					{
						// ライティングを使用しない設定の場合は主光源を無効にする
						light.enabled = false;
					}
				}

				this.defaultLightParam.fogDensity = this.mainLight.fogDensity;
				this.defaultLightParam.fogStartDistance = this.mainLight.fogStartDistance;
				this.defaultLightParam.fogEndDistance = this.mainLight.fogEndDistance;
			}

			if (this.bgColorSetting != null)
			{
				// GetColorRGB creates channel 0 if it does not exist yet, so without an earlier
				// tint the default comes back as mid gray 0.5, 0.5, 0.5, 1.
				this.defaultLightParam.bgColor = this.bgColorSetting.GetColorRGB(0);
				global::Debug.Log("bg default color : " + this.defaultLightParam.bgColor);
			}
		}

		/// <summary>
		/// ロードの制御
		/// </summary>
		private void Loading(Action completeCallback)
		{
			var bgParam = new BattleBGAssetSetting.BGParam();	// ロードする光源、背景情報
			bgParam.stageID = this.initParam.StageType;
			bgParam.weatherID = this.initParam.WeatherType;

			// Random picks a random weather from every other WeatherType value, so a debug run
			// may land on storm.
			if (this.initParam.WeatherType == (int)WeatherType.Random)
			{
				// random選抜で (WeatherType.Randomを除いて) 選抜したい
				var allTypes = new List<WeatherType>();

				foreach (WeatherType type in Enum.GetValues(typeof(WeatherType)))
				{
					if (type == WeatherType.Random)
					{
						continue;
					}

					allTypes.Add(type);
				}
				// Range with int arguments excludes the upper bound, so the index always falls
				// inside allTypes.
				bgParam.weatherID = (int)allTypes[UnityEngine.Random.Range(0, allTypes.Count)];
			}

			uint areaType = (uint)this.initParam.AreaType;
			// The area type is converted to a location id through the loader's mapping, while
			// stage and weather pass through unchanged.
			bgParam.locationID = (int)BattleBGAssetLoader.AreaTypeToLocationType(areaType);

			// PointLight初期化
			LoadSkillPointLight();
			// The loads run before the lookups below because FindBGColorSetting only searches this
			// object's children, so the background has to be in place first unless bgColorSetting
			// was assigned in the inspector.
			this.assetLoader.LoadBackGround(bgParam, this.BGLayerName, this.bgAssetLoadMode, this.gameObject);
			this.assetLoader.LoadLightMap(bgParam, this.bgAssetLoadMode);
			// 背景の色調変更を行うBattleBackgroundColorSetting参照取得
			FindBGColorSetting();

			// MainLight参照取得
			FindMainLight();
			// バトル開始基本色情報取得
			GetDefaultLightParam();

			// Order matters: FindMainLight needs bgColorSetting, GetDefaultLightParam needs both
			// references, and this call and the storm lightning check after it both use the
			// background found above.
			SetClearColor();

			this.CheckCreateStormLightning(bgParam);

			// ロード完了通知
			if (completeCallback != null)
			{
				// Invoked synchronously; Init passes null, so nothing is notified there.
				completeCallback.Invoke();
			}
		}

		/// <summary>
		/// バトルモードによって密林雷を生成する必要があるか確認する
		/// </summary>
		/// <param name="bgParam">密林雷が必要な天候か否か</param>
		private void CheckCreateStormLightning(BattleBGAssetSetting.BGParam bgParam)
		{
			// Storm lightning is created only in ranked matches with Stormy weather; in every
			// other case no lightning object exists.
			if (!BattleGameInfo.DoseExist)
			{
				// DoseExist is checked before Instance, so a scene without battle info skips the
				// lightning without reading Instance.
				return;
			}

			if (BattleGameInfo.Instance.battle == null)
			{
				return;
			}

			if (BattleGameInfo.Instance.battle.currentBattleType != BattleType.RankMatch)
			{
				return;
			}

			if (bgParam.weatherID != (int)WeatherType.Stormy)
			{
				// ランクマッチではなかった・密林雷以外の天気だった
				return;
			}

			CreateStormLightning();
		}


		/// <summary>
		/// PointLightを読み込む
		/// </summary>
		private void LoadSkillPointLight()
		{
			if (BattleGraphicsConfig.Instance.Config.DisableLighting)
			{
				// バトル背景内のライトを使用しない場合はScene内にライトが存在しないので、スキル演出より、ポイントライト生成しようとして、エラーになるため、
				// ライトの演出エフェクトを使用しない設定の場合はインスタンス化を行わないように変更.
				return;
			}

			if (this.skillPointLightPrefab != null)
			{
				GameObject u3dGO = GameObject.Instantiate(this.skillPointLightPrefab.gameObject) as GameObject;

				if (u3dGO != null)
				{
					BattlePointLight pointLight = u3dGO.GetComponent<BattlePointLight>();

					if (pointLight != null)
					{
						pointLight.gameObject.transform.parent = this.gameObject.transform;
						// Initialize switches the copy's light off and records its assigned color
						// for SetColorDefault.
						pointLight.Initialize();
						this.skillPointLightInstance = pointLight;	// Skillエフェクトで利用するPointLightを当行.
					}
					else
					{
						// A prefab without BattlePointLight leaves skillPointLightInstance null,
						// which turns every PutPointLight call into a no-op.
						GameObject.Destroy(u3dGO);
					}
				}
			}
		}

		/// <summary>
		/// 各種ライト、背景色情報の取得
		/// </summary>
		private void FindBGColorSetting()
		{
			// A reference set in the inspector is kept; the child search runs only when the field
			// is empty.
			if (this.bgColorSetting == null)
			{
				this.bgColorSetting = this.GetComponentInChildren<BattleBackgroundColorSetting>();

				if (this.bgColorSetting == null)
				{
					global::Debug.LogError("failed to find BattleBackgroundColorSetting");
				}
			}
		}

		/// <summary>
		/// ライト、背景色情報の取得
		/// </summary>
		private void FindMainLight()
		{
			if (this.bgColorSetting == null)
			{
				return;
			}

			// The BattleLight is searched only under the background, and when it is found it
			// replaces any mainLight assigned in the inspector.
			var light = this.bgColorSetting.gameObject.GetComponentInChildren<BattleLight>();

			if (light == null)
			{
				global::Debug.LogError("failed to find BattleLight Component in : " + this.bgColorSetting.name);
				return;
			}

			light.Initialize();
			this.mainLight = light;
		}

		/// <summary>
		/// 密林雷をアニメーションをスタートさせて生成する.
		/// すでに生成されている場合はアニメーションを再生させるだけ
		/// </summary>
		public void CreateStormLightning()
		{
			// Public, so callers can start lightning outside the ranked stormy case that
			// CheckCreateStormLightning enforces.
			if (this.stormLightning == null)
			{
				this.stormLightning = BattleStormLightning.Create(this.bgColorSetting);
			}

			this.stormLightning.Play();
		}

		/// <summary>
		/// 密林雷を過度点位置で完全に消すまでのアニメーションを終わらせる.
		/// </summary>
		public void StopStormLightning()
		{
			// Does nothing when no lightning was ever created.
			if (this.stormLightning != null)
			{
				this.stormLightning.Stop();
			}
		}

		/// <summary>
		/// BattleLight.PutPointLightWithColor()の引数パラメータ指定版.
		/// 引数paramが、Nullであったり、置かない指定であれば何もしない
		/// </summary>
		/// <param name="param">PointLightパラメータ.</param>
		public void PutPointLightWithColor(PointLightParam param)
		{
			if (param != null && param.isPutPointLight)
			{
				PutPointLightWithColor(param.worldPos, param.color, param.timeSpan, param.intensity);
			}
		}

		/// <summary>
		/// 光を置く(指定した色を使って置く).
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		/// <param name="customLightColor">Light color.</param>
		/// <param name="timeSpan">Time span.</param>
		/// <param name="intensity">Intensity.</param>
		public void PutPointLightWithColor(Vector3 worldPosition, Color customLightColor, float timeSpan = 1.5f, float intensity = 1.0f)
		{
			// There is only one point light, so a call during a running flash moves and recolors
			// that same light and starts a second PlayMain alongside the first.
			if (this.skillPointLightInstance != null)
			{
				this.skillPointLightInstance.SetColor(customLightColor);
				this.skillPointLightInstance.Play(worldPosition, timeSpan, intensity);
			}
		}

		/// <summary>
		/// 光を置く(リソースでアサインされている色を使って置く).
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		/// <param name="timeSpan">Time span.</param>
		/// <param name="intensity">Intensity.</param>
		public void PutPointLight(Vector3 worldPosition, float timeSpan = 1.5f, float intensity = 1.0f)
		{
			if (this.skillPointLightInstance != null)
			{
				// Restores the color recorded by Initialize, undoing any color left by
				// PutPointLightWithColor.
				this.skillPointLightInstance.SetColorDefault();
				this.skillPointLightInstance.Play(worldPosition, timeSpan, intensity);
			}
		}

		/// <summary>
		/// 背景のアクティブ状態変更.
		/// </summary>
		/// <param name="isEnable"></param>
		public void SetActiveBackGround(bool isEnable)
		{
			if (this.bgColorSetting != null)
			{
				// When the main BattleLight lives under the background, deactivating the
				// background runs BattleLight.OnDisable, which sets ambient light to black and
				// turns fog off in RenderSettings.
				this.bgColorSetting.gameObject.SetActive(isEnable);
			}
		}

		/// <summary>
		/// 背景のアクティブ状態のチェック
		/// </summary>
		/// <returns></returns>
		public bool IsActiveBackGround()
		{
			if (this.bgColorSetting != null)
			{
				// activeSelf ignores parents, so this can be true while an inactive ancestor hides
				// the background; the result is false when no background was found.
				return this.bgColorSetting.gameObject.activeSelf;
			}

			return false;
		}

		/// <summary>
		/// 背景色調整
		/// </summary>
		/// <param name="color">Color.</param>
		public void SetBackGroundColor(Color color, float time = 0.0f, float delay = 0.0f)
		{
			if (this.bgColorSetting == null)
			{
				return;
			}

			// インスタンス切り替え
			if (this.setBackGroundColorJob != null)
			{
				// Only one background fade runs at a time: a new request stops the old one where
				// it is, and the new fade starts from the color it left behind.
				StopCoroutine(this.setBackGroundColorJob);
				this.setBackGroundColorJob = null;
			}
			// The start color is read now, at the call, not after the delay.
			this.setBackGroundColorJob = SetBackGroundColorMain(this.bgColorSetting.GetColorRGB(0), color, time, delay);

			StartCoroutine(this.setBackGroundColorJob);
		}

		/// <summary>
		/// 背景色調整 フェードイン処理
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="time">Time.</param>
		/// <param name="delay">Delay.</param>
		private IEnumerator SetBackGroundColorMain(Color from, Color to, float time, float delay)
		{
			if (delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}

			// Example with time 0.2 and 0.05 s frames: factors of about 0, 0.25, 0.5, 0.75 and 1
			// are applied on five frames, the last one at the target. With time 0 or less, the
			// target is applied once and the loop ends.
			float elapsedTime = 0.0f;

			while (true)
			{
				float factor = 1.0f;

				if (time > 0.0f)
				{
					factor = Mathf.Clamp01(elapsedTime / time);
				}

				Color newColor = Color.Lerp(from, to, factor);

				// Each step goes through SetColorRGB, which keeps the channel's alpha, recomputes
				// the total tint and rewrites every tinted material.
				UpdateBackGroundColor(newColor);	// update

				if (elapsedTime >= time)
				{
					break;
				}

				yield return null;
				elapsedTime += Time.deltaTime;
			}
		}

		/// <summary>
		/// 主光源の強さの設定
		/// </summary>
		/// <param name="value"></param>
		public void SetMainIntensity(float intensity)
		{
			if (this.mainLight != null)
			{
				Light l = this.mainLight.GetComponent<Light>();
				if (l != null)
				{
					// Set directly with no fade and no job; SetDefaultColor restores only color
					// and fog, so it does not undo this intensity.
					l.intensity = intensity;
				}
			}
		}

		public float GetMainIntensity()
		{
			if (this.mainLight != null)
			{
				Light l = this.mainLight.GetComponent<Light>();
				if (l != null)
				{
					return l.intensity;
				}
			}
			return 0.0f;
		}

		/// <summary>
		/// 光源色調整
		/// バトル開始状態に戻す処理や中途で各色を変える場合に使用する
		/// </summary>
		/// <param name="color">Color.</param>
		/// <param name="time">この色に変わるまでの時間</param>
		/// <param name="delay">この処理を開始するまでの遅延</param>
		public void SetMainLight(Color color, float time = 0.0f, float delay = 0.0f)
		{
			if (this.mainLight == null)
			{
				return;
			}

			var light = this.mainLight.GetComponent<Light>();

			if (light == null)
			{
				return;
			}

			// インスタンス切り替え
			if (this.setMainLightColorJob != null)
			{
				StopCoroutine(this.setMainLightColorJob);
				this.setMainLightColorJob = null;
			}
			// Starts from the light's current color, so a fade stopped halfway continues from
			// wherever it left the light.
			setMainLightColorJob = SetMainLightMain(light.color, color, time, delay);

			StartCoroutine(this.setMainLightColorJob);
		}

		/// <summary>
		/// 光源色調整 フェード処理
		/// </summary>
		/// <param name="from">From.</param>
		/// <param name="to">To.</param>
		/// <param name="time">Time.</param>
		/// <param name="delay">Delay.</param>
		private IEnumerator SetMainLightMain(Color from, Color to, float time, float delay)
		{
			if (delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}

			float elapsedTime = 0.0f;

			while (true)
			{
				float factor = 1.0f;

				if (time > 0.0f)
				{
					factor = Mathf.Clamp01(elapsedTime / time);
				}
				Color newColor = Color.Lerp(from, to, factor);

				UpdateMainLightColor(newColor);

				if (elapsedTime >= time)
				{
					break;
				}

				yield return null;
				elapsedTime += Time.deltaTime;
			}
		}

		/// <summary>
		/// Fogをデフォルトにもどす
		/// </summary>
		/// <param name="time"></param>
		private void EnableFog(float time = 0.0f, float delay = 0.0f)
		{
			// Returns fog to the distances and density recorded from the main BattleLight when
			// loading finished.
			UpdateFogIntensity(this.defaultLightParam.fogStartDistance, this.defaultLightParam.fogEndDistance,
				this.defaultLightParam.fogDensity, time, delay);
		}

		/// <summary>
		/// Fogを見えなくする fogDensity以外は、ただの固定値
		/// </summary>
		/// <param name="time"></param>
		private void DisableFog(float time = 0.0f, float delay = 0.0f)
		{
			// Density 0 removes exponential fog and the 0 to 5000 range spreads linear fog out;
			// the fog flag itself stays on.
			const float startDistance = 0.0f;
			const float endDistance = 5000.0f;
			const float fogDensity = 0.0f;
			UpdateFogIntensity(startDistance, endDistance, fogDensity, time, delay);
		}

		/// <summary>
		/// Fog変更
		/// </summary>
		/// <param name="value">Value.</param>
		private void UpdateFogIntensity(float startDistanceTo, float endDistanceTo, float fogDensity, float time, float delay)
		{
			// インスタンス切り替え
			if (this.updateFogEffectivenessJob != null)
			{
				// Fog uses one job handle, so fog requests from SetColor, SetDefaultColor and
				// EndarkOnce replace each other.
				StopCoroutine(this.updateFogEffectivenessJob);
				this.updateFogEffectivenessJob = null;
			}
			this.updateFogEffectivenessJob = UpdateFogEffectiveness(startDistanceTo, endDistanceTo, fogDensity, time, delay);

			StartCoroutine(this.updateFogEffectivenessJob);
		}

		/// <summary>
		/// フォグの強度変更フェード 処理
		/// </summary>
		/// <param name="startDensityTo"></param>
		/// <param name="time"></param>
		/// <param name="delay"></param>
		private IEnumerator UpdateFogEffectiveness(float startDistanceTo, float endDistanceTo, float fogDensityTo, float time, float delay)
		{
			if (delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}

			if (this.mainLight == null)
			{
				global::Debug.LogError("mainLight is null");
				yield break;
			}

			// Unlike the color fades, the starting values are read after the delay, so the fade
			// begins from whatever the fog is at that moment.
			var startDistanceFrom = this.mainLight.fogStartDistance;
			var endDistanceFrom = this.mainLight.fogEndDistance;
			var fogDensityFrom = this.mainLight.fogDensity;
			float elapsedTime = 0.0f;

			while (true)
			{
				float factor = 1.0f;

				if (time > 0.0f)
				{
					factor = Mathf.Clamp01(elapsedTime / time);
				}

				// The values go into BattleLight's public fields, and its Update copies them into
				// RenderSettings on the following frame.
				if (this.mainLight != null)
				{
					this.mainLight.fogStartDistance = Mathf.Lerp(startDistanceFrom, startDistanceTo, factor);
					this.mainLight.fogEndDistance = Mathf.Lerp(endDistanceFrom, endDistanceTo, factor);
					this.mainLight.fogDensity = Mathf.Lerp(fogDensityFrom, fogDensityTo, factor);
				}

				if (elapsedTime >= time)
				{
					break;
				}

				yield return null;
				elapsedTime += Time.deltaTime;
			}
		}

		/// <summary>
		/// 光源を取得する(Debug用)
		/// </summary>
		/// <returns></returns>
		public Light GetMainLight()
		{
			if (this.mainLight != null)
			{
				// Hands out the Light itself, so changes made through it bypass the fade jobs and
				// the recorded defaults.
				return this.mainLight.GetComponent<Light>();
			}

			return null;
		}

		/// <summary>
		/// 指定色まで暗くして、デフォルトに戻す動作
		/// </summary>
		/// <param name="color"></param>
		/// <param name="time"></param>
		/// <param name="delay"></param>
		public void EndarkOnce(Color color, float time, float delay = 0.0f)
		{
			// No handle is kept, so overlapping calls run side by side; each phase still goes
			// through the single-job setters, so the latest phase call wins.
			StartCoroutine(UpdateEndarkOnce(color, time, delay));
		}

		/// <summary>
		/// 変えたい色のだけ設定
		/// </summary>
		/// <param name="color"></param>
		/// <param name="setTime"></param>
		/// <param name="delay"></param>
		public void SetColor(Color color, float setTime = 0.2f, float delay = 0.0f)
		{
			// All three share setTime and delay, so background, light and fog change together;
			// SetDefaultColor undoes all three.
			this.SetBackGroundColor(color, setTime, delay);
			this.SetMainLight(color, setTime, delay);
			this.DisableFog(setTime, delay);
		}

		/// <summary>
		/// 全部ロードしたデフォルトに設定する
		/// </summary>
		/// <param name="setTime"></param>
		/// <param name="delay"></param>
		public void SetDefaultColor(float setTime = 0.2f, float delay = 0.0f)
		{
			this.SetBackGroundColor(this.defaultLightParam.bgColor, setTime, delay);
			this.SetMainLight(this.defaultLightParam.mainLightColor, setTime, delay);
			this.EnableFog(setTime, delay);
		}

		/// <summary>
		/// 暗くして戻すメイン処理
		/// </summary>
		/// <param name="color"></param>
		/// <param name="time"></param>
		/// <param name="delay"></param>
		/// <returns></returns>
		private IEnumerator UpdateEndarkOnce(Color color, float time, float delay = 0.0f)
		{
			// Needs both the background and the main light; if either is missing, nothing is
			// darkened and no restore is scheduled.
			if (this.bgColorSetting == null || this.mainLight == null)
			{
				yield break;
			}

			// Example: time 1.0 with delay 0.5 darkens from 0.5 s to 1.0 s, then lightens back to
			// the defaults from 1.0 s to 1.5 s.
			var darkenTime = time * 0.5f;

			SetBackGroundColor(color, darkenTime, delay);
			SetMainLight(color, darkenTime, delay);
			DisableFog(darkenTime, delay);

			// Waiting darkenTime plus delay lets the darkening finish before the restore replaces
			// it and starts from its end color.
			yield return new WaitForSeconds(darkenTime + delay);

			var lightenTime = time - darkenTime;

			SetBackGroundColor(defaultLightParam.bgColor, lightenTime, 0);
			SetMainLight(defaultLightParam.mainLightColor, lightenTime, 0);
			EnableFog(lightenTime);
		}

		/// <summary>
		/// 背景色変更
		/// </summary>
		/// <param name="value"></param>
		private void UpdateBackGroundColor(Color value, int index = 0)
		{
			if (this.bgColorSetting != null)
			{
				// Index 0 is the only channel this director writes, and the one it reads as its
				// default.
				this.bgColorSetting.SetColorRGB(value, index);
			}
		}

		/// <summary>
		/// 主光源色変更
		/// </summary>
		/// <param name="value"></param>
		private void UpdateMainLightColor(Color value)
		{
			if (this.mainLight != null)
			{
				var light = this.mainLight.GetComponent<Light>();
				if (light != null)
				{
					light.color = value;
				}
			}
		}

		/// <summary> ストーム密林雷が発生する背景の場合に、を雨が降ってるように見えるBillboard Effectを取得する </summary>
		private IEnumerator FindStormBillboardEffectJob(Action finishCallback)
		{
			// Without storm lightning there is nothing to search for, and the callback fires
			// within the StartCoroutine call itself.
			if (this.stormLightning == null)
			{
				if (finishCallback != null)
				{
					finishCallback.Invoke();
				}

				yield break;
			}

			// A fixed 0.1 s wait, then the search; the callback is reached on both paths.
			yield return new WaitForSeconds(0.1f);
			FindStormBillboardEffect();

			if (finishCallback != null)
			{
				finishCallback.Invoke();
			}
		}

		/// <summary> ストーム密林雷が発生する背景の場合に、を雨が降ってるように見えるBillboard Effectを取得する </summary>
		public void FindStormBillboardEffect()
		{
			const string RootEffectName = "fx_bg_storm_rain01"; // 所定SceneのRoot要素名
			const string TargetEffectName = "UV_WaterMist";    // 追従する billboard パーティクルの名称

			// GameObject.Find sees only active objects, so the rain root has to be active here;
			// when it is not found, the previous list is kept.
			var stormRainEffect = GameObject.Find(RootEffectName);

			if (stormRainEffect == null)
			{
				global::Debug.LogError(string.Format("failed to Find GameObject by name [{0}]", RootEffectName));
				return;
			}

			List<BattleParticleInstance.PsFader> faders = new List<BattleParticleInstance.PsFader>();
			var particles = stormRainEffect.GetComponentsInChildren<ParticleSystem>(true);

			foreach (var particle in particles)
			{
				// Contains matches any name that includes this text, so renamed copies such as
				// clones are picked up too.
				if (particle.gameObject.name.Contains(TargetEffectName) == false)
				{
					continue;
				}

				faders.Add(new BattleParticleInstance.PsFader(particle));
			}

			// The list is stored even when it is empty; opacity fades then run but change nothing.
			this.stormBillboardParticleSystems = faders;

			if (this.stormBillboardParticleSystems.Count == 0)
			{
				global::Debug.LogError(string.Format("failed to Find Storm Billboard Particle System which name is [{0}]", TargetEffectName));
				return;
			}
		}

		/// <summary>
		/// ストーム密林雷が発生する背景のイベントの場合に、
		/// 雨が降ってるように見えるBillboard Effect の 不透明度 を 0にして、見えないようにする
		/// </summary>
		public void DisableStormBillboardEffect()
		{
			// Fades start from these fixed values, not from the current opacity, so an Enable that
			// interrupts a half-done Disable first jumps back near 0 before rising.
			const float fromOpacity = 1.0f; // 現在の不透明度 
			const float toOpacity = 0.0f;
			const float duration = 0.25f; // 遷移時間

			this.SetStormBillboardEffectOpacity(fromOpacity, toOpacity, duration);
		}

		/// <summary> ストーム密林雷が発生する背景のイベントの場合に、Billboard Effect の 不透明度 を 1にして、見えるようにする </summary>
		public void EnableStormBillboardEffect()
		{
			const float fromOpacity = 0.0f; // 現在の不透明度 
			const float toOpacity = 1.0f;
			const float duration = 0.25f; // 遷移時間

			this.SetStormBillboardEffectOpacity(fromOpacity, toOpacity, duration);
		}

		/// <summary> ストーム密林雷が発生する背景のイベントの場合に、Billboard Effect の 不透明度 を設定する </summary>
		private void SetStormBillboardEffectOpacity(float fromOpacity, float toOpacity, float duration = 0.25f)
		{
			// Without a billboard list from FindStormBillboardEffect these calls do nothing, which
			// is the case when PostInit found no storm lightning.
			if (this.stormBillboardParticleSystems != null)
			{
				if (this.billboardParticleOpacityJob != null)
				{
					StopCoroutine(this.billboardParticleOpacityJob);
					this.billboardParticleOpacityJob = null;
				}
				this.billboardParticleOpacityJob = UpdateStormBillboardEffectOpacity(fromOpacity, toOpacity, duration);

				StartCoroutine(this.billboardParticleOpacityJob);
			}
		}

		/// <summary> ストーム密林雷が発生する背景のイベントの場合に、Billboard Effect の 不透明度 を変化させる </summary>
		private IEnumerator UpdateStormBillboardEffectOpacity(float fromOpacity, float toOpacity, float duration)
		{
			if (this.stormBillboardParticleSystems == null)
			{
				yield break;
			}

			float elapsedTime = 0.0f;

			while (true)
			{
				// Time is added before the first step, so unlike the color fades the first frame
				// is already past the start value; with duration 0.25 and 0.1 s frames the factors
				// are 0.4, 0.8 and 1.
				elapsedTime += Time.deltaTime;
				float factor = 1.0f;

				if (duration > 0.0f)
				{
					factor = Mathf.Clamp01(elapsedTime / duration);
				}

				float opacity = Mathf.Lerp(fromOpacity, toOpacity, factor);

				foreach (var fader in this.stormBillboardParticleSystems)
				{
					const bool isImmediate = true; // 即座に変更を反映させる
					const int updateFrameCount = 100;
					fader.Fade(opacity, isImmediate, updateFrameCount);
				}

				if (factor >= 1.0f)
				{
					break;
				}

				yield return null;
			}
		}
	}

	/// <summary>
	/// スキル演出で指定位置を照らすPointLight.
	/// </summary>
	[RequireComponent(typeof(Animation))]
	public class BattlePointLight : GameBehaviour
	{
		/// <summary>
		/// 制御するライト.
		/// </summary>
		[SerializeField]
		private Light pointLight;

		/// <summary>
		/// ライトのアニメーション.
		/// </summary>
		[SerializeField]
		private Animation lightAnim;

		/// <summary>
		/// 強度の補正が必要か.
		/// </summary>
		private bool isNeedReviseIntensity;

		/// <summary>
		/// リソースでアサインされている色.
		/// </summary>
		private Color defaultLightColor;

		/// <summary>
		/// 強度の倍率.
		/// </summary>
		private float intensityScale = 1.0f;

		/// <summary>
		/// 既定のライト色.
		/// </summary>
		public static readonly Color DefaultConstColor = new Color(0.96f, 1.0f, 0.1f);

		/// <summary>
		/// リソースでアサインされている色.
		/// </summary>
		public Color DefaultLightColor
		{
			get
			{
				return this.defaultLightColor;
			}
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Initialize()
		{
			// The light stays off until Play; the color recorded here is what SetColorDefault and
			// DefaultLightColor return.
			this.pointLight.enabled = false;
			this.defaultLightColor = this.pointLight.color;
		}

		/// <summary>
		/// ライトの色を設定する.
		/// </summary>
		/// <param name="color">Color.</param>
		public void SetColor(Color color)
		{
			this.pointLight.color = color;
		}

		/// <summary>
		/// ライトの色をリソースでアサインされている色に戻す.
		/// </summary>
		public void SetColorDefault()
		{
			this.pointLight.color = this.defaultLightColor;
		}

		/// <summary>
		/// 指定位置で照らす.
		/// </summary>
		/// <param name="worldPosition">World position.</param>
		/// <param name="timeSpan">Time span.</param>
		/// <param name="intensity">Intensity.</param>
		public void Play(Vector3 worldPosition, float timeSpan, float intensity)
		{
			// Each call starts its own PlayMain; overlapping plays set position, speed and scale
			// on the same light and animation.
			StartCoroutine(PlayMain(worldPosition, timeSpan, intensity));
		}

		private void LateUpdate()
		{
			// Runs after the Animation component has written this frame's values, so intensity and
			// range are scaled from the animated values; the flag limits this to once per frame
			// while PlayMain waits.
			if (this.isNeedReviseIntensity)
			{
				// アニメーションで設定された値に倍率を掛ける
				this.pointLight.intensity *= this.intensityScale;
				this.pointLight.range *= this.intensityScale;
				this.isNeedReviseIntensity = false;
			}
		}

		/// <summary>
		/// 照らして消すメイン処理.
		/// </summary>
		private IEnumerator PlayMain(Vector3 worldPoint, float timeSpan, float intensity)
		{
			this.pointLight.gameObject.transform.position = new Vector3(worldPoint.x, worldPoint.y, worldPoint.z);
			this.pointLight.enabled = true;

			// Rewinds every clip and stretches it by timeSpan: a 1 s clip with timeSpan 1.5 plays
			// at speed 0.667 and lasts 1.5 s, while zero or a negative value keeps normal speed.
			foreach (AnimationState state in GetComponent<Animation>())
			{
				state.time = 0.0f;

				if (timeSpan > 0.0f)
				{
					state.speed = 1.0f / timeSpan;
				}
				else
				{
					state.speed = 1.0f;
				}
			}

			this.lightAnim.Play();

			// The requested intensity becomes the scale for LateUpdate, so intensity 2 doubles
			// both the animated intensity and the range on every frame of the clip.
			while (this.lightAnim.isPlaying)
			{
				this.intensityScale = intensity;
				this.isNeedReviseIntensity = true;
				yield return null;
			}

			// Switched off only once the clip stops, leaving the light where it was placed.
			this.pointLight.enabled = false;
		}
	}
}
