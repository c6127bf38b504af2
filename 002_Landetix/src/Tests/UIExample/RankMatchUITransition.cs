/*
 * Plays the rank-match screen's UI transitions by starting named clips on Animation components
 * assigned in the Inspector, then calls the caller's callback once every clip has finished. Each
 * public method only starts a coroutine. Its routine starts clips through PlayAnimation and counts
 * each pending clip in a local waitCount, which the completion lambdas decrement. The routine then
 * polls once per frame until the count is zero and invokes the callback if it is not null. Some
 * transitions nest others (FooterAndTorchIn, AfterFrontEnemy, BGBlurredIn) and count each as one
 * pending item, and a few add fixed WaitForSeconds pauses between phases. The methods keep no
 * state beyond their locals, so ordering between transitions is left to the caller, for example by
 * starting the next one from the previous callback.
 */
using System;

using System.Collections;

using UnityEngine;



namespace Landetix.Tests.UIExample {

  public class RankMatchUITransition : GameBehaviour {

    /// <summary>
    /// Every field is an Animation component reached only through the clip-name strings below, so
    /// each name must match a clip on that component. One component can host several clips:
    /// resourceContainer plays HelpLinkBtnAppear, SikiCounterIn, HeaderResourceIn and others. The
    /// Advance/Standby pairs, such as recoverAdvance and recoverStandby, are separate components
    /// that play clips of the same name.
    /// </summary>
    [SerializeField]

    private Animation headerStatus;

    [SerializeField]

    private Animation footparts;

    [SerializeField]

    private Animation btnDeckChangeContainer;

    [SerializeField]

    private Animation resourceContainer;

    [SerializeField]

    private Animation backupEnemyThumbnail;

    [SerializeField]

    private Animation recoverAdvance;

    [SerializeField]

    private Animation recoverStandby;

    [SerializeField]

    private Animation torchCounterAdvance;

    [SerializeField]

    private Animation torchCounterStandby;

    [SerializeField]

    private Animation torchBGContainerAdvance;

    [SerializeField]

    private Animation taikoUISet;

    [SerializeField]

    private Animation btn;

    [SerializeField]

    private Animation skipBtn;

    [SerializeField]

    private Animation frontEnemyContainer;

    [SerializeField]

    private Animation myUnitsAllSet;

    [SerializeField]

    private Animation mainViewMessage;

    [SerializeField]

    private Animation standbyMessage;

    [SerializeField]

    private Animation myUnitBGink;

    [SerializeField]

    private Animation enemyUnitBGink;

    [SerializeField]

    private Animation enemyUnitsThumbnail;

    [SerializeField]

    private Animation enemyUserInfoContainer;

    [SerializeField]

    private Animation myUnitsThumbnail;

    [SerializeField]

    private Animation vignettingContainer;

    [SerializeField]

    private Animation btnDeck1Container;

    [SerializeField]

    private Animation btnDeck2Container;

    [SerializeField]

    private Animation unitContainer;

    [SerializeField]

    private Animation weatherTimer;

    [SerializeField]

    private Animation openingSet;

    [SerializeField]

    private Animation frameNews;

    [SerializeField]

    private Animation btnClose;

    [SerializeField]

    private Animation stormIconCome;

    [SerializeField]

    private Animation navCharaSetCome;

    [SerializeField]

    private Animation bgBlurredDummy;

    [SerializeField]

    private Animation bgDummy;



    protected void Start() {

    }

    

    /// <summary>
    /// Returns at once; callback runs after the clip has stopped. StartCoroutine runs the routine
    /// up to its first yield before returning, so if the clip is not playing right after Play (no
    /// clip of that name, or a disabled component), callback runs synchronously inside this call.
    /// </summary>
    public void PlayAnimation(Animation animationName, string animationClipName, Action callback) {

      StartCoroutine(PlayAnimationRoutine(animationName, animationClipName, callback));

    }



    /// <summary>
    /// Polls once per frame. The loop ends when the clip stops or the component is disabled, so a
    /// disabled Animation never holds a transition open. A looping clip keeps IsPlaying true, so
    /// its callback waits until something stops it or disables the component. Starting another clip
    /// on the same component with the default Play mode stops this one, and that ends the wait
    /// early.
    /// </summary>
    private IEnumerator PlayAnimationRoutine(Animation animationName, string animationClipName, Action callback) {

      animationName.Play(animationClipName);

      while (animationName.enabled && animationName.IsPlaying(animationClipName)) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }

    

