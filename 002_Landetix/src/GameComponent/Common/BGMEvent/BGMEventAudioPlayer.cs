/*
 * Chooses the bank and event names for this player from a BGM event table before base Awake runs.
 * The table's JSON is loaded through the resource cache, built into a BGMEventDao once and stored
 * in HeapManager under the type's name for later reuse. Entries are filtered by this player's
 * sceneName, and the first one whose open-to-close window contains the current time in seconds
 * supplies the names. With no table, no matching scene or no active window, the serialized
 * bankName and soundEventName stay unchanged.
 */
using Landetix.GameComponent.Common.Sound;
using UnityEngine;
using System;
using Landetix.Dao.ImmutableDao;
using TeldaRel.Transaction;
using TeldaRel;
using System.Collections.Generic;
using MiniJSON;
using System.Collections;

namespace Landetix.GameComponent.Common.BGMEvent
{
  public class BGMEventAudioPlayer : DeALAudioPlayer
  {
    [SerializeField]
    private string sceneName;

    public BGMEventAudioPlayer() { }

    protected override void Awake()
    {
      // Runs before base.Awake, so the names are already replaced when the base class's Awake
      // runs.
      this.InitializeFromBGMEventDao();
      base.Awake();
    }

    private string GetBGMEventDaoJson()
    {
      try
      {
        var res = CachedResourceManager.Instance.ResourceCache.GetResource<TextAsset>( "Texts/BGMEvent/BGMEvent.json" );
        if ( res != null ) return res.text;
      }
      catch { }

      return null;
    }

    private BGMEventDao GetBGMEventDao()
    {
      // キャッシュされているBGMEventダオを取得する
      var dao = (HeapManager.Get(typeof(BGMEventDao).ToString()) as BGMEventDao);

      // キャッシュされていなかったら
      if (dao == null)
      {
        // BGMEvent.jsonファイルを取得
        string json = this.GetBGMEventDaoJson();

        // Nothing is cached on a failed load, so each later call tries to load the resource again.
        if (String.IsNullOrEmpty(json))
          return dao;

        // jsonをリストに展開
        var root = MiniJSON.Json.Deserialize(json) as IList;

        if (root == null)
          return dao;

        // jsonから作成し、ヒープに加える
        dao = new BGMEventDao(root);
        HeapManager.Add(typeof(BGMEventDao).ToString(), dao);
      }

      return dao;
    }

    private void InitializeFromBGMEventDao()
    {
      // まず、シーン名から
      var dao = this.GetBGMEventDao();
      if (dao == null)
        return;

      // シーン名が合致するエントリを、エントリ内で有効タイミング範囲でソートされた順序のまま全て取得する
      var entries = dao.GetAllMatchedEntry( (BGMEventDaoEntry e) => { return e.SceneName == sceneName; } );
      if (entries == null || entries.Count < 1)
        return;

      var now = DateUtil.UnixTimeAsSecs();

      // DAOエントリの内、有効タイミング内のエントリを探して、指定されてるデータをbankNameとsoundEventNameに入れる
      var eventEntry = entries.Find( (e) => {
        var open = e.OpenedAt;
        var close = e.ClosedAt;

        // 現在の時刻がopenAtより前かclosedAtより後だったらスルー
        if ( open <= now && now <= close ) return true;

        return false;
      });

      // 合致したイベントがあったら
      if (eventEntry != null) {
        bankName = eventEntry.BankName;
        soundEventName = eventEntry.EventName;
      }
    }
  }
}
