/*
 * Answers device checks by calling static boolean methods of the Java PrivilegeChecker class
 * through Unity's Android bridge. Each check builds a fresh Java object with GetPrivilegeChecker
 * and calls one method on it. The root and USB debugging checks pass the application context, and
 * the debugger and emulator checks pass no arguments.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace TeldaRel.Security
{
	public class PrivilegeChecker : SecureLibBridgeBase
	{
		[DllImport("__Internal")]
		private static extern bool is_p_jb_o_c(long sz);

		[DllImport("__Internal")]
		private static extern bool __detd();

		[DllImport("__Internal")]
		private static extern bool __dend();

		/// <summary>
		/// Hands the application context to the Java check.
		/// </summary>
		public static bool isRooted()
		{
            bool sig =false ;
            AndroidJavaObject PrivilegeChecker = GetPrivilegeChecker();
            sig = PrivilegeChecker.CallStatic<bool>("isRooted", new object[] { GetCurrentContext() });
            return sig;
		}

		public static bool isUSBDebugEnabled()
		{
            bool sig =false ;
            AndroidJavaObject PrivilegeChecker = GetPrivilegeChecker();
            sig = PrivilegeChecker.CallStatic<bool>("isUSBDebugEnabled", new object[] { GetCurrentContext() });
            return sig;
			}

			/// <summary>
			/// Passes an empty argument array, so the Java method must take no parameters.
			/// </summary>
			public static bool isDebuggerAttachedJava()
			{
            bool sig =false ;
            AndroidJavaObject PrivilegeChecker = GetPrivilegeChecker();
            sig = PrivilegeChecker.CallStatic<bool>("isDebuggerAttachedJava", new object[]{} );
            return sig;
			}

			/// <summary>
			/// Calls the Java method isDebuggerAttachedNative2, whose name differs from this
			/// method's name.
			/// </summary>
			public static bool isDebuggerAttachedNative()
			{
            bool sig =false ;
            AndroidJavaObject PrivilegeChecker = GetPrivilegeChecker();
            sig =PrivilegeChecker.CallStatic<bool>("isDebuggerAttachedNative2", new object[]{} );
            return sig;
			}

			public static void DenyDebuggerAttach()
			{
			}

			public static bool isEmulator()
			{
            bool sig =false ;
            AndroidJavaObject PrivilegeChecker = GetPrivilegeChecker();
            sig = PrivilegeChecker.CallStatic<bool>("isEmulator", new object[]{});
            return sig;
		}

		/// <summary>
		/// Builds a new Java object on each call, using the no-argument constructor.
		/// </summary>
		private static AndroidJavaObject GetPrivilegeChecker()
		{
			return GetJavaObject("jp.bridafen.securelib.PrivilegeChecker");
		}
	}
}
