/*
 * Static helpers that load an asset from Resources or through AssetBundleLoader, and that read a
 * GameObject's direct children.
 */
using UnityEngine;

using System.Collections.Generic;

using TeldaRel.AssetBundle;

namespace Landetix.GameComponent.RankMatch
{
	//! ユーティリティ
	public static class Rmc3DUtil
	{
		//=========================================================================
		//! public
		//=========================================================================
		//! 読み込み場所
		public enum LoadMode
		{
			FromResources,
			FromAssetBundleLoader
		}
		
		//! ロード
		public static UnityEngine.Object Load( LoadMode loadMode, string basePath, string ext, string bundleName = "" )
		{
			UnityEngine.Object result = null;
			
			// Resources.Load takes basePath alone, while the asset-bundle branch appends ext. A
			// mode outside the enum returns null.
			switch( loadMode )
			{
			case LoadMode.FromResources:

				result = Resources.Load( basePath );
				break;
			case LoadMode.FromAssetBundleLoader:

				result = AssetBundleLoader.Load< UnityEngine.Object >( basePath + ext );
				break;
			}
			
			return result;
		}
		
		//! 子オブジェクトを取得
		public static List< GameObject > GetChildObjects( GameObject go )
		{
			var childObjects = new List< GameObject >();
			
			// Only direct children are returned, in hierarchy order; grandchildren are not
			// included.
			for ( int index = 0; index < go.transform.childCount; ++index )
			{
				childObjects.Add( go.transform.GetChild( index ).gameObject );
			}
			return childObjects;
		}
		
		//! 子オブジェクトを名前で取得
		public static GameObject GetChildObjectByName( GameObject go, string name )
		{
			var childObjects = GetChildObjects( go );
			
			// The first direct child whose name matches exactly is returned, or null if none
			// matches.
			foreach( var childObject in childObjects )
			{
				if( childObject.name == name )
				{
					return childObject;
				}
			}
			return null;
		}
	}
}
