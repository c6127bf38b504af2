/*
 * Maps exact path strings to actions and dispatches calls to them. Adding a path that already
 * exists, or removing or invoking a missing one, logs a warning and does nothing. So the first
 * registration for a path wins.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.Library.Boumaru {
	public class BoumaruRouter {
		private Dictionary<string, IBoumaruAction> routes;

		public BoumaruRouter() {
			this.routes = new Dictionary<string, IBoumaruAction>();
		}

		public bool Exists(string path) {
			return this.routes.ContainsKey(path);
		}

		public void Add(string path, IBoumaruAction action) {
			if (this.Exists(path)) {
				Debug.LogWarning(string.Format("Path {0} already exists.", path));
				return;
			}
			this.routes[path] = action;
		}

		public void Remove(string path) {
			if (!Exists(path)) {
				Debug.LogWarning(string.Format("Path {0} does not exist.", path));
				return;
			}
			this.routes.Remove(path);
		}

		/// <summary>
		/// The dialog's JS bridge calls this with the path of a boumaru URL; the parameters are
		/// passed to the action unchanged.
		/// </summary>
		public void Invoke(string path, Dictionary<string, string> parameters) {
			if (!Exists(path)) {
				Debug.LogWarning(string.Format("Path {0} does not exist.", path));
				return;
			}
			IBoumaruAction boumaruAction = this.routes[path];
			boumaruAction.Execute(parameters);
		}
	}
}
