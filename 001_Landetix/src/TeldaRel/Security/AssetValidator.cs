/*
 * Calls static methods of the Java AssetValidator class through Unity's Android bridge, passing
 * the application context. The APK SHA-1 is meant to be computed off the main thread: first fetch
 * the Java object and context, then pass both to calcApkFileSHA1ForAsync.
 */
using UnityEngine;
namespace TeldaRel.Security
{
	public class AssetValidator : SecureLibBridgeBase
	{
			public static string getSignature()
			{
            string sig =null ;
            AndroidJavaObject AssetValidator = GetAssetValidator();
            sig = AssetValidator.CallStatic<string>("getSignature", new object[] { GetCurrentContext() });
            return sig;
			}

			/// <summary>
			/// Despite its name, this returns the AssetValidator Java object, not a
			/// PrivilegeChecker.
			/// </summary>
			public static void GetPrivilegeCheckerAndCurrentContext(out AndroidJavaObject privilegeChecker, out AndroidJavaObject context)
			{
            privilegeChecker = null;
            context = null;
            privilegeChecker = GetAssetValidator();
            context = GetCurrentContext();
			}

			/// <summary>
			/// Returns null, with no Java call, if either argument is null.
			/// </summary>
			public static string calcApkFileSHA1ForAsync(AndroidJavaObject privilegeChecker, AndroidJavaObject context )
			{
            string sig =null ;
            if (privilegeChecker != null && context != null){
                  // The calling thread is attached to the JVM before the Java call and detached
                  // after it, so this can run on a worker thread.
                  AndroidJNI.AttachCurrentThread();
                  sig = privilegeChecker.CallStatic<string>("calcApkFileSHA1",  new object[] { context } );
                  AndroidJNI.DetachCurrentThread();
            }
            return sig;
            }

            private static AndroidJavaObject GetAssetValidator(){
				return GetJavaObject("jp.bridafen.securelib.AssetValidator");
			}
	}
}
