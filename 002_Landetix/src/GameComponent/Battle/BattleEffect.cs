/*
 * Turns effect requests from battle code into spawned particle objects. HitEffectParam is a
 * copyable bundle of hit-effect settings. BattleEffect, a battle-scene singleton, holds
 * inspector-set resource paths grouped by attack level, attribute match and weapon attribute, plus
 * lists keyed by abnormal state and buff ID; each Emit method picks a path, and EmitEffect
 * prefixes the root path and creates the object. Creation reuses an instance from the lazily made
 * cache manager when it has one, otherwise loads and instantiates the prefab, registers it with
 * the cache and sets its render queue. PreLoad emits common effects up front when memory allows,
 * and Release clears the cache.
 */
using Landetix.GameComponent.Common.Particle;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Landetix.GameComponent.Battle {

/// <summary>
/// Hit-effect settings; Clone gives a separate copy so one holder's changes do not reach another's.
/// </summary>
[System.Serializable]
public class HitEffectParam
{
    /// <summary>通常の被弾エフェクトを出すかどうか</summary>
    public bool IsDisableNormalHitEffect = false;
    /// <summary>追加ヒットエフェクト</summary>
    public string AddHitEffectName = null;
    /// <summary>追加ヒットエフェクトの最大回数</summary>
    public int MaxAddHitEffectPlayTimes = -1;
    /// <summary>追加ヒットエフェクトの位置</summary>
    public Vector3 AddHitEffectLocalPos = Vector3.zero;
    /// <summary>追加ヒットエフェクトの回転</summary>
    public Vector3 AddHitEffectLocalRot = Vector3.zero;
    /// <summary>被弾時の痛がるエフェクトを出すかどうか (nothing reads it yet)</summary>
    public bool IsShowDamageTakeEffect = true;
    /// <summary>被弾時にのけぞりモーションへ移行するかどうか (nothing reads it yet)</summary>
    public bool IsUseDamageTakeMotion = true;

    /// <summary>
    /// パラメータの複製作成
    /// </summary>
    public HitEffectParam Clone()
    {
        // Copies field by field; the Vector3 fields are structs and are copied by value, and the
        // string is shared but immutable.
        HitEffectParam myClone = new HitEffectParam();

        myClone.IsDisableNormalHitEffect = this.IsDisableNormalHitEffect;
        myClone.AddHitEffectName = this.AddHitEffectName;
        myClone.MaxAddHitEffectPlayTimes = this.MaxAddHitEffectPlayTimes;
        myClone.AddHitEffectLocalPos = this.AddHitEffectLocalPos;
        myClone.AddHitEffectLocalRot = this.AddHitEffectLocalRot;
        myClone.IsShowDamageTakeEffect = this.IsShowDamageTakeEffect;
        myClone.IsUseDamageTakeMotion = this.IsUseDamageTakeMotion;

        return myClone;
    }
};

/// <summary>
/// エフェクトサービス。
/// 各エフェクトを生成する。
/// </summary>
public class BattleEffect : BattleSceneSingletonBase<BattleEffect>
{
	/// <summary>外部エフェクトのプレハブをロードする際のルートパス</summary>
	[SerializeField]
	private string particleEffectResourcePath = string.Empty;
	
    /// <summary>
    /// Effect paths per weapon category, relative to particleEffectResourcePath; an empty entry
    /// makes EmitAttackEffect log a warning and return null. Lancer uses Melee and Archer uses
    /// Arrow.
    /// </summary>
    [System.Serializable]
    private class AttackEffectGroup
    {
        public string Melee = string.Empty;
        public string Arrow = string.Empty;
        public string Rifle = string.Empty;
        public string Rider = string.Empty;
    };

	/// <summary>通常攻撃のエフェクトグループ</summary>
	[SerializeField]
	private AttackEffectGroup normalAttackEffects = new AttackEffectGroup();
 
	/// <summary>スキル攻撃のエフェクトグループ</summary>
	[SerializeField]
	private AttackEffectGroup skillAttackEffects = new AttackEffectGroup();

	/// <summary>範囲スキル攻撃のエフェクトグループ</summary>
	[SerializeField]
	private AttackEffectGroup skillWholeAttackEffects = new AttackEffectGroup();

	/// <summary>必殺スキル攻撃のエフェクトグループ</summary>
	[SerializeField]
    private AttackEffectGroup superSkillAttackEffects = new AttackEffectGroup();

    /// <summary>
    /// Damage effect paths per weapon category, with the same attribute mapping and empty-path rule
    /// as the attack groups, selected by how the attributes matched.
    /// </summary>
    [System.Serializable]
    private class DamageEffectGroup
    {
        public string Melee = string.Empty;
        public string Arrow = string.Empty;
        public string Rifle = string.Empty;
        public string Rider = string.Empty;
    };

    /// <summary>基礎属性に対して負けた時のダメージエフェクトグループ</summary>
    [SerializeField]
	private DamageEffectGroup weakDamageEffects = new DamageEffectGroup();

    /// <summary>基礎属性に対して等しかった時のダメージエフェクトグループ</summary>
    [SerializeField]
    private DamageEffectGroup normalDamageEffects = new DamageEffectGroup();

    /// <summary>基礎属性に対して勝っていた時のダメージエフェクトグループ</summary>
    [SerializeField]
    private DamageEffectGroup strongDamageEffects = new DamageEffectGroup();

    /// <summary>必殺技エフェクトのパス</summary>
    [SerializeField]
    private string locationSkillEffect;

    /// <summary>
    /// Maps one abnormal state to an effect path; lookups take the first entry whose ID matches, so
    /// a later duplicate ID is never reached.
    /// </summary>
    [System.Serializable]
    private class AbnormalEffect
    {
        public string effectName;
        public AbnormalStateID stateID = AbnormalStateID.Palalysis;
    };
    /// <summary>異常効果エフェクトのリスト</summary>
    [SerializeField]
    private List<AbnormalEffect> abnormalEffectList = new List<AbnormalEffect>();

    /// <summary>
    /// Maps one buff ID to an effect path, looked up first-match in the same way.
    /// </summary>
    [System.Serializable]
    private class BufEffect
    {
        public string effectName;
        public BufID bufID = BufID.giveDamageUp;
    };
    /// <summary>強化状態効果エフェクトのリスト</summary>
    [SerializeField]
    private List<BufEffect> bufEffectList = new List<BufEffect>();

    /// <summary>キャラクターのオーラ演出用のエフェクトのパス</summary>
    [SerializeField]
    private string charaAuraEffectPath;
    /// <summary>十兵衛スキル宣言用のエフェクトのパス</summary>
    [SerializeField]
    private string skillAuraGetPath;
    /// <summary>
    /// Added to the target's world position without being rotated by the target.
    /// </summary>
    [SerializeField]
    private Vector3 skillAuraGetOffset;
	/// <summary>
	/// Indexed by side index minus one; a side with no entry gets no offset.
	/// </summary>
	[SerializeField]
	private List<Vector3> locationSkillOffeset = new List<Vector3>();
    [SerializeField]
    private string abnormalResistEffect;

#region キャッシュ

    /// <summary>
    /// Made on first use of CacheManager and then kept for the singleton's life.
    /// </summary>
    private BattleParticleCacheManager cacheManager = null;
	private BattleParticleCacheManager CacheManager
	{
        get
        {
		    if (this.cacheManager == null)
            {
                this.cacheManager = new BattleParticleCacheManager(this.gameObject, "EffectCacheManager");
            }

		    return this.cacheManager;
	    }
	}

#endregion

#region EffectReplacer

    private BattleEffectReplacer effectReplacer = null;

	public BattleEffectReplacer EffectReplacer
	{
        get
        {
            // Built on first read from the configured weather and current battle type, once
            // BattleGameInfo and its battle exist; until then this returns null.
            if (null == this.effectReplacer && null != BattleGameInfo.Instance && null != BattleGameInfo.Instance.battle)
            {
                WeatherType weatherType = BattleGameInfo.Instance.initParam.WeatherType;
                BattleType battleType = BattleSceneSingletonBase<BattleGameInfo>.Instance.battle.currentBattleType;
                this.effectReplacer = new BattleEffectReplacer(weatherType, battleType);
            }

		    return this.effectReplacer;
        }
	}

    public void CreateEffectReplacer(WeatherType weather, BattleType battleType)
    {
        // Replaces any existing replacer, so later reads of EffectReplacer return this one instead
        // of building their own.
        this.effectReplacer = new BattleEffectReplacer(weather, battleType);
    }

#endregion

	/// <summary>バトル開始時に、軍ごとの平Ｍで、最低限のエフェクトをプリロード（トライアル用）</summary>
	public void PreLoad ()
    {
        if (this.CacheManager != null)
        {
        }

		// Preloading happens only when UtilFunc reports enough RAM for caching.
		if (UtilFunc.isRAMSizeEnoughForCache())
        {
			PreLoadBasicEffects ();
		}
	}
	
    /// <summary>
    /// Creates common effects at the origin with no parent through the normal creation path, so
    /// each clone is registered with the cache manager; skill and whole-area skill attacks get one
    /// copy per attribute.
    /// </summary>
    private void PreLoadBasicEffects ()
    {
        List<PawnAttribute> pawnAttributes = BattleGameInfo.Instance.GetPawnsAttributes();
        int maxPawnCnt = BattleGameInfo.Instance.GetPawnMaxCountPerSquad();

        foreach (PawnAttribute attr in pawnAttributes)
        {
            //通常攻撃時
            for( int idx = 0; idx < maxPawnCnt; ++idx )
            {
				// The normal attack and all three damage effects are emitted once per pawn slot in
				// a squad, maxPawnCnt copies in all, for every attribute.
				this.EmitAttackEffect ( attr, AttackEffectLevel.Normal, null, Vector3.zero, Quaternion.identity );
				this.EmitDamageEffect ( attr, Vector3.zero, Quaternion.identity, PawnAttributeMatchType.Weak );
				this.EmitDamageEffect ( attr, Vector3.zero, Quaternion.identity, PawnAttributeMatchType.Even );
				this.EmitDamageEffect ( attr, Vector3.zero, Quaternion.identity, PawnAttributeMatchType.Strong );
            }

            //スキル攻撃時
			this.EmitAttackEffect ( attr, AttackEffectLevel.Skill, null, Vector3.zero, Quaternion.identity );
			this.EmitAttackEffect ( attr, AttackEffectLevel.SkillWhole, null, Vector3.zero, Quaternion.identity );
        }

        // Nine skill-aura effects are created at the origin, since a null target gives the origin
        // and identity rotation.
        for (int kk = 0; kk < 9; ++kk )
        {
            this.EmitSkillAuraGetEffect(null);
        }
    }
    
    /// <summary>
    /// Clearing the cache when the singleton is released frees the effects it created.
    /// </summary>
    protected override void Release()
    {
        // ゲーム終了時に生成したエフェクトのキャッシュを解放
        ClearCache();
    }
	
    /// <summary>
    /// エフェクトのキャッシュを解放制御
    /// </summary>
    public void ClearCache()
    {
        if (null != this.CacheManager)
        {
            this.CacheManager.ClearCache();
        }
    }
	
    /// <summary>プレハブのロード</summary>
    private GameObject LoadPrefab (string resourcePath)
    {
		return ParticlePrefabManager.LoadPrefab(resourcePath);
    }

	/// <summary>エフェクトを作成し、シーン位置を指定する</summary>
	private GameObject CreateParticleEffectObject (string resourcePath, Vector3 pos, Quaternion rot)
    {
		// A cached instance, placed at pos and rot by LoadFromCache, is returned before any prefab
		// load.
		if ( CacheManager != null )
        {
			BattleParticleInstance cacheInstance = CacheManager.LoadFromCache ( resourcePath, pos, rot );
			if ( cacheInstance != null )
            {
				return cacheInstance.instance;
			}
		}

		GameObject prefab = this.LoadPrefab ( resourcePath );
			
		// A missing prefab logs a warning and returns null, which every Emit method passes on to
		// its caller.
		if ( prefab == null )
		{
			Debug.LogWarning("the prefab named " + resourcePath + " couldn't be found.");
			return null;
		}

        GameObject clone = Object.Instantiate(prefab, pos, rot) as GameObject;
		
		if ( this.CacheManager != null )
        {
            // New clones are registered with the cache under their full path, the same key
            // LoadFromCache is given.
            this.CacheManager.RegistUsingList ( clone, resourcePath );
		}

        if (null != BattleMainSceneRoot.Instance)
        {
            // The render queue is set only when the main scene root exists.
            BattleMainSceneRoot.Instance.RenderQueueManager.SetParticleMaterialRenderQueue(clone);
        }
		
		return clone;
	}
	

#region 個別のエフェクト生成処理

    /// <summary>
    /// 指定のエフェクトを場所を指定して生成
    /// </summary>
    /// <param name="effectPath">エフェクトのパス</param>
    /// <param name="pos">場所</param>
    /// <param name="rot">角度</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitEffect(string effectPath, Vector3 pos, Quaternion rot)
    {
		// Plain concatenation, so effectPath must fit the root as given: a root of Effects/ and a
		// path of Hit01 give Effects/Hit01.
		string effectPathAll = this.particleEffectResourcePath + effectPath;

		return this.CreateParticleEffectObject (effectPathAll, pos, rot);
    }
	
    /// <summary>
    /// 指定のエフェクトをオブジェクトに追従させて生成
    /// </summary>
    /// <param name="effectPath">エフェクトのパス</param>
    /// <param name="parentObj">追従するオブジェクト</param>
    /// <param name="localPosition">親位置からのローカル位置</param>
    /// <param name="localRotation">親からのローカル角度</param>
    /// <param name="bNoAttach">親子付けしない場合はtrue</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitEffect(string effectPath, Transform parentObj, Vector3 localPosition, Quaternion localRotation, bool bNoAttach = false)
    {
        // With no parent, the local values are used as world position and rotation.
        if (null == parentObj)
        {
			return this.EmitEffect (effectPath, localPosition, localRotation);
        }

        // Turns the local pose into world space, e.g. a parent at (0,0,5) turned 90 degrees about
        // Y with local (1,0,0) gives (0,0,4), so the effect spawns in the right place whether or
        // not it is attached.
        GameObject e = this.EmitEffect (effectPath, parentObj.position + (parentObj.rotation * localPosition), parentObj.rotation * localRotation);
		if (e != null && !bNoAttach )
        {
            // Once parented, the local values are set again so the effect keeps its offset as the
            // parent moves; with bNoAttach it stays at the spawn pose.
            e.transform.parent = parentObj;
            e.transform.localPosition = localPosition;
            e.transform.localRotation = localRotation;
        }
		return e;
    }
	
	/// <summary>
	/// 指定の攻撃エフェクトをオブジェクトに追従させて生成
	/// </summary>
	/// <param name="inType">基礎武器属性</param>
	/// <param name="effectLevel">攻撃エフェクトの種類</param>
	/// <param name="parentObj">追従するオブジェクト</param>
	/// <param name="localPosition">親位置からのローカル位置</param>
	/// <param name="localRotation">親からのローカル角度</param>
	/// <param name="bNoAttach">親子付けしない場合はtrue</param>
	/// <returns>生成したエフェクトのゲームオブジェクト</returns>
	public GameObject EmitAttackEffect (PawnAttribute inType, AttackEffectLevel effectLevel, Transform parentObj, Vector3 localPosition, Quaternion localRotation, bool bNoAttach = false )
    {
		AttackEffectGroup group = null;

		// Each attack level picks its group; an unlisted level leaves group null, which logs a
		// warning and returns null.
		switch(effectLevel){
		case AttackEffectLevel.Normal:
			group = this.normalAttackEffects;
			break;
		case AttackEffectLevel.Skill:
			group = this.skillAttackEffects;
			break;
		case AttackEffectLevel.SkillWhole:
			group = this.skillWholeAttackEffects;
			break;
		case AttackEffectLevel.SuperSkill:
			group = this.superSkillAttackEffects;
			break;
		}
		
        if (group == null)
        {
			Debug.LogWarning( "attack group for effectlevel " + effectLevel + " couldn't be found.");
            return null;
        }
		
		string attrPath = null;
		switch (inType)
        {
			case PawnAttribute.Lancer: attrPath = group.Melee; break;
			case PawnAttribute.Archer: attrPath = group.Arrow; break;
			case PawnAttribute.Rider: attrPath = group.Rider; break;
			case PawnAttribute.Rifle: attrPath = group.Rifle; break;
		}

        // An empty configured path stops here with a warning rather than loading the bare root
        // path.
        if (attrPath == string.Empty)
        {
            Debug.LogWarning("no attack effect associated to the damage type of " + inType);
			return null;
		}

		GameObject e = this.EmitEffect ( attrPath, parentObj, localPosition, localRotation, bNoAttach );
		return e;
	}

	
	/// <summary>
    /// 指定のダメージエフェクトを生成
    /// </summary>
	/// <param name="inType">基礎武器属性</param>
    /// <param name="pos">ワールド位置</param>
	/// <param name="rot">ワールド角度</param>
	/// <param name="weakness">どのように相殺されるのか</param>
	/// <returns>生成したエフェクトのゲームオブジェクト</returns>
	public GameObject EmitDamageEffect(PawnAttribute inType, Vector3 pos, Quaternion rot, [Optional, DefaultParameterValue(PawnAttributeMatchType.Even)]PawnAttributeMatchType weakness)
    {
        DamageEffectGroup group = null;

        // The match type picks the group: Weak uses weakDamageEffects, Even normalDamageEffects
        // and Strong strongDamageEffects; Even is also the default when a caller omits the
        // argument.
        switch (weakness)
        {
            case PawnAttributeMatchType.Strong:
                group = this.strongDamageEffects;
                break;
            case PawnAttributeMatchType.Weak:
                group = this.weakDamageEffects;
                break;
            case PawnAttributeMatchType.Even:
                group = this.normalDamageEffects;
                break;
        }

        if (group == null)
        {
            Debug.LogWarning("damage group for weakness " + weakness + " couldn't be found.");
            return null;
        }

        string attrPath = string.Empty;
        switch (inType)
        {
            case PawnAttribute.Lancer: attrPath = group.Melee; break;
            case PawnAttribute.Archer: attrPath = group.Arrow; break;
            case PawnAttribute.Rider: attrPath = group.Rider; break;
            case PawnAttribute.Rifle: attrPath = group.Rifle; break;
        }

        if (attrPath == string.Empty)
        {
            Debug.LogWarning("no damage effect associated to the damage type of " + inType);
            return null;
        }
		
        // Damage effects are spawned in world space and never parented.
        GameObject e = BattleEffect.Instance.EmitEffect(attrPath, pos, rot);
        return e;
    }

    /// <summary>
    /// スキルを使用した時の宣言時演出エフェクト
    /// </summary>
    /// <param name="side">エフェクト宣言で対象である軍のサイド</param>
    /// <param name="pos">ワールド座標</param>
    /// <param name="rot">ワールド角度</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
	public GameObject EmitLocationSkillEffect(Side side, Vector3 pos, Quaternion rot)
    {
        // E.g. a side whose GetIndex returns 1 uses the first offset; an index outside the list
        // leaves pos unchanged.
        int index = side.GetIndex() - 1;
        if(0 <= index && index < this.locationSkillOffeset.Count)
        {
            Vector3 offsetPos = this.locationSkillOffeset[index];
            pos = new Vector3(pos.x, pos.y, pos.z) + offsetPos;
        }

        return BattleEffect.Instance.EmitEffect(this.locationSkillEffect, pos, rot);
    }

    /// <summary>
    /// 十兵衛のスキル宣言時のエフェクトを指定オブジェクトに追隋させて生成
    /// </summary>
    /// <param name="targetObject">追隋対象のオブジェクト。nullかオブジェクトがなくなってたらワールド座標（０，０，０）に生成</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitSkillAuraGetEffect(GameObject targetObject)
    {
        Vector3 pos = Vector3.zero;
        Quaternion rot = Quaternion.identity;
        // A null or destroyed target leaves the effect at the origin with no rotation; Unity's
        // null check treats a destroyed object as null.
        if (targetObject != null)
        {
            pos = targetObject.transform.position + this.skillAuraGetOffset;
            rot = targetObject.transform.rotation;
        }

        return this.EmitEffect(skillAuraGetPath, pos, rot);
    }

    /// <summary>
    /// キャラクターのスキル宣言中の通常状態のエフェクトを指定オブジェクトに追随＆子オブジェクトとして生成
    /// </summary>
    /// <param name="targetObject">追随対象のオブジェクト</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitCharaAuraEffect(GameObject targetObject)
    {
        // targetObject must not be null: its transform is read to parent the aura, so the aura
        // follows the character.
        return this.EmitEffect(charaAuraEffectPath, targetObject.transform, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// 特定の異常効果エフェクトを生成
    /// </summary>
    /// <param name="abnormalStateID">指定する異常効果のID</param>
    /// <param name="pos">ワールド座標</param>
    /// <param name="rot">ワールド角度</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitAbnormalEffect(AbnormalStateID abnormalStateID, Vector3 pos, Quaternion rot)
    {
        // A state with no configured effect logs an error and returns null; the buff lookup below
        // behaves the same way.
        AbnormalEffect abnormalEffect = abnormalEffectList.Find(x => (x.stateID == abnormalStateID));
        if (abnormalEffect == null)
        {
            Debug.LogError(string.Format("failed to find abnormal effect id [{0}]", abnormalStateID));
            return null;
        }

        return this.EmitEffect(abnormalEffect.effectName, pos, rot);
    }

    /// <summary>
    /// 異常効果無効化エフェクトを生成
    /// </summary>
    /// <param name="pos">ワールド座標</param>
    /// <param name="rot">ワールド角度</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitAbnormalResistEffect(Vector3 pos, Quaternion rot)
    {
        return this.EmitEffect(abnormalResistEffect, pos, rot);
    }

    /// <summary>
    /// 特定の強化状態効果エフェクトを生成
    /// </summary>
    /// <param name="bufID">指定する強化状態効果のID</param>
    /// <param name="pos">ワールド座標</param>
    /// <param name="rot">ワールド角度</param>
    /// <returns>生成したエフェクトのゲームオブジェクト</returns>
    public GameObject EmitBufEffect(BufID bufID, Vector3 pos, Quaternion rot)
    {
        BufEffect bufEffect = bufEffectList.Find(x => (x.bufID == bufID));
        if (bufEffect == null)
        {
            Debug.LogError(string.Format("failed to find buf effect id [{0}]", bufID));
            return null;
        }

        return this.EmitEffect(bufEffect.effectName, pos, rot);
    }

#endregion
};



}
