/*
 * Dims a button while a tutorial step keeps it locked, then restores it. Lock shows the optional
 * cover sprite. On the first call it also shrinks the button and lays a grayscale copy of its
 * sprite one depth above it. The copy draws through a cloned atlas and a cloned material, so the
 * shader swap does not touch the button's own atlas and material. Unlock undoes everything at once
 * when the object is inactive in the hierarchy; otherwise it runs a coroutine that also starts
 * scale and alpha tweens back. Update keeps the copy's sprite name in step with the button's while
 * the copy exists.
 */
using UnityEngine;
using System.Collections;
using Landetix.GameComponent.Common;
namespace Landetix.GameComponent.Tutorial
 {
	public class LockButton : GameBehaviour
	{
		[SerializeField]
		private GameObject coverSprite;
		
		private Shader defaultShader;
		private Shader grayScaleShader;
		private GameObject copiedGO;
		private UIAtlas atlas;
		private Material material;
		/// <summary>
		/// Keeps Lock from building a second copy and makes Unlock do nothing unless a copy exists.
		/// </summary>
		private bool isLocked = false;
		
		[SerializeField]
    	private Vector3 scaleWhenLocked = new Vector3(0.8f,0.8f,0.8f);
		
		void Start()
		{
		}
    	
		public void Lock()
		{	
			// This runs before the isLocked check, so every Lock call shows the cover at full
			// alpha, even when the button is already locked.
			if(coverSprite!=null)
			{
				coverSprite.SetActive(true);
				TweenAlpha.Begin(coverSprite, 0, 1);	
			}
			
			if(isLocked)
			{
				return;
			}
			CreateLockedSprite();
			// The copy took the button's unlocked local scale before this line, and as a child it
			// is then shrunk along with the button.
			gameObject.transform.localScale = scaleWhenLocked;
			ApplyGrayScaleShader();
			isLocked = true;
		}
		
		public void Unlock()
		{
			if(!isLocked)
			{
				return;	
			}
			
			// StartCoroutine cannot run on an inactive object, so an inactive button is reset
			// directly with no tweens.
			if(!gameObject.activeInHierarchy)
			{
				if(coverSprite!=null)
				{
					coverSprite.SetActive(false);
					TweenAlpha.Begin(coverSprite, 0, 0);	
				}
				
				gameObject.transform.localScale = new Vector3(1,1,1);
				ApplyDefaultShader();
				DestroyLockedSprite();
				isLocked = false;
			}
			else
			{
				StartCoroutine(StartToUnlock());
			}
		}
		
		public void Initialize()
		{
		} 
		
		private void CreateLockedSprite()
		{
			// The copy gets the button's atlas, sprite, pivot, size and local scale. It sits as a
			// child at the button's origin and draws at depth + 1, so it covers the original.
			copiedGO = new GameObject();
			copiedGO.AddComponent<UISprite>();
			copiedGO.GetComponent<UISprite>().atlas = gameObject.GetComponent<UISprite>().atlas;
			copiedGO.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UISprite>().spriteName;
			copiedGO.GetComponent<UIWidget>().pivot = gameObject.GetComponent<UIWidget>().pivot;
			copiedGO.transform.parent = gameObject.transform;
			copiedGO.GetComponent<UISprite>().width = gameObject.GetComponent<UISprite>().width;
			copiedGO.GetComponent<UISprite>().height = gameObject.GetComponent<UISprite>().height;
			copiedGO.transform.localScale = gameObject.transform.localScale;
			copiedGO.transform.localPosition = Vector2.zero;
			copiedGO.GetComponent<UISprite>().depth = gameObject.GetComponent<UISprite>().depth+1;
			
			grayScaleShader = Shader.Find("Custom/SpriteGrayScaleWithMask");
			// The shader is read from the material before it is cloned, so ApplyDefaultShader can
			// put it back later.
			defaultShader = copiedGO.GetComponent<UISprite>().material.shader;
			
			var currentAtlas = copiedGO.GetComponent<UISprite>().atlas;
			Material currentMaterial = copiedGO.GetComponent<UISprite>().material;
			
			// The cloned atlas goes under the copy, and the cloned material becomes its sprite
			// material, so the grayscale shader affects only the copy.
			var newAtlas = (GameObject.Instantiate(currentAtlas)as UIAtlas);
			newAtlas.gameObject.transform.parent = copiedGO.transform;
			material = GameObject.Instantiate(currentMaterial) as Material;
			newAtlas.spriteMaterial = material;
			atlas = newAtlas;
			
			copiedGO.GetComponent<UISprite>().atlas = atlas;
		}
		
		private void DestroyLockedSprite()
		{
			Debug.Log("DestroyLockedSprite");
			// The cloned atlas's GameObject is a child of copiedGO, so it goes when copiedGO is
			// destroyed.
			Destroy(material);
			Destroy(atlas);
			Destroy(copiedGO);
		}
		
		private IEnumerator StartToUnlock()
		{
			// The tweens run for 0.2 s, but the shader, the copy and the flag are reset on this
			// same frame, so the gray copy is gone before the scale tween ends.
			TweenScale.Begin(gameObject, 0.2f, new Vector3(1,1,1));
			if(coverSprite!=null)
			{
				TweenAlpha.Begin(coverSprite, 0.2f, 0);	
			}
			
			ApplyDefaultShader();
			DestroyLockedSprite();
			isLocked = false;
			yield return 0;
		}
		
		private void ApplyGrayScaleShader()
		{
			material.shader = grayScaleShader;
			material.SetFloat("_ScaleFactor",1);
			material.SetFloat("_GrayScaleFactor",0);
			atlas.spriteMaterial = material;
		}
		
		private void ApplyDefaultShader()
		{
			material.shader = defaultShader;
			atlas.spriteMaterial = material;
		}
		
		void Update()
		{
			if(copiedGO!=null)
			{
				copiedGO.GetComponent<UISprite>().spriteName = gameObject.GetComponent<UISprite>().spriteName;
			}
		}
		
		private void OnDestroy()
		{
		}
	}
}