    public void Opening(Action callback) {

      StartCoroutine(OpeningRoutine(callback));

    }



    /// <summary>
    /// With a single clip the counter goes 0, 1, 0. If the clip ends at once, the lambda has
    /// already brought the count back to zero, the loop is skipped and callback runs in the same
    /// frame as the call.
    /// </summary>
    private IEnumerator OpeningRoutine(Action callback) {

      int waitCount = 0;



      {

        // Each block counts its clip before starting it. A completion that fires synchronously
        // inside PlayAnimation then returns the count to its earlier value instead of taking it
        // below that value. The lambdas capture this iterator's local, so decrements from the clip
        // routines are seen by the while loop below.
        waitCount++;

        PlayAnimation(this.openingSet, "OpeningIn", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void OpeningOut(Action callback) {

      StartCoroutine(OpeningOutRoutine(callback));

    }



    /// <summary>
    /// OpeningIn and OpeningOut both play on openingSet. Starting this while OpeningIn is still
    /// playing stops that clip, and the Opening callback fires at that moment.
    /// </summary>
    private IEnumerator OpeningOutRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.openingSet, "OpeningOut", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void EventTopAdvanceIn(Action callback) {

      StartCoroutine(EventTopAdvanceInRoutine(callback));

    }

    

    /// <summary>
    /// Starts four clips and the nested FooterAndTorchIn together, so waitCount reaches 5; the
    /// nested transition counts as one item however many clips it plays. Example: if HeaderIn lasts
    /// 0.5 s and the footer group's longest clip lasts 0.4 s, the callback runs after about 0.6 s,
    /// because the footer group starts only after its own 0.2 s delay.
    /// </summary>
    private IEnumerator EventTopAdvanceInRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.headerStatus, "HeaderIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.resourceContainer, "HelpLinkBtnAppear", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchBGContainerAdvance, "TorchBGIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.taikoUISet, "TaikoUISetIn", () => waitCount--);

      }



      {

        waitCount++;

        FooterAndTorchIn(() => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void FooterAndTorchIn(Action callback) {

      StartCoroutine(FooterAndTorchInRoutine(callback));

    }



    /// <summary>
    /// The 0.2 s pause comes before any clip is counted, so waitCount stays zero during it. Called
    /// on its own, this finishes 0.2 s plus its longest clip after the call.
    /// </summary>
    private IEnumerator FooterAndTorchInRoutine(Action callback) {

      int waitCount = 0;



      yield return new WaitForSeconds(0.2f);



      {

        waitCount++;

        PlayAnimation(this.footparts, "FooterAdvanceIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.recoverAdvance, "TorchUIRecoverIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchCounterAdvance, "TorchCounterIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeckChangeContainer, "BtnDeckChangeIn", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }

    

    public void EventTopAdvanceOut(Action callback) {

      StartCoroutine(EventTopAdvanceOutRoutine(callback));

    }

    

    /// <summary>
    /// Plays the out-clips for the footer, torch, taiko and deck-change parts together with no
    /// delay. headerStatus and resourceContainer are not played here, unlike in
    /// EventTopAdvanceDeckChange, which also plays HeaderOut and HelpLinkBtnOut.
    /// </summary>
    private IEnumerator EventTopAdvanceOutRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.footparts, "FooterAdvanceOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.recoverAdvance, "TorchUIRecoverOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchCounterAdvance, "TorchCounterOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchBGContainerAdvance, "TorchBGOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.taikoUISet, "TaikoUISetOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeckChangeContainer, "BtnDeckChangeOut", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void EventTopAdvanceDeckChange(Action callback) {

      StartCoroutine(EventTopAdvanceDeckChangeRoutine(callback));

    }

    

    /// <summary>
    /// Runs in two phases on one counter. All eight out-clips must finish first; then, after a 0.1
    /// s pause, BGBlurredIn runs as one pending item. The first loop leaves waitCount at zero, so
    /// the second phase counts from zero and the blur never overlaps the out-clips.
    /// </summary>
    private IEnumerator EventTopAdvanceDeckChangeRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.headerStatus, "HeaderOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.footparts, "FooterAdvanceOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.resourceContainer, "HelpLinkBtnOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.recoverAdvance, "TorchUIRecoverOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchCounterAdvance, "TorchCounterOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchBGContainerAdvance, "TorchBGOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.taikoUISet, "TaikoUISetOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeckChangeContainer, "BtnDeckChangeOut", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      yield return new WaitForSeconds(0.1f);



      {

        waitCount++;

        BGBlurredIn(() => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }
    

    public void BGBlurredIn(Action callback) {

      StartCoroutine(BGBlurredInRoutine(callback));

    }

    

    /// <summary>
    /// Also nested by EventTopAdvanceDeckChange and StormCome. StormEnd reverses it by playing
    /// BGBlurredOut directly on the same bgBlurredDummy component.
    /// </summary>
    private IEnumerator BGBlurredInRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.bgBlurredDummy, "BGBlurredIn", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void EventTopIn(Action callback) {

      StartCoroutine(EventTopInRoutine(callback));

    }

    

    /// <summary>
    /// Starts eight clips plus AfterFrontEnemy together, so waitCount reaches 9. AfterFrontEnemy
    /// first waits 0.3 s, so its parts appear 0.3 s after the front enemy and the others begin. The
    /// callback waits for whichever item ends last. btnDeck1Container and btnDeck2Container are
    /// separate components, and each plays its own copy of BtnDeckBlink.
    /// </summary>
    private IEnumerator EventTopInRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.frameNews, "FrameNewsIn", () => waitCount--);

      }

      

      {

        waitCount++;

        PlayAnimation(this.weatherTimer, "WeatherIconIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.resourceContainer, "SikiCounterIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.skipBtn, "BtnSkipIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitsAllSet, "MyUnitsAllSetIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.frontEnemyContainer, "FrontEnemyIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeck1Container, "BtnDeckBlink", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeck2Container, "BtnDeckBlink", () => waitCount--);

      }



      {

        waitCount++;

        AfterFrontEnemy(() => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void AfterFrontEnemy(Action callback) {

      StartCoroutine(AfterFrontEnemyRoutine(callback));

    }



    /// <summary>
    /// As in FooterAndTorchIn, the pause comes before any counting. Called alone, this takes 0.3 s
    /// plus its longest clip.
    /// </summary>
    private IEnumerator AfterFrontEnemyRoutine(Action callback) {

      int waitCount = 0;



      yield return new WaitForSeconds(0.3f);



      {

        waitCount++;

        PlayAnimation(this.btn, "ChooseUnitBtnIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.backupEnemyThumbnail, "BackupEnemyIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.mainViewMessage, "MainViewMessageIn", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void WeatherIconChange(Action callback) {

      StartCoroutine(WeatherIconChangeRoutine(callback));

    }



    /// <summary>
    /// weatherTimer also plays WeatherIconIn and WeatherIconOut. Running this during either of them
    /// stops that clip, which lets the other transition's count drop early.
    /// </summary>
    private IEnumerator WeatherIconChangeRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.weatherTimer, "WeatherIconChange", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void SelectUnit(Action callback) {

      StartCoroutine(SelectUnitRoutine(callback));

    }



    /// <summary>
    /// The resource container plays SikiCounterOut and then HelpLinkBtnOut, because with the
    /// default Play mode a second clip started in the same frame would stop the first.
    /// </summary>
    private IEnumerator SelectUnitRoutine(Action callback) {

      // Eleven items are counted, two of them for resourceContainer. HelpLinkBtnOut starts only
      // when SikiCounterOut ends, so the callback can come no sooner than those two clips' lengths
      // added together. Example: 0.3 s plus 0.4 s gives at least 0.7 s.
      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.frameNews, "FrameNewsOut", () => waitCount--);

      }

      

      {

        waitCount++;

        PlayAnimation(this.weatherTimer, "WeatherIconOut", () => waitCount--);

      }



      {

        // One for each clip: SikiCounterOut, then HelpLinkBtnOut.
        waitCount += 2;

        // The second clip starts from inside the first clip's completion, on a separate coroutine.
        // Because both were counted up front, the outer loop cannot see zero in the frame between
        // the two clips.
        PlayAnimation(this.resourceContainer, "SikiCounterOut", () => {
          waitCount--;
          PlayAnimation(this.resourceContainer, "HelpLinkBtnOut", () => waitCount--);
        });

      }



      {

        waitCount++;

        PlayAnimation(this.btn, "ChooseUnitBtnSelect", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.skipBtn, "BtnSkipOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitsAllSet, "MyUnitsAllSetOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.backupEnemyThumbnail, "BackupEnemyOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.frontEnemyContainer, "FrontEnemyOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.mainViewMessage, "MainViewMessageOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.bgDummy, "BGDummyMove", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }

    

    public void StandbyViewIn(Action callback) {

      StartCoroutine(StandbyViewInRoutine(callback));

    }

    

    /// <summary>
    /// Eleven clips start together. btnDeck1Container switches to BtnDeckSelecting, and that stops
    /// any BtnDeckBlink still playing on it from EventTopIn. standbyMessage plays a clip named
    /// MainViewMessageIn, like mainViewMessage, but it is a separate component.
    /// </summary>
    private IEnumerator StandbyViewInRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.footparts, "FooterStandbyIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitBGink, "MyUnitBGIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUnitBGink, "EnemyUnitBGIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitsThumbnail, "MyUnitsThumbnailIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUnitsThumbnail, "EnemyUnitsThumbnailIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.resourceContainer, "HeaderResourceIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUserInfoContainer, "EnemyUserInfoIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.recoverStandby, "TorchUIRecoverIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchCounterStandby, "TorchCounterIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.standbyMessage, "MainViewMessageIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnDeck1Container, "BtnDeckSelecting", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void UnitChange(Action callback) {

      StartCoroutine(UnitChangeRoutine(callback));

    }



    /// <summary>
    /// Unit1Change and Unit2Change share unitContainer, so starting one while the other plays stops
    /// the first and ends that transition's wait.
    /// </summary>
    private IEnumerator UnitChangeRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.unitContainer, "Unit1Change", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void UnitChange2(Action callback) {

      StartCoroutine(UnitChange2Routine(callback));

    }



    private IEnumerator UnitChange2Routine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.unitContainer, "Unit2Change", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void CharacterBoost(Action callback) {

      StartCoroutine(CharacterBoostRoutine(callback));

    }

    

    /// <summary>
    /// myUnitsThumbnail also plays MyUnitsThumbnailIn and MyUnitsThumbnailOut, so overlapping this
    /// with either of them stops the earlier clip.
    /// </summary>
    private IEnumerator CharacterBoostRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.myUnitsThumbnail, "CharacterBoost", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void StandbyViewOut(Action callback) {

      StartCoroutine(StandbyViewOutRoutine(callback));

    }

    

    /// <summary>
    /// Mirrors StandbyViewIn and also plays HeaderOut and ChooseUnitBtnOut; twelve clips are
    /// counted. btnDeck1Container is not played here.
    /// </summary>
    private IEnumerator StandbyViewOutRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.headerStatus, "HeaderOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.footparts, "FooterStandbyOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitBGink, "MyUnitBGOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUnitBGink, "EnemyUnitBGOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.myUnitsThumbnail, "MyUnitsThumbnailOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUnitsThumbnail, "EnemyUnitsThumbnailOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.resourceContainer, "HeaderResourceOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.enemyUserInfoContainer, "EnemyUserInfoOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.recoverStandby, "TorchUIRecoverOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.torchCounterStandby, "TorchCounterOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.standbyMessage, "MainViewMessageOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btn, "ChooseUnitBtnOut", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void StormCome(Action callback) {

      StartCoroutine(StormComeRoutine(callback));

    }

    

    /// <summary>
    /// Phase one counts three items, one of them the nested BGBlurredIn. Only after all three
    /// finish and a 0.07 s pause does the character cut-in start, so it never plays over an
    /// unfinished blur. Example: clips of 0.3 s and 0.4 s with a 0.5 s blur start the cut-in at
    /// 0.57 s, and the callback follows at 0.57 s plus the cut-in's length.
    /// </summary>
    private IEnumerator StormComeRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.btnClose, "BtnCloseIn", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.stormIconCome, "StormIconIn", () => waitCount--);

      }

      

      {

        waitCount++;

        BGBlurredIn(() => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      yield return new WaitForSeconds(0.07f);



      {

        waitCount++;

        PlayAnimation(this.navCharaSetCome, "StormCharacterCutinIn", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }



    public void StormEnd(Action callback) {

      StartCoroutine(StormEndRoutine(callback));

    }

    

    /// <summary>
    /// Undoes StormCome in a single phase: the cut-in, close button, storm icon and blur all leave
    /// together. The blur clip is played directly rather than through a nested transition.
    /// </summary>
    private IEnumerator StormEndRoutine(Action callback) {

      int waitCount = 0;



      {

        waitCount++;

        PlayAnimation(this.navCharaSetCome, "StormCharacterCutinOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.btnClose, "BtnCloseOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.stormIconCome, "StormIconOut", () => waitCount--);

      }



      {

        waitCount++;

        PlayAnimation(this.bgBlurredDummy, "BGBlurredOut", () => waitCount--);

      }



      while (waitCount > 0) {

        yield return null;

      }



      if (callback != null) {

        callback();

      }

    }

  }

}
