/*
 * Shows battle power as up to three fire objects, a value/max counter and a countdown to the next
 * recovery, refreshed every updateInterval seconds. Activate starts the BattlePowerUpdater
 * coroutine, which waits a frame and then keeps running BattlePowerViewUpdater to read the model
 * and update the gauge, counter and timer; subclasses can override each step. Disabling stops the
 * loop, and re-enabling restarts it with a forced gauge refresh.
 */
using System.Collections;
using Landetix;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
public class UIBattlePower : GameBehaviour
{
	[SerializeField]
	private GameObject leftFire;
	[SerializeField]
	private GameObject centerFire;
	[SerializeField]
	private GameObject rightFire;
	
	[SerializeField]
	protected UILabel counterLabel;
	[SerializeField]
	protected UILabel timerLabel;
	
	/// <summary>
	/// 表示を更新する間隔(秒)。
	/// </summary>
	[SerializeField]
	private float updateInterval = 1.0f;
	
	/// <summary>
	/// Start時に即、表示の更新を開始するか。通常シーンは true。
	/// </summary>
	[SerializeField]
	protected bool activatesOnStart = true;
	
	/// <summary>
	/// -1 forces the next gauge pass to update the fires for any non-negative value.
	/// </summary>
	protected int lastBattlePowerValue = -1;

	public BattlePower BattlePower { get; private set; }
	public GameObject LeftFire { get { return this.leftFire; } }
	public GameObject CenterFire { get { return this.centerFire; } }
	public GameObject RightFire { get { return this.rightFire; } }
	
	public virtual IEnumerator BattlePowerViewUpdater() {
		this.BattlePower = ModelFacade.Get<UserModel>().BattlePower;

		// A missing BattlePower ends only this pass; the loop tries again after the next interval.
		if (this.BattlePower == null) {
			Debug.Log("BattlePower is not found.");
			yield break;
		}

		yield return StartCoroutine(this.BattlePowerGaugeUpdater(this.BattlePower));
		this.UpdateBattlePowerCounter(this.BattlePower);
		this.UpdateBattlePowerTimer(this.BattlePower);
	}

	BattlePower GetBattlePower()
	{
		return ModelFacade.Get<UserModel>().BattlePower;
	}

	protected virtual IEnumerator BattlePowerGaugeUpdater(BattlePower battlePower)
	{
		var currentValue = battlePower.Value;

		if (this.lastBattlePowerValue != currentValue) 
		{
			// Fires light by threshold: a value of 2 shows the left and center fires and hides the
			// right one.
			this.leftFire.SetActive((currentValue >= 1));
			this.centerFire.SetActive((currentValue >= 2));
			this.rightFire.SetActive((currentValue >= 3));
			
		this.lastBattlePowerValue = currentValue;
		}

		yield break;
	}

	protected virtual void UpdateBattlePowerCounter(BattlePower battlePower) {
		if (this.counterLabel == null) return;
		
		this.counterLabel.text = string.Format("{0}/{1}", battlePower.Value, BattlePower.MaxValue);
	}
	
	protected virtual void UpdateBattlePowerTimer(BattlePower battlePower) {
		if (this.timerLabel == null) return;
		
		var totalSeconds = battlePower.TimeToNextReocover;

		// A negative time leaves the timer label blank.
		if (totalSeconds < 0)
		{
			this.timerLabel.text = string.Empty;
			return;
		}

		var moduloSeconds = totalSeconds % 60;
		var minutes = totalSeconds / 60;
		this.timerLabel.text = string.Format("あと {0:00}:{1:00}", minutes, moduloSeconds);
	}
	
	protected virtual void Start()
	{
		leftFire.SetActive(false);
		centerFire.SetActive(false);
		rightFire.SetActive(false);
	
		if (this.activatesOnStart)
		{
			this.Activate();
		}
	}

	public void Activate()
	{
	 	this.OnActivate();
		// Started by name so that Inactivate can stop it with the same string; renaming the method
		// breaks both calls.
		StartCoroutine("BattlePowerUpdater");
		this.isActivated = true;
	}
	protected virtual void OnActivate()
	{
	}
	
	public void Inactivate()
	{
		StopCoroutine("BattlePowerUpdater");
	}
	
	protected IEnumerator BattlePowerUpdater() {
		yield return null; // OIが間に合わないことがあるのでフレーム待ち。
		while (true) {
			yield return StartCoroutine(this.BattlePowerViewUpdater());
			yield return new WaitForSeconds(this.updateInterval);
		}
	}

	bool isActivated;

	void OnDisable()
	{
		if (this.isActivated)
			this.Inactivate();
	}
	
	void OnEnable()
	{
		// On the first enable OnEnable runs before Start, while isActivated is still false, so it
		// only reactivates after an earlier Activate.
		if (this.isActivated) 
		{
			this.lastBattlePowerValue = -1;
			this.Activate();
		}
	}

}
}
