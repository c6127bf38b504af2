/*
 * Wraps up to three labels that draw one piece of cut-in text. Setting Text writes the same string
 * to the base, outline and shadow labels, skipping any that are not assigned. Reading Text or the
 * gradient colors uses only the base label, which gives an empty string or white when the base
 * label is missing. Gradient changes reach the base label alone.
 */
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// カットインに出てくる文字文字を作るやつってことでBattleCutinLetter
	/// </summary>
	public class BattleCutinLetter : GameBehaviour {

		[SerializeField] private UILabel baseLabel = null;
		[SerializeField] private UILabel secondOutLine = null;
		[SerializeField] private UILabel shadow = null;

		public string	Text {
			get {
				if (this.baseLabel != null) {
					return this.baseLabel.text;
				}
				return string.Empty;
			}
			set {
				if (this.baseLabel != null) {
					this.baseLabel.text = value;
				}
				if (this.secondOutLine != null) {
					this.secondOutLine.text = value;
				}
				if (this.shadow != null) {
					this.shadow.text = value;
				}
			}
		}

		public Color		GradientTop {
			get {
				if (this.baseLabel != null) {
					return this.baseLabel.gradientTop;
				}
				return Color.white;
			}
			set {
				if (this.baseLabel != null) {
					this.baseLabel.gradientTop = value;
				}
			}
		}

		public Color		GradientBottom {
			get {
				if (this.baseLabel != null) {
					return this.baseLabel.gradientBottom;
				}
				return Color.white;
			}
			set {
				if (this.baseLabel != null) {
					this.baseLabel.gradientBottom = value;
				}
			}
		}
	}
}
