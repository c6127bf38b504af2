/*
 * Shows an item's thumbnail and name in a detail view and destroys the view on close. Initialize
 * builds a fresh material from the cached thumbnail texture and writes the name into the label
 * when one is assigned.
 */
using UnityEngine;
using TeldaRel;
using Landetix.Model.Inventory;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Item.Detail
{
	public class ItemDetailController : GameBehaviour
	{
		[SerializeField]
		UITexture itemTexture;
		[SerializeField]
		UILabel nameLabel;
		[SerializeField]
		float closingTime = 0.1f;

		public ItemDetailController ()
		{
		}

		// Use this for initialization
		void Start ()
		{						
		}
	
		// Update is called once per frame
		void Update ()
		{
		}

		public void Initialize (IItem Item)
		{			
			string imagePath = Item.ThumbnailImagePath;
			Material material = GetTreasureMaterial (imagePath);
			itemTexture.material = material;
			if(nameLabel != null)
			{
				string label = Item.ItemName;
				// An empty name shows the fallback text item instead.
				if (label != string.Empty) {
					nameLabel.text = label;
				}
				else {
					nameLabel.text = "item";
				}
			}

		}

		public void OnClose ()
		{
			// Destroy is delayed by closingTime seconds, 0.1 by default, and the object stays in
			// the scene until then.
			Destroy (gameObject, closingTime);
		}


		/// <summary>
		/// Makes a new material on each call, using the shader found by name, and puts the cached
		/// texture on _MainTex. If the cache returns no texture, an error is logged and the
		/// material is returned without one.
		/// </summary>
		Material GetTreasureMaterial (string imgPath)
		{
			
			Shader shader = null;
			if (shader == null) {
				shader = Shader.Find ("Unlit/Transparent Colored");
			}
			Material mat = new Material (shader);
			if (mat != (Material)null) {			
				Texture2D tex = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D> (imgPath);
				if (tex != null) {
					mat.SetTexture ("_MainTex", tex);
				}
				else {
					Debug.LogError ("failed to load assetbundle textue : " + imgPath);
				}
			}
			return mat;
		}
	}
}
