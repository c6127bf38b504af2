/*
 * Base for board components: holds a closed flag and a BbsController reference as plain read-write
 * properties, and offers empty virtual Initialize, Close, Start and Update hooks for subclasses to
 * fill.
 */
namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// 掲示板Object
	/// </summary>
	public abstract class BbsObject : GameBehaviour, IBbsObject
	{
		protected bool isClosed = false;
		//コントローラ
		protected Landetix.GameComponent.Bbs.BbsController bbsCtrl;

		#region Properties
		public bool IsClosed {
			get
			{
				return isClosed;
			}
			set
			{
				isClosed = value;
			}
		}

		public Landetix.GameComponent.Bbs.BbsController BbsCtrl
		{
			get
			{
				return bbsCtrl;
			}
			set
			{
				bbsCtrl = value;
			}
		}
		#endregion

		public virtual void Initialize()
		{
		}

		public virtual void Close()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void Update()
		{
		}
	}
}
