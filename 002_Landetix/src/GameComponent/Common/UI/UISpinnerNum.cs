using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 数字ロールスピナー.
    /// 
    /// 上下ボタンが不要な場合はinspectorで消してください
    /// </summary>
	[RequireComponent(typeof(UIPanel))]
    public class UISpinnerNum : Landetix.GameBehaviour
    {
		/// <summary>
		///子供にラベルがある必要がある. 数最低は3 
		/// </summary> 
		const int minNumberLabelsCount = 3;

		[SerializeField]
		UIScrollView spinner;         //!< ScrollView component for spinner.
		[SerializeField]
		UIButton upButton;            //!< Button component for increment a number.
		[SerializeField]
		UIButton downButton;          //!< Button component for decrement a number.
		[SerializeField]
		int minNumber;              //!< Minimum number for spinner
		[SerializeField]
		int maxNumber = 5;            //!< Maximum number for spinner
		[SerializeField]
		int number;                 //!< Current number for spinner
		[SerializeField]
		float focusScale = 1.1f; 	//!< Target number label size.
		[SerializeField]
		float snapSpeed = 500.0f;    //!< Spinner speed for snap with number.

		/// <summary>
		/// Compared with Number each frame, so change events fire once per value change, however
		/// that change was caused.
		/// </summary>
		int previousNumber; 		//!< Previous number for spinner. Calcurate in Update().
		UIPanel spinnerClipPanel; 	//!< Clipping UIPanel for spinner.	
		bool isInitialized;

		//Value control
		private bool shouldSnap; 	//!< Flag for snap calcuration 
		private int moveTargetNumber; //!< The target number of current move 

		//UI component
		List<UILabel> numberLabels = new List<UILabel>();

		int labelHeight = 20; 	//!< Size of UILabels. Initialize by child. The same size for all children were required.
		int labelWidth = 100;	//!< Size of UILabels. Initialize by child. The same size for all children were required.
		int labelFontSize = 24; //!< FontSize of UILabels. Initialize by child. The same size for all children were required.
		Rect scrollableRect = new Rect(); //!< Area of scrollable number range.
		Vector3 initialLocalPosition = new Vector3(); //!< Initial position.
		Vector3 initialClipOffset = new Vector3(); //!< Initial clip offset.
		Vector3 labelsOrigin = new Vector3(); //!< Initial position at label.
		[SerializeField]
		List<EventDelegate> onNumberChangeEvent = new List<EventDelegate>();
        public System.Action<int> onNumberChangeAction;

		/// <summary>
		/// Setting Min or Max re-lays out the labels and clamps the current number into the new
		/// range.
		/// </summary>
		public int Min { get { return minNumber; } set { minNumber = value; SetupSpinnerParams(); } }
		public int Max { get { return maxNumber; } set { maxNumber = value; SetupSpinnerParams(); } }
		public int Number { get { return GetValue(); } set { SetValue( value ); } }

        // Use this for initialization
        void Start()
        {
			// The spinner and its scroll view take the parent's layer so the UI camera that
			// renders the parent also sends them touch events.
			int layer = transform.parent.gameObject.layer;
			
			if( gameObject.layer != layer )
			{
				gameObject.layer = layer;
			}
			
			if( spinner.gameObject.layer != layer )
			{
				spinner.gameObject.layer = layer;
			}

			if (spinner != null)
			{
				spinner.disableDragIfFits = false;
				spinner.restrictWithinPanel = false;
				spinner.dragEffect = UIScrollView.DragEffect.Momentum;
				spinner.onDragFinished = OnScrollViewDragFinished;
				spinner.movement = UIScrollView.Movement.Vertical;
				spinnerClipPanel = spinner.GetComponent<UIPanel>();
				spinnerClipPanel.onClipMove = OnMove;
				
				initialLocalPosition = spinnerClipPanel.transform.localPosition;
				initialClipOffset = spinnerClipPanel.clipOffset;
			}

			numberLabels = GetComponentsInItsOwnChildren<UILabel>( spinnerClipPanel.gameObject ).ToList();
			if (numberLabels.Count < minNumberLabelsCount)
			{
				Debug.LogWarning("the number of labels is less than the required count. this system need more than " + minNumberLabelsCount + " labels as this gameobject's children.");
			}
			
			if( numberLabels.Count > 0 )
			{
				labelHeight = numberLabels[0].height;
				labelWidth = numberLabels[0].width;
				labelFontSize = numberLabels[0].fontSize;
			}
			// Labels are laid out in name order, so child names must sort in the intended
			// top-to-bottom sequence.
			numberLabels.Sort( (a,b) => a.gameObject.name.CompareTo(b.gameObject.name) );
			
			isInitialized = true;
			
			SetupSpinnerParams();
        }

        void SetupSpinnerParams()
        {
			if (!isInitialized) return;

			// A reversed range is swapped rather than rejected; for example, min 5 and max 2
			// become 2 to 5.
			if (minNumber > maxNumber)
			{
				int tmp = minNumber;
				minNumber = maxNumber;
				maxNumber = tmp;
			}

			if( spinnerClipPanel != null ) {
				spinnerClipPanel.transform.localPosition = initialLocalPosition;
				spinnerClipPanel.clipOffset = initialClipOffset;
				Transform panelTransform = spinnerClipPanel.transform;
				// One label height per step. For example, a range of 0 to 5 with 20-unit labels
				// gives a scrollable height of 100.
				float rangeHeight = labelHeight * (maxNumber - minNumber);
				scrollableRect.x = panelTransform.localPosition.x;
				scrollableRect.y = panelTransform.localPosition.y;
				scrollableRect.width = 1f;
				scrollableRect.height = rangeHeight;

				labelsOrigin = initialClipOffset;
			}
			

			for (int i = 0; i < numberLabels.Count; ++i)
			{
				UILabel label = numberLabels[i];
				label.width = labelWidth;
				label.height = labelHeight;
				label.transform.localPosition = GetPosition(number + i, true);
			}

			SetValue (number, true, true);
        }

		void SetValue( int value, bool bForce = false, bool bImmediate = false )
		{
			// Out-of-range requests are clamped, so Increment at max stays at max.
			value = Mathf.Clamp(value, minNumber, maxNumber);

			if (moveTargetNumber != value || bForce)
			{
				moveTargetNumber = value;
				shouldSnap = true;

				if( bImmediate ) {
					AdjustToNumber( moveTargetNumber );
				}
			}
			CheckUpdateNumber();
		}

        int GetValue()
        {
			if (isInitialized)
			{
				// The number is read back from the panel position, so it follows the user's drag
				// even before the snap finishes.
				number = GetNumber( FocusPosition );
			}

			return number;
        }

        public void Increment()
        {
			SetValue(Number + 1);
        }

        public void Decrement()
        {
			SetValue(Number - 1);
        }

        public void SetRange( int inMin, int inMax )
        {
			minNumber = inMin;
			maxNumber = inMax;
			SetupSpinnerParams();
        }

        // Update is called once per frame
        void Update()
        {
			if (!isInitialized) return;
			
            if ( previousNumber != Number)
			{
				previousNumber = Number;
				OnNumberChanged();
			}
			
			// While the user drags or momentum carries the view, only bounds are enforced;
			// snapping waits until the motion stops.
			if (spinner.currentMomentum.magnitude > 0.001f || spinner.isDragging)
			{
				Vector3 dragPosition = FocusPosition;
				if (dragPosition.x < scrollableRect.xMin || dragPosition.x > scrollableRect.xMax ||
				    dragPosition.y < scrollableRect.yMin || dragPosition.y > scrollableRect.yMax)
				{
					spinner.RestrictWithinBounds(true);
				}

				// Wrap labels and rebuild number labels
				WrapContent();
				Rebuild();

				return;
			}

			// Snap
			if (shouldSnap)
			{
				Vector3 current = FocusPosition;
				Vector3 target = GetPosition( moveTargetNumber );

				if (Vector3.SqrMagnitude(target - current) < 0.01f)
				{
					// If close enough, just jump to the target position
					spinner.MoveRelative(target - current);
					shouldSnap = false;
				} else {
					// Spring the panel to the center
					Vector3 delta = target - current;
					// Each frame moves at most snapSpeed*dt, or half the remaining distance, so
					// the approach slows down instead of overshooting.
					spinner.MoveRelative(delta.normalized * Mathf.Min(snapSpeed * Time.deltaTime, delta.magnitude * 0.5f));
				}

				// Wrap labels and rebuild number labels
				WrapContent();
				Rebuild();
			}
		}

        void WrapContent()
        {
			// The labels form a ring. A label more than half the ring height from the panel center
			// jumps by the full ring height, so a few labels can show an unbounded range.
			float halfLabelsHeight = labelHeight * numberLabels.Count * 0.5f;
			
			Rect panelRect = UIMisc.GetRect(spinnerClipPanel,false);
			Vector3 panelCenter = panelRect.center;
			float halfHeight = Mathf.Abs(panelRect.height) * 0.5f;
			
			for (int i = 0; i < numberLabels.Count; ++i)
			{
				UILabel label = numberLabels[i];
				Transform t = label.transform;
				float distance = t.localPosition.y - panelCenter.y;
				bool bWrapped = false;
				
				if (distance < -halfLabelsHeight)
				{
					// All of list
					t.localPosition += new Vector3(0f, halfLabelsHeight * 2f, 0f);
					bWrapped = true;
				}
				else if (distance > halfLabelsHeight)
				{
					// All of list
					t.localPosition -= new Vector3(0f, halfLabelsHeight * 2f, 0f);
					bWrapped = true;
				}
				
				if (bWrapped)
				{
					distance = t.localPosition.y - panelCenter.y;
				}
				
				// A label under the user's finger is never deactivated, so the press is not lost.
				if (!UICamera.IsPressed(t.gameObject))
				{
					bool bVisible = Mathf.Abs(distance) < halfHeight;
					NGUITools.SetActive(t.gameObject, bVisible, false);
				}
			}
		}
		
		public void Rebuild()
		{
			// Update labels
			foreach (UILabel cellLabel in numberLabels)
			{
				int labelNumber = GetNumberFromLabelPos( cellLabel.transform.localPosition, false );
                if (labelNumber >= minNumber && labelNumber <= maxNumber)
                {
                    cellLabel.text = labelNumber.ToString();
                    
                    if( labelNumber == number ) {
					    cellLabel.fontSize = (int)(labelFontSize * focusScale);
				    } else {
					    cellLabel.fontSize = labelFontSize;
				    }
                }
                else
                {
                    // Labels past either end of the range are left blank instead of showing
                    // numbers outside it.
                    cellLabel.text = string.Empty;
                }
			}

            int num_cur = Number;

            if (upButton != null)
            {
                upButton.gameObject.SetActive(num_cur != maxNumber);
            }

            if (downButton != null)
            {
                downButton.gameObject.SetActive(num_cur != minNumber);
            }

			Redraw();
		}

		public void Redraw()
		{
			if (spinnerClipPanel != null) spinnerClipPanel.SetDirty();
			foreach (UILabel label in numberLabels)
			{
				label.SetDirty();
			}

		}
		
		void AdjustToNumber( int targetNumber )
		{
			Vector3 targetPos = GetPosition( targetNumber );
				
			spinner.MoveRelative(targetPos - spinnerClipPanel.transform.localPosition);
			
			WrapContent();
			Rebuild();
		}

        public void OnUpButtonClick()
        {
			Increment();
        }

        public void OnDownButtonClick()
        {
			Decrement();
        }
        /// <summary>
        /// A clip move caused by dragging or momentum retargets the snap to the
        /// nearest whole number.
        /// </summary>
        void OnMove(UIPanel panel)
        {
            if (!spinner.isDragging && spinner.currentMomentum.magnitude <= 0.001f) return;
            moveTargetNumber = GetNumber(FocusPosition);

            shouldSnap = true;
        }
		void OnScrollViewDragFinished()
		{
			moveTargetNumber = GetNumber(FocusPosition);

			shouldSnap = true;
		}
        void CheckUpdateNumber()
        {
			if (previousNumber != Number)
			{
				previousNumber = Number;
				OnNumberChanged();
			}
        }
        void OnNumberChanged()
        {
			EventDelegate.Execute(onNumberChangeEvent);
            if (onNumberChangeAction != null)
            {
                onNumberChangeAction(number);
            }
        }

		Vector3 FocusPosition {
			get {
				return spinnerClipPanel.transform.localPosition;
			}
			set {
				Vector3 before = spinnerClipPanel.transform.localPosition;
				spinnerClipPanel.transform.localPosition = value;

				Vector2 after = spinnerClipPanel.clipOffset;
				// The clip offset is kept opposite to the panel's movement so the visible window
				// stays fixed on screen while the contents scroll.
				after.x = -before.x + scrollableRect.xMin + initialClipOffset.x;
				after.y = -before.y + scrollableRect.yMin + initialClipOffset.y;
				spinnerClipPanel.clipOffset = after;
			}
		}

		/// <summary>
		/// Get the panel position from the corresponding number.
		/// </summary>
		/// <param name="number">Number.</param>
		Vector3 GetPosition(int number, bool bLabel = false)
		{
			float height = (float)labelHeight * (number - minNumber);
			var ret = new Vector3(scrollableRect.xMin, scrollableRect.yMin + height, 0);
			if( bLabel ) { ret = ConvertPanelPosToLabelPos( ret ); }
			return ret;
		}

		/// <summary>
		/// Get the corresponding number of the position.
		/// </summary>
		/// <returns>The number.</returns>
		/// <param name="pos">Position.</param>
		int GetNumber( Vector3 pos, bool bClamp = true )
		{
			float height = pos.y - scrollableRect.yMin;
			// Rounds to the nearest label. For example, with 20-unit labels, a height of 29 gives
			// 1 step and 31 gives 2 steps.
			int nNum = minNumber + Mathf.RoundToInt(height / (float)labelHeight);
			if( bClamp ) { nNum = Mathf.Clamp(nNum, minNumber, maxNumber); }
			return nNum;
		}
		/// <summary>
		/// Get the corresponding number of the label's position.
		/// </summary>
		/// <returns>The number.</returns>
		/// <param name="labelPos">Label Position.</param>
		int GetNumberFromLabelPos( Vector3 labelPos, bool bClamp = true )
		{
			return GetNumber( ConvertLabelPosToPanelPos( labelPos ), bClamp );
		}

		Vector3 ConvertPanelPosToLabelPos(Vector3 panelPos)
		{
			// Label positions mirror panel positions around labelsOrigin. This is its own inverse,
			// so both conversions use the same formula.
			var ret = this.labelsOrigin - panelPos;
			ret.x += scrollableRect.xMin;
			ret.y += scrollableRect.yMin;
			return ret;
		}
		Vector3 ConvertLabelPosToPanelPos( Vector3 labelPos )
		{
			var ret = this.labelsOrigin - labelPos;
			ret.x += scrollableRect.xMin;
			ret.y += scrollableRect.yMin;
			return ret;
		}
    }
}
