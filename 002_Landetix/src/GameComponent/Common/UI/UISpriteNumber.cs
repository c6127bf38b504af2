/*
 * Shows an unsigned number as a row of sprite digits, with one child UISpriteNumberFigure per
 * decimal place and index 0 holding the ones digit. Setting Number resizes the figure list to the
 * digit count, writes every digit and tweens the figures into place. Increment adds one and
 * animates only the ones figure, whose overflow event carries into the next figure up. The atlas
 * comes from the inspector or is built in Awake from a bitmap font.
 */
using Landetix;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Landetix.GameComponent.Common.UI {
	[RequireComponent(typeof(UIWidget))]
	public class UISpriteNumber : GameBehaviour {
		
		public event Action<uint,uint> IncrementingNumberPlaced = (a, b) => {};
		
		[SerializeField]
		private string spriteNameFormat = "Character{0}";
		
		[SerializeField]
		private UIAtlas uiAtlas;
		
		[SerializeField]
		private UIFont uiFont;
		
		[SerializeField]
		private int characterInterval;
		
		private UIWidget uiWidget;
		private uint number;
		private IList<UISpriteNumberFigure> figures = new List<UISpriteNumberFigure> ();
		
		public uint Number {
			get {
				return number;
			}
			set {
				SetNumber (value);
			}
		}
		
		private void Awake ()
		{
			uiWidget = gameObject.GetComponent<UIWidget> ();
			uiWidget.pivot = UIWidget.Pivot.Left;
			if (uiFont != null) {
				if (uiFont.bmFont == null) {
					throw new Exception ("Please specify BitMapFont for UIFont.");
				}
				// Sprites are named by each glyph's character, so the name format must yield those
				// names; for example, "{0}" turns digit 3 into "3".
				uiAtlas = GenerateUIAtlasFromUIFont (uiFont);
			}
		}
		
		/// <summary>
		/// UpdateFigures must run first so that a carry has a figure to land in. Going from 9 to 10
		/// adds figure 1 with digit 0, then figure 0 wraps and OnFigureOverFlowed bumps figure 1 to
		/// 1.
		/// </summary>
		public void Increment (Action callback = null)
		{
			number++;
			UpdateFigures ();
			UpdateFigurePositions ();
			figures [0].Increment (callback);
		}
		
		private void SetNumber (uint number)
		{
			this.number = number;
			UpdateFigures ();
			UpdateFigureNumbers ();
			UpdateFigurePositions ();
		}
		
		private void UpdateFigures ()
		{
			UISpriteNumberFigure figure;
			int fullLength = number.ToString ().Length;
			for (uint position = 0; position < fullLength; position++) {
				if (position == figures.Count) {
					figure = NGUITools.AddChild<UISpriteNumberFigure> (gameObject);
					// Lower places get higher depth: with three digits the ones figure gets +3 and
					// the hundreds figure +1.
					figure.SetDepth (uiWidget.depth + (fullLength - (int)position));
					figure.Figure = position;
					figure.UiAtlas = uiAtlas;
					figure.spriteNameFormat = spriteNameFormat;
					figure.FigureOverFlows += OnFigureOverFlowed;
					figure.IncrementingNumberPlaced += OnIncrementingNumberPlaced;
					figures.Add (figure);
				}
			}
			var current = fullLength;
			while (current < figures.Count) {
				Destroy (figures [current].gameObject);
				figures.RemoveAt (current);
			}
		}
		
		private void UpdateFigureNumbers ()
		{
			for (uint position = 0; position < number.ToString ().Length; position++) {
				if (position == figures.Count) {
					throw new Exception ("One more figure is required!");
				}
				figures [(int)position].Number = GetFigureNumberOf (number, position);
			}
		}
		
		/// <summary>
		/// Walks from the highest place, which goes leftmost, to the ones place. With three 16-wide
		/// digits and an interval of 20, the figures land at 8, 28 and 48, and the widget width
		/// becomes 40 + 16 = 56.
		/// </summary>
		private void UpdateFigurePositions ()
		{
			// Base position
			float baseX = figures [0].Width / 2.0f - (float)characterInterval / 2.0f;
			float currentX = baseX;
			int previousWidth = 0;
			UISpriteNumberFigure currentFigure;
			for (int position = figures.Count - 1; 0 <= position; position--) {
				currentFigure = figures [position];
				var newPosition = new Vector3 (currentX + ((float)characterInterval / 2.0f), 0.0f, 0.0f);
				TweenPosition.Begin (currentFigure.gameObject, 0.15f, newPosition);
				currentX += characterInterval;
				previousWidth = currentFigure.Width;   
			}
			uiWidget.width = (int)(currentX - characterInterval + previousWidth - baseX);
		}
		
		/// <summary>
		/// For 4725 and figure 1, 4725 % 100 = 25, and 25 / 10 = 2.5 truncates to 2.
		/// </summary>
		private uint GetFigureNumberOf (uint number, uint figure)
		{
			return (uint)(number % Math.Pow (10, figure + 1) / Math.Pow (10, figure));
		}
		
		private void OnFigureOverFlowed (uint figure)
		{
			if (figure < figures.Count - 1) {
				figures [(int)figure + 1].Increment ();  
			} else {
				throw new Exception ("One more figure is required!");
			}
		}
		
		private void OnIncrementingNumberPlaced (uint figure, uint number)
		{
			IncrementingNumberPlaced (figure, number);
		}
		
		private UIAtlas GenerateUIAtlasFromUIFont (UIFont uiFont)
		{
			var uiAtlas = gameObject.AddComponent<UIAtlas> ();
			var spriteDataList = new List<UISpriteData> ();
			
			foreach (var glyph in uiFont.bmFont.glyphs) {
				spriteDataList.Add (new UISpriteData {
					x = glyph.x,
					y = glyph.y,
					width = glyph.width,
					height = glyph.height,
					name = ((char)glyph.index).ToString ()
				});
			}
			uiAtlas.spriteList = spriteDataList;
			uiAtlas.spriteMaterial = uiFont.material;
			return uiAtlas;
		}
	}
}
