/*
 * Fills a grade emblem and a grade name label from the grade master entry whose ID equals Grade.
 * Callers set Grade, then call Rebuild. If no entry matches, Rebuild returns early and both
 * widgets keep their previous contents.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using UnityEngine;

using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using TeldaRel.Localize;

namespace Landetix.GameComponent.RankMatch
{
	/// <summary>
	/// ランクマッチでランクが決定した際に表示される
	/// 段位のエンブレムと名前の制御を行うクラス
	/// </summary>
	public class RmcDecideRankGradeNoticeController : GameBehaviour
	{
		[SerializeField]
		private UIThumbnail enblem;
		[SerializeField]
		private UILabel gradeName;

		/// <summary>
		/// Get/Set grade.
		/// </summary>
		public uint Grade { get; set; }

		/// <summary>
		/// Rebuild this viewer data.
		/// </summary>
		public void Rebuild()
		{
			GradeMaster gradeMaster = TeldaRel.Transaction.Dao.GetInstance<GradeMaster>();
			GradeMasterEntry gradeEntry = gradeMaster.GetFirstMatchedEntry<GradeMasterEntry>(n => n.ID == this.Grade);
			if (gradeEntry == null)
			{
				return;
			}

			// Each widget is optional; a widget left unassigned is skipped without error.
			if (this.enblem != null)
			{
				this.enblem.ThumbnailPath = Path.Grade.IconPath(gradeEntry.ID);
			}
			if (this.gradeName != null)
			{
				this.gradeName.text = gradeEntry.Name;
			}
		}
	}
}
