using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using TeldaRel;
using TeldaRel.Security;

namespace Landetix.Library
{
	/// <summary>
	/// Tamper detection: once started, the SHA-1 of the installed app's package is compared with
	/// the signatures that the signature master lists, and an app whose SHA-1 is not among them
	/// is quit. Where no package SHA-1 can be read (no Android package), nothing is decided.
	/// </summary>
	public static class SecurityManager
	{
		private static bool started;

		public static void StartChecker()
		{
			if (started)
			{
				return;
			}
			started = true;
			JobManager.Run(new Job(Check(), "SecurityChecker"));
		}

		private static IEnumerator Check()
		{
			List<string> signatures = null;
			bool answered = false;
			SakashoMaster.GetMasters(
				new string[] { SecuritySetting.SignatureSha1MasterName },
				json => { signatures = ReadSignatures(json); answered = true; },
				error => { answered = true; });

			// The package is hashed off the main thread, as AssetValidator asks.
			AndroidJavaObject checker;
			AndroidJavaObject context;
			AssetValidator.GetPrivilegeCheckerAndCurrentContext(out checker, out context);
			string sha1 = null;
			bool computed = false;
			new Thread(() => { sha1 = AssetValidator.calcApkFileSHA1ForAsync(checker, context); computed = true; }).Start();

			while (!answered || !computed)
			{
				yield return null;
			}
			if (sha1 != null && signatures != null && !signatures.Contains(sha1))
			{
				Debug.LogError("SecurityManager: the app's signature is not a known one");
				Application.Quit();
			}
		}

		/// <summary> Every text value of the rows of the signature master. </summary>
		private static List<string> ReadSignatures(string json)
		{
			List<string> signatures = new List<string>();
			Dictionary<string, object> root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			object masters;
			if (root == null || !root.TryGetValue("master", out masters))
			{
				return signatures;
			}
			Dictionary<string, object> table = (masters as Dictionary<string, object>)?[SecuritySetting.SignatureSha1MasterName] as Dictionary<string, object>;
			object rows;
			if (table == null || !table.TryGetValue("data", out rows))
			{
				return signatures;
			}
			foreach (object row in (rows as List<object>) ?? new List<object>())
			{
				foreach (object value in ((row as Dictionary<string, object>) ?? new Dictionary<string, object>()).Values)
				{
					if (value is string)
					{
						signatures.Add((string)value);
					}
				}
			}
			return signatures;
		}
	}
}
