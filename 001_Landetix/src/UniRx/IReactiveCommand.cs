using System;

namespace UniRx
{
	/// <summary>
	/// Push only one value / Button.onClick.AsObservable is UI command.
	/// </summary>
	public interface IReactiveCommand<T> : IObservable<T>
	{
		/// <summary>
		/// Read can execute status from source.
		/// </summary>
		IReadOnlyReactiveProperty<bool> CanExecute { get; }

		/// <summary>
		/// Send values to subscribers when CanExecute is true.
		/// </summary>
		bool Execute(T parameter);
	}
}
