/*
 * Bundles the options for opening the deck organise scene. The inner scene, Select or Swap, is
 * required. Every other value is optional and defaults to null, or to false for IsSpecialOrganize.
 * All values are set once in the constructor and have private setters. The event ID list, callback
 * and restriction are stored as the references passed in, so callers share them with the scene.
 */
using System;
using System.Collections.Generic;
using Landetix.Model.DeckOrganize;
using UnityEngine;

namespace Landetix.Model.SceneParameter
{
    public class DeckOrganizeSceneParameter : SceneParameterBase
    {
        public enum InnerSceneType
        {
            Select,
            Swap,
        }

        /// <summary>
        /// The nullable deck, unit and slot IDs and the start position keep "not given" distinct
        /// from 0 or a zero vector.
        /// </summary>
        public DeckOrganizeSceneParameter(
            InnerSceneType innerScene,
            byte? deckID = null,
            byte? unitID = null,
            byte? slotID = null,
            Vector3? worldUnitStartPosition = null,
            IList<Int32> eventIds = null,
            bool isSpecialOrganize = false,
            Action backButtonCallback = null,
            IDeckOrganizeRestriction deckOrganizeRestriction = null)
        {
            InnerScene = innerScene;
            DeckID = deckID;
            UnitID = unitID;
            SlotID = slotID;
            WorldUnitStartPosition = worldUnitStartPosition;
            EventIds = eventIds;
            BackButtonCallback = backButtonCallback;
            IsSpecialOrganize = isSpecialOrganize;
            DeckOrganizeRestriction = deckOrganizeRestriction;
        }

        public InnerSceneType InnerScene { get; private set; }
        public byte? DeckID { get; private set; }
        public byte? UnitID { get; private set; }
        public byte? SlotID { get; private set; }
        public Vector3? WorldUnitStartPosition { get; private set; }
        public IList<Int32> EventIds { get; private set; }
        public Action BackButtonCallback { get; private set; }
        public bool IsSpecialOrganize { get; private set; }
        public IDeckOrganizeRestriction DeckOrganizeRestriction { get; private set; }
    }
}
