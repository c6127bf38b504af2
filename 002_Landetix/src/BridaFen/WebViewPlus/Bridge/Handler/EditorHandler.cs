/*
 * Static Invoke ignores its Command argument and always returns an empty string.
 */
using System;
using UnityEngine;

namespace BridaFen.WebViewPlus.Bridge.Handler
{
    public class EditorHandler : MonoBehaviour
    {
        public static string Invoke(Command cmd)
        {
            return String.Empty;
        }
    }
}
