using TeldaRel;

namespace Landetix
{
	/// <summary>
	/// オブザーバーにイベントを通知する delegate
	/// </summary>
	public delegate void NotifyEventHandler<TNotice>( object sender, NotifyEventArgs<TNotice> args );
}
