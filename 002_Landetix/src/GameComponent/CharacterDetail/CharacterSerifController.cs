using UnityEngine;

namespace Landetix.GameComponent.CharacterDetail
{
	/// <summary>
	/// キャラクター詳細画面に使用しているセリフのコントローラです。
	/// </summary>
	public class CharacterSerifController : GameBehaviour
	{
		private Animation anim;

		// MonoBehaviour.Use this for initialization
		private void Start()
		{
			anim = GetComponent<Animation>();
		}

		// MonoBehaviour.Update is called once per frame
		private void Update()
		{
		}

		/// <summary>
		/// Fetches the Animation here as well as in Start, so the switch methods work when called
		/// before Start has run.
		/// </summary>
		public void Initialize()
		{
			anim = GetComponent<Animation>();
		}

		public void OnSwitchToDetail()
		{
			anim.Play("CharacterSerifToDetail");
		}

		public void OnSwitchToRetsuden()
		{
			anim.Play("CharacterSerifToRetsuden");
		}
	}
}
