using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using SpecialFeatureUserDeckCharacterController = Landetix.GameComponent.Deck.Controller.SpecialFeatureUserDeckCharacterController;
using Landetix.GameComponent.DeckOrganize.Controller;
using Landetix.Model.Character;
using Landetix.Model.Deck;
using Landetix.Model.DeckOrganize.AutoOrganize;
using Landetix.Model.DeckOrganize.InnerScene;
using TeldaRel;
using TeldaRel.Transaction;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The deck editor: its swap screen opened on the player's deck, a swap there, and the save of the swapped unit.
    [Collection("Engine loop")]
    public class DeckEditorJobTests
    {
        // The screen's prefabs are art: blanks filled as the engine stand-in fills a loaded scene's fields.
        internal static readonly MethodInfo FillBlanks = typeof(Application).GetMethod("FillBlanks", BindingFlags.NonPublic | BindingFlags.Static);

        private static void Set(object target, params object[] pairs)
        {
            for (int i = 0; i < pairs.Length; i += 2)
            {
                var type = target.GetType();
                FieldInfo field = null;
                for (; field == null; type = type.BaseType) field = type.GetField((string)pairs[i], BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                field.SetValue(target, pairs[i + 1]);
            }
        }

        internal static T Blank<T>(string name, params object[] fields) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.AddComponent<UIWidget>();
            var component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Set(component, fields);
            FillBlanks.Invoke(null, new object[] { component, new List<Component>() });
            go.SetActive(true);
            return component;
        }

        private static GameObject Animated(string name)
        {
            var sprite = Blank<UISprite>(name);
            sprite.gameObject.AddComponent<Animation>();
            sprite.gameObject.AddComponent<AnimatedColor>();
            return sprite.gameObject;
        }

        private static ArrayList Rows(params Hashtable[] rows) => new ArrayList(rows);

        // The player holds the shipped characters 10200022, 10100116 and 10100202 as characters 1, 2 and 3; deck 1's unit 1 has character 1 in its leader slot,
        // every other slot of the decks is empty.
        private static ModelJobTests.Heap PlayersDeck()
        {
            var slots = new ArrayList();
            foreach (byte deck in DeckConst.normalDeckIds)
                for (int unit = 1; unit <= 2; unit++)
                    for (int slot = 1; slot <= 5; slot++)
                        slots.Add(ModelJobTests.Row("id", slots.Count + 1, "deck_id", deck, "unit_id", unit, "slot_id", slot, "user_character_id", slots.Count == 0 ? 1 : 0));
            return new ModelJobTests.Heap(new UserCharacterData(Rows(ModelJobTests.Row("id", 1, "character_id", 10200022), ModelJobTests.Row("id", 2, "character_id", 10100116),
                ModelJobTests.Row("id", 3, "character_id", 10100202))), new UserDeckCharacterData(slots));
        }

        // The swap screen as DeckOrganizeRoot makes it (SwapScene on the screen's controller), built from the held characters.
        private static SwapScene SwapScreen(IList<ISpecialFeatureUserCharacter> held)
        {
            var star = Blank<UIWidget>("Star").gameObject;
            var slot = Blank<SpecialFeatureUserDeckCharacterController>("Slot", "rarityStarPrefab", star);
            slot.gameObject.AddComponent<UIMultipleEventDragScrollView>();
            var unit = Blank<UnitController>("Unit", "deckCharaPrefab", slot.gameObject, "deckLeaderCharaPrefab", slot.gameObject, "selectedFrameSprite", Blank<UIWidget>("Frame").gameObject);
            var card = Blank<ListSpecialFeatureCharacterController>("Card", "attributeMarkSprite", Animated("Attribute").GetComponent<UISprite>(),
                "rarityStarPrefab", star);
            var panel = Blank<UIPanel>("List");
            panel.baseClipRegion = new Vector4(0, 0, 400, 400);
            var grid = Blank<UIScrollableGrid>("Grid", "uiPanel", panel, "contentPrefab", card.gameObject, "cellWidth", 100, "cellHeight", 100);
            var widgets = new GameObject("Widgets");
            var controls = new GameObject("Controller");
            controls.transform.SetParent(widgets.transform, false);
            Blank<UIButton>("FocusButton").transform.SetParent(controls.transform, false);
            var screen = Blank<DeckCharacterSwapController>("DeckCharacterSwap", "unitGameObject", unit.gameObject, "uiScrollableGrid", grid, "widgets", widgets,
                "removeCharaPrefab", Blank<RemoveCharacterController>("Remove").gameObject, "sortTypeButton", Blank<UIButton>("Sort").gameObject,
                "panelsUnderControl", new UIPanel[0]);
            unit.transform.SetParent(screen.transform, false);
            panel.transform.SetParent(screen.transform, false);
            grid.transform.SetParent(panel.transform, false);
            // The characters' deck images are art: blank textures in the screen's cache.
            var cache = new ResourceCache();
            foreach (var character in held)
                foreach (string image in new[] { Landetix.Library.Resource.Path.Character.DeckMain(character.CharacterID), Landetix.Library.Resource.Path.Character.DeckMainMask(character.CharacterID) })
                    cache.SetResouce(image, new Texture2D(1, 1));
            var scene = new SwapScene(new GameObject("UIRoot"), screen.gameObject, cache, new Landetix.Model.Animation.TimeLine());
            var init = scene.GetInitializer(held, 30, c => true, null);
            while (init.MoveNext()) { }
            return scene;
        }

        // Opens the editor directly on deck 1's unit 1, the given slot selected, as DeckOrganizeRoot does from its scene parameter.
        private static DeckCharacterSwapController Open(IDictionary<byte, SpecialFeatureUserDeckModel> decks, byte slotID = 1)
        {
            var scene = SwapScreen(new List<ISpecialFeatureUserCharacter>(new SpecialFeatureUserCharacterBuilder().BuildAllAllowedInDeckByEventIds(null)));
            var deck = new TmpSpecialFeatureUserDeckBuilder().BuildBySpecialFeatureDeckModel(decks[1]);
            scene.SetSceneParams(deck, deck.GetDeckUnit(1), Vector3.zero, slotID);
            var open = scene.GetOpener(null);
            while (open.MoveNext()) { }
            PlayerLoop.Run(5);
            return scene.DeckCharacterSwapController;
        }

        private static List<ListSpecialFeatureCharacterController> Cards(DeckCharacterSwapController screen)
        {
            return screen.GetComponentsInChildren<ListSpecialFeatureCharacterController>().Where(c => c.SpecialFeatureUserCharacter != null).ToList();
        }

        // Character 3 for the selected slot: where it holds character 1 the screen asks to confirm the swap, and the confirm hands it back.
        private static void SwapInCharacter3(DeckCharacterSwapController screen)
        {
            screen.SwapConfirmRequested += (request, done) => done(request.Candidates[request.DefaultCandidateIndex]);
            screen.VoiceRequested += (characterID, motion, done) => done();
            Cards(screen).Single(c => c.SpecialFeatureUserCharacter.InstanceID == 3).OnTap();
            screen.OnSwapButtonTapped();
        }

        [Fact]
        public void TheDeckEditorOpensOnThePlayersDeckListsEachHeldCharacterOnceAndSwapsAUnitsCharacter()
        {
            PlayerLoop.Reset();
            using (TutorialJobTests.NewPlayer())
            using (PlayersDeck())
            {
                var screen = Open(new SpecialFeatureUserDeckModelBuilder().BuildNormalByEventIds(null));

                Assert.Equal(1, screen.DeckModel.DeckID);
                Assert.Equal(new uint[] { 1, 2, 3 }, screen.GetSortedCharacters().Select(c => c.InstanceID).OrderBy(id => id));
                var cards = Cards(screen);
                Assert.Equal(new uint[] { 1, 2, 3 }, cards.Select(c => c.SpecialFeatureUserCharacter.InstanceID).OrderBy(id => id));
                Assert.Equal((byte?)1, cards.Single(c => c.SpecialFeatureUserCharacter.InstanceID == 1).UnitID);

                SwapInCharacter3(screen);

                var unit = screen.DeckModel.GetDeckUnit(1);
                Assert.Equal(3u, unit.GetCharacter(1).InstanceID);
                Assert.Null(unit.GetCharacter(2));
                Assert.Equal(DeckCharacterSwapController.State.CharacterNotSelected, screen.InnerState);
            }
        }

        // Setting a slot changes the deck's slot row in place; the save finds it and sends it.
        [Fact]
        public void TwoCharactersPutInOneUnitAreSavedAndComeBackAtAFreshLoad()
        {
            using (TutorialJobTests.NewPlayer())
            using (PlayersDeck())
            {
                // Character 3 (of another job than character 1) goes into the unit's empty second slot.
                var decks = new SpecialFeatureUserDeckModelBuilder().BuildNormalByEventIds(null);
                var screen = Open(decks, 2);
                SwapInCharacter3(screen);

                // The done button's save, as DeckOrganizeRoot.DoneSwapScene makes it.
                var edited = (TmpSpecialFeatureUserDeckModel)screen.DeckModel;
                edited.ValidateDuplicatedCharacter();
                edited.CopyTo(decks[1]);
                ITransactionRequest save = HeapManager.UpdateDirtyDao(false, null, true);
                for (int frame = 0; frame < 20 && !save.IsDone; frame++) PlayerLoop.Step();
                Assert.True(save.IsSuccess);

                string rows = typeof(UserDeckCharacterData).ToString();
                HeapManager.Remove(rows);
                IJob load = HeapManager.CreateLoadPlayerDataJob(new[] { rows }, "LoadPlayerDao", e => Assert.Fail(e.ToString()));
                JobManager.Run(load);
                for (int frame = 0; frame < 20 && !load.IsDone; frame++) PlayerLoop.Step();

                var unit = new SpecialFeatureUserDeckModelBuilder().BuildNormalByEventIds(null)[1].GetDeckUnit(1);
                Assert.Equal(1u, unit.GetCharacter(1).InstanceID);
                Assert.Equal(3u, unit.GetCharacter(2).InstanceID);
            }
        }

        // The auto-organize screen's deck (two units, as AutoOrganizeScene builds it) under a unit cost of 1, with the three
        // held characters of cost 1: once a character is placed the next fits no more, and the organize still comes to an end.
        [Fact]
        public void AutoOrganizeEndsWhenTheNextCharacterNoLongerFitsUnderTheUnitCost()
        {
            using (TutorialJobTests.NewPlayer())
            using (PlayersDeck())
            {
                var held = new List<ISpecialFeatureUserCharacter>(new SpecialFeatureUserCharacterBuilder().BuildAllAllowedInDeckByEventIds(null));
                var deck = new TmpSpecialFeatureUserDeckBuilder().Build(1, 2, 5);
                IEnumerator organize = new UnitAndAttributeBased().AutoOrganize(deck, held, 1);
                int steps = 0;
                while (steps < 100 && organize.MoveNext()) steps++;

                Assert.True(steps < 100);
                Assert.All(deck.DeckUnits, unit => Assert.True(unit.TotalCost <= 1));
            }
        }
    }
}
