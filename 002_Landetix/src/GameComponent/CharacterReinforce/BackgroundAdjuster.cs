/*
 * At Start, loads a background texture and an optional mask into a copy of the UITexture's
 * material. In Update, once the parent's height exceeds allowedHeight, it anchors the widget to
 * the parent with the serialized offsets scaled by parent height divided by allowedHeight.
 * isAnchored makes this happen only once. The parent's size comes from its UIWidget, or failing
 * that its UIPanel, both looked up in Awake.
 */
namespace Landetix.GameComponent.CharacterReinforce
{
	using System;

	using UnityEngine;

	using Landetix.Library;
	using Landetix.Library.Resource;
	using Landetix.GameComponent.Hud;
	using Landetix.GameComponent.Common;

	public class BackgroundAdjuster : GameBehaviour
	{
		[SerializeField] public int allowedHeight;
		[SerializeField] public int anchorLeft;
		[SerializeField] public int anchorTop;
		[SerializeField] public int anchorRight;
		[SerializeField] public int anchorBottom;
		[SerializeField] private UITexture backgroundTexture;
		[SerializeField] private string textureAssetPath;
		[SerializeField] private string maskTextureAssetPath;
		private UIWidget parentWidget;
		private UIPanel parentPanel;
		private UIWidget widget;
		private bool isAnchored;

		void Awake()
		{
			this.widget = this.gameObject.GetComponent<UIWidget> ();
			this.parentWidget = this.gameObject.transform.parent.gameObject.GetComponent<UIWidget> ();
			this.parentPanel= this.gameObject.transform.parent.gameObject.GetComponent<UIPanel> ();
		}

		void Start()
		{
			if (backgroundTexture != null) {
				IResourceCache resourceCache = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache;
				// A new material copied from the current one, so the textures set below do not
				// change the original material object.
				Material defaultMaterial = new Material (this.backgroundTexture.material);
				if (textureAssetPath != null) {
					Texture texture = resourceCache.GetResource<Texture> (textureAssetPath);
					this.backgroundTexture.mainTexture = texture;
					defaultMaterial.SetTexture ("_MainTex", texture);
				}
				if (maskTextureAssetPath != null) {
					Texture maskTexture = resourceCache.GetResource<Texture> (maskTextureAssetPath);
					defaultMaterial.SetTexture ("_MaskTex", maskTexture);
				}
				this.backgroundTexture.material = defaultMaterial;
			}
		}

		void Update()
		{
			Vector2 size = this.GetParentSize ();
			// Example: allowedHeight 1136 and a parent 1704 high give a scale of 1.5, so an
			// anchorLeft of 20 becomes 30. If the parent never exceeds allowedHeight, the anchors
			// are left unchanged.
			if (!this.isAnchored && this.allowedHeight < size.y) {
				float scale = size.y / this.allowedHeight;
				global::Debug.LogWarning ("setting anchor: " + scale);
				Transform parent = this.gameObject.transform.parent;
				// Left and bottom use relative 0 and right and top use relative 1, so each offset
				// is measured from the matching edge of the parent.
				this.widget.leftAnchor = new UIRect.AnchorPoint () {target = parent, relative = 0, absolute = (int)(this.anchorLeft * scale)};
				this.widget.topAnchor = new UIRect.AnchorPoint () {target = parent, relative = 1, absolute = (int)(this.anchorTop * scale)};
				this.widget.rightAnchor = new UIRect.AnchorPoint () {target = parent, relative = 1, absolute = (int)(this.anchorRight * scale)};
				this.widget.bottomAnchor = new UIRect.AnchorPoint () {target = parent, relative = 0, absolute = (int)(this.anchorBottom * scale)};
				this.widget.ResetAnchors ();
				this.isAnchored = true;
			}
		}
		/// <summary>
		/// Throws when the parent has neither a UIWidget nor a UIPanel, which stops Update from
		/// anchoring.
		/// </summary>
		private Vector2 GetParentSize() {
			if (this.parentWidget != null) {
				return this.parentWidget.localSize;
			} else if (this.parentPanel != null) {
				return this.parentPanel.GetViewSize ();
			} else {
				throw new Exception ("Impossible");
			}
		}
	}
}
