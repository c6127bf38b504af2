/*
 * Records the player's total NPC event page views and the date of the first view. The constructor
 * that takes the war field entry copies PageView and converts the entry's CreatedAt Unix time into
 * a "yyyy-MM-dd" string. Each value goes through a setter that also writes LogEntry. The other
 * constructors are either empty or delegate to base initializers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.PlayerData;

namespace Landetix.HadoopLogs
{

	/// <summary>
	/// NPCイベント-ページビューログ
	/// NPCドロドログをタイトルからプレイした時の記録が取得できます。
    /// <remarks>
    /// <para>こちらのログは1日1回登録されます。そのため同一人物で複数同じページビュー数、及び初回ページビュー日付のログが登録される可能性があります。
    /// 解析する際にはuser_id、page_view、first_page_viewの3つが同一のログは同一のものとして集計してください。</para>
    /// </remarks>
	/// </summary>
    public class NPCEventPageviewLog : ComboLogBase
    {
        private uint pageView;
        /// <summary>
        /// 総ページビュー数
        /// </summary>
        public uint PageView
        {
            get { return pageView; }
            set
            {
                pageView = value;
                LogEntry["page_view"] = pageView;
            }
        }
        private string firstPageView;
        /// <summary>
        /// 初回ページビュー日付
        /// フォーマットは”YYYY-mm-dd”
        /// ex) 2014-01-06
        /// </summary>
        public string FirstPageView
        {
            get { return firstPageView; }
            set
            {
                firstPageView = value;
                LogEntry["first_page_view"] = firstPageView;
            }
        }
        public override bool NeedCheck
        {
            get { return true; }
        }

        public override string SakashoLogLabel
        {
            get { return "NPC_EVENT_PAGEVIEW"; }
        }


        private string logId = "020201";
        public override string LogId
        {
            get { return logId; }
        }

        private List<string> logFields = new List<string>() {
            "page_view", "first_page_view"
        };
        public override List<string> LogFields
        {
            get { return logFields; }
        }

        public NPCEventPageviewLog(UserNPCWarFieldDataEntry userNPCWarFieldData)
        {
            // A null entry returns before either setter runs, so neither key is written.
            if(userNPCWarFieldData == null)
                return;
            try{
                PageView = userNPCWarFieldData.PageView;
                // Uppercase MM is the month; lowercase mm would be minutes.
                FirstPageView = global::DateUtil.UnixTimeToDateTime(userNPCWarFieldData.CreatedAt).ToString("yyyy-MM-dd");
            }catch(Exception e){
                // If the date conversion throws, PageView has already been written, so the record
                // keeps page_view without first_page_view and the exception is only logged as a
                // warning.
                global::Debug.LogWarning(e.Message);
                return;
            }
        }
        public NPCEventPageviewLog()
        {
        }
        public NPCEventPageviewLog(Dictionary<string, object> logDict)
        {
            InitializeByDict(logDict);
        }
        public NPCEventPageviewLog(Hashtable logHash)
        {
            InitializeByHash(logHash);
        }
    }
}
