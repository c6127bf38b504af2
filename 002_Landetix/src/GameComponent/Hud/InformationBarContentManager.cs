using System.Collections.Generic;
using System.Linq;
using Landetix.Model;

namespace Landetix.GameComponent.Hud
{
	/// <summary>
	/// The information bar's contents, one for each priority. The bar shows the active content
	/// of the highest priority: the smallest number comes first. A content that disposes
	/// itself leaves the bar.
	/// </summary>
	public class InformationBarContentManager
	{
		private readonly SortedDictionary<int, IInformationBarContent> contents = new SortedDictionary<int, IInformationBarContent>();

		/// <summary> Puts the content at the priority, in place of the one there before. </summary>
		public void Add(int priority, IInformationBarContent content)
		{
			Remove(priority);
			contents[priority] = content;
			content.ContentDisposed += OnContentDisposed;
		}

		public void Remove(int priority)
		{
			IInformationBarContent content;
			if (contents.TryGetValue(priority, out content))
			{
				content.ContentDisposed -= OnContentDisposed;
				contents.Remove(priority);
			}
		}

		public void RemoveAll()
		{
			foreach (int priority in contents.Keys.ToList())
			{
				Remove(priority);
			}
		}

		/// <summary> The active content of the highest priority; null when none is active. </summary>
		public IInformationBarContent GetMostHighPriorityActiveContent()
		{
			return contents.Values.FirstOrDefault(content => content.IsActive());
		}

		private void OnContentDisposed(IInformationBarContent content)
		{
			foreach (KeyValuePair<int, IInformationBarContent> pair in contents.Where(pair => pair.Value == content).ToList())
			{
				Remove(pair.Key);
			}
		}
	}
}
