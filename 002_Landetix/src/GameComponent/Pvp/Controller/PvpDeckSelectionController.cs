/*
 * Runs the PvP deck selection screen: a deck carousel from
 * SimpleSpecialFeatureDeckSelectController, with header, footer, background and buttons that
 * animate in and out together. InitializeRoutine must finish before use; it stores the deck map
 * and attaches the carousel events. Taps and carousel requests are forwarded to the nearest parent
 * IPvpBehaviour as deck selection, cancel, deck organize or character detail calls, each dropped
 * when no such parent exists. The deck select button's collider is off while the carousel moves
 * and back on when it snaps, so a select tap reads CurrentDeckID only after the carousel has
 * settled.
 */
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpDeckSelectionController : GameBehaviour, IBackKeyAcceptable
    {
        [SerializeField]
        private UILabel titleLabel;
        [SerializeField]
        private SimpleSpecialFeatureDeckSelectController simpleDeckSelectController;
        [SerializeField]
        private GameObject header;
        [SerializeField]
        private GameObject footer;
        [SerializeField]
        private GameObject background;
        [SerializeField]
        private GameObject decks;
        [SerializeField]
        private GameObject deckOrganizeButton;
        [SerializeField]
        private UIButton deckSelectButton;
        [SerializeField]
        private DeckNameController deckNameController;

        /// <summary>
        /// Keyed by deck ID; OnSnappedToDeck looks names up here, and an ID missing from the map
        /// throws KeyNotFoundException.
        /// </summary>
        private IDictionary<byte, SpecialFeatureUserDeckModel> deckMap;

        /// <summary>
        /// Builds a page per deck of deckMap, greys out the units the verifier leaves unused and
        /// hooks the carousel's events to the handlers below.
        /// </summary>
        public IEnumerator InitializeRoutine(IDictionary<byte, SpecialFeatureUserDeckModel> deckMap, PvpDeckVerifier deckVerifier)
        {
            this.deckMap = deckMap;
            // Handlers are added with += and never removed, so running InitializeRoutine twice on
            // one instance makes each event call its handler twice.
            this.simpleDeckSelectController.SnappedToDeck += this.OnSnappedToDeck;
            this.simpleDeckSelectController.SwipeStarted += this.OnDeckSwipeStarted;
            this.simpleDeckSelectController.FlickSnapStarted += this.OnDeckFlickSnapStarted;
            this.simpleDeckSelectController.CharacterDetailRequested += this.OnCharacterDetailRequested;
            // The carousel finishes building its pages before units are marked, since
            // SetDeckUnitDisabled addresses them by deck and unit ID.
            yield return base.StartCoroutine(this.simpleDeckSelectController.GetInitializer(TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache, deckMap, null, null));
            foreach (SpecialFeatureUserDeckModel deck in deckMap.Values)
            {
                foreach (var deckUnit in deck.DeckUnits)
                {
                    // A unit is disabled exactly when the verifier reports it as unused.
                    this.simpleDeckSelectController.SetDeckUnitDisabled(deck.DeckID, deckUnit.UnitID, !deckVerifier.IsUnitUsed(deckUnit));
                }
            }
        }

        /// <summary>
        /// Passes straight through to the carousel with the same arguments.
        /// </summary>
        public void SnapToDeckID(byte deckID, bool immediately = false, Action callback = null)
        {
            this.simpleDeckSelectController.SnapToDeckID(deckID, immediately, callback);
        }

        public void Show(Action callback = null)
        {
            base.StartCoroutine(this.ShowRoutine(callback));
        }

        public void Hide(Action callback = null)
        {
            base.StartCoroutine(this.HideRoutine(callback));
        }

        /// <summary>
        /// Same effect as Back: both cancel deck selection on the parent behaviour.
        /// </summary>
        public void OnBackButtonTapped()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            pvpBehaviour.CancelDeckSelection();
        }

        public void OnDeckSelectButtonTapped()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            byte deckID = this.simpleDeckSelectController.CurrentDeckID;
            pvpBehaviour.DeckSelected(deckID);
        }

        public void OnDeckOrganizeButtonTapped()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            byte deckID = this.simpleDeckSelectController.CurrentDeckID;
            pvpBehaviour.TransitToDeckOrganize(deckID);
        }

        public void Back()
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            pvpBehaviour.CancelDeckSelection();
        }

        /// <summary>
        /// Plays all five IN clips forward from the start, shows the screen via ShowByZ(0) and
        /// calls back once every clip stops. Each of the five objects needs an Animation component
        /// holding its named clip.
        /// </summary>
        private IEnumerator ShowRoutine(Action callback)
        {
            this.PlayStraight(this.header, "HeadIN");
            this.PlayStraight(this.footer, "FootIN");
            this.PlayStraight(this.background, "BackgroundIN");
            this.PlayStraight(this.decks, "DecksIN");
            this.PlayStraight(this.deckOrganizeButton, "DeckOrganizeButtonIN");
            base.gameObject.ShowByZ(0f);
            // Waits for the longest of the five clips; a clip that is not playing counts as
            // finished.
            while (this.header.GetComponent<Animation>().IsPlaying("HeadIN") || this.footer.GetComponent<Animation>().IsPlaying("FootIN") || this.background.GetComponent<Animation>().IsPlaying("BackgroundIN") || this.decks.GetComponent<Animation>().IsPlaying("DecksIN") || this.deckOrganizeButton.GetComponent<Animation>().IsPlaying("DeckOrganizeButtonIN"))
            {
                yield return null;
            }
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Reuses the IN clips played backwards; HideByZ(-10000) runs only after all five stop, so
        /// the outgoing animation stays on screen until then.
        /// </summary>
        private IEnumerator HideRoutine(Action callback)
        {
            this.PlayReversed(this.header, "HeadIN");
            this.PlayReversed(this.footer, "FootIN");
            this.PlayReversed(this.background, "BackgroundIN");
            this.PlayReversed(this.decks, "DecksIN");
            this.PlayReversed(this.deckOrganizeButton, "DeckOrganizeButtonIN");
            while (this.header.GetComponent<Animation>().IsPlaying("HeadIN") || this.footer.GetComponent<Animation>().IsPlaying("FootIN") || this.background.GetComponent<Animation>().IsPlaying("BackgroundIN") || this.decks.GetComponent<Animation>().IsPlaying("DecksIN") || this.deckOrganizeButton.GetComponent<Animation>().IsPlaying("DeckOrganizeButtonIN"))
            {
                yield return null;
            }
            base.gameObject.HideByZ(-10000f);
            if (callback != null)
            {
                callback();
            }
            yield break;
        }

        /// <summary>
        /// Resets speed and time before Play so a clip left midway or reversed by PlayReversed
        /// starts again from 0 going forwards.
        /// </summary>
        private void PlayStraight(GameObject go, string clipName)
        {
            go.GetComponent<Animation>()[clipName].speed = 1f;
            go.GetComponent<Animation>()[clipName].time = 0f;
            go.GetComponent<Animation>().Play(clipName);
        }

        /// <summary>
        /// Speed -1 from time 1 plays the clip backwards from the one-second mark toward 0.
        /// </summary>
        private void PlayReversed(GameObject go, string clipName)
        {
            go.GetComponent<Animation>()[clipName].speed = -1f;
            go.GetComponent<Animation>()[clipName].time = 1f;
            go.GetComponent<Animation>().Play(clipName);
        }

        private void OnCharacterDetailRequested(ISpecialFeatureUserCharacter userCharacter)
        {
            IPvpBehaviour pvpBehaviour = base.gameObject.GetComponentInParent(typeof(IPvpBehaviour)) as IPvpBehaviour;
            if (pvpBehaviour == null)
            {
                return;
            }
            pvpBehaviour.ShowCharacterDetail(userCharacter);
        }

        /// <summary>
        /// Re-enables tapping once the carousel settles and shows the snapped deck's name.
        /// </summary>
        private void OnSnappedToDeck(byte deckID)
        {
            this.deckSelectButton.GetComponent<Collider>().enabled = true;
            this.deckNameController.DeckName = this.deckMap[deckID].Name;
        }

        /// <summary>
        /// Swipe and flick both turn the select button's collider off until the next snap.
        /// </summary>
        private void OnDeckSwipeStarted()
        {
            this.deckSelectButton.GetComponent<Collider>().enabled = false;
        }

        private void OnDeckFlickSnapStarted()
        {
            this.deckSelectButton.GetComponent<Collider>().enabled = false;
        }
    }
}
