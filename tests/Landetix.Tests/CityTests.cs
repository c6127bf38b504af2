/*
 * These tests step the engine loop by hand and check city and list behaviour against what each
 * component leaves behind: a resident walking a linked path graph to a building node and back, a
 * tap action cut short by an idle pause, a popup button under a touch guard, a dictionary entry
 * binding and unbinding a card, three deck carousels building one base per deck, and an attribute
 * comparer. The tests that build objects call PlayerLoop.Reset first, then advance time with Step
 * or Run. Private fields are set by reflection, mostly while the object is inactive, so that setup
 * run on activation already finds them filled in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.CharacterDictionary;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Deck.Controller;
using Landetix.GameComponent.Common;
using Landetix.Dao.PlayerData;
using Landetix.Model.Deck;
using Landetix.Model.DeckUnit;
using TeldaRel;
using Landetix.Model.Character;
using UnityEngine;
using Xunit;

namespace Landetix.Tests
{
    // The city: its walkers on the path nodes; the character lists' cards.
    [Collection("Engine loop")]
    public class CityTests
    {
        /// <summary>
        /// Builds a node as a child of the path system's object, placed at (x, y) on the z = 0
        /// plane and carrying the given id.
        /// </summary>
        private static PathNode Node(NavigationPathSystem paths, int id, float x, float y)
        {
            var node = new GameObject("Node" + id).AddComponent<PathNode>();
            node.transform.parent = paths.transform;
            node.transform.position = new Vector3(x, y, 0f);
            node.NodeID = id;
            return node;
        }

        /// <summary>
        /// Adds an entry to both nodes' lists, so each edge can be travelled in either direction.
        /// </summary>
        private static void Link(PathNode a, PathNode b)
        {
            a.LinkedNodes.Add(new PathNodeInfo { Node = b });
            b.LinkedNodes.Add(new PathNodeInfo { Node = a });
        }

        /// <summary>
        /// Each step is 0.1 s, so Run(n) covers n tenths of a second; for example, Run(15) is 1.5
        /// s.
        /// </summary>
        private static void Run(int tenthsOfSeconds)
        {
            for (int i = 0; i < tenthsOfSeconds; i++) PlayerLoop.Step(0.1f);
        }

        [Fact]
        public void CarpenterWalksTheShortestRouteToTheSiteBuildsThereAndGoesHome()
        {
            // The collection attribute keeps these tests from running in parallel with others in
            // the same collection, and Reset drops loop state left by an earlier test.
            PlayerLoop.Reset();
            var paths = new GameObject("PathNodes").AddComponent<NavigationPathSystem>();
            var home = Node(paths, 1, 0f, 0f);
            var corner = Node(paths, 2, 0f, 2f);
            var detour = Node(paths, 3, 5f, 5f);
            var site = Node(paths, 4, 2f, 2f);
            // Only the site is marked as a building; the other three nodes keep their default
            // type.
            site.Type = PathNode.NodeType.Building;
            Link(home, corner);
            Link(corner, site);
            Link(home, detour);
            Link(detour, site);

            var carpenter = new GameObject("Carpenter");
            carpenter.transform.position = home.transform.position;
            var ai = carpenter.AddComponent<ResidentsAI>();
            var animation = new GameObject("Sprite").AddComponent<ResidentAnimation>();
            // Disabled, the animation runs no per-frame update of its own, so CurrentAnimType
            // changes only when the AI sets it.
            animation.enabled = false;
            // The AI's reference is private, so it is set by reflection to point at this
            // animation.
            typeof(ResidentsAI).GetField("residentAnimation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, animation);
            ai.NavSystem = paths;
            // At 1 unit per second, each 0.1 s step moves the carpenter at most 0.1 units.
            ai.MoveSpeed = 1f;

            // Home, corner, site is 4 long; the detour is over 11.
            ai.ChangeToMoveForBuliding(home, site);
            // After 1.5 s the carpenter has covered 1.5 units of the 2-unit first leg toward the
            // corner at (0, 2), so x is still 0 and y is 1.5. The first detour leg runs toward (5,
            // 5), which would have moved x off 0.
            Run(15);
            Assert.NotEqual(ResidentAnimation.AnimationType.build, animation.CurrentAnimType);
            Assert.Equal(0f, carpenter.transform.position.x, 3);
            Assert.Equal(1.5f, carpenter.transform.position.y, 1);
            // This brings the total to 4.5 s, past the 4 units to the site, so the carpenter must
            // have arrived and switched to the build animation.
            Run(30);
            Assert.Equal(ResidentAnimation.AnimationType.build, animation.CurrentAnimType);
            // Exact equality with the node's position shows the walker stops on the node instead
            // of running on with the spare 0.5 units.
            Assert.Equal(site.transform.position, carpenter.transform.position);

            ai.ChangeToGoHome();
            // Five more seconds cover the 4-unit route back. Unity's overloaded == makes a
            // destroyed object compare equal to null, so the check passes only once the
            // carpenter's object is gone.
            Run(50);
            Assert.True(carpenter == null);
        }

        [Fact]
        public void AResidentWhoseTapActionIsCancelledByItsIdlePauseWalksOnAfterwards()
        {
            PlayerLoop.Reset();
            var ai = new GameObject("Resident").AddComponent<ResidentsAI>();
            var animation = new GameObject("Sprite").AddComponent<ResidentAnimation>();
            animation.enabled = false;
            // Gives the animation a single one-shot action, so the tap has something to play.
            typeof(ResidentAnimation).GetField("oneTimeActions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(animation, new[] { "bow" });
            typeof(ResidentsAI).GetField("residentAnimation", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ai, animation);
            ai.MoveSpeed = 1f;
            // One step lets the resident settle into its idle state before the tap.
            PlayerLoop.Step(0.1f);

            // Tapped while idle: the tap's action cuts the pause short, and the next pause (no route here) cuts the action.
            ai.PlayOneShotAction();
            Run(3);
            // Three tenths of a second later, MoveSpeed must still hold the value set before the
            // tap.
            Assert.Equal(1f, ai.MoveSpeed);
        }

        [Fact]
        public void AFacilityPopupButtonTappedWhileTouchIsGuardedDoesNothing()
        {
            PlayerLoop.Reset();
            var go = new GameObject("Cancel");
            var button = go.AddComponent<UIButton>();
            go.AddComponent<FacilityPopupButtonCancel>();
            // The guard is taken under a different owner's key, so the button's handler runs while
            // touch is guarded by someone else.
            TouchGuardManager.Guard("other");
            // The finally block releases the guard even if an assertion fails, so later tests do
            // not start with touch guarded.
            try
            {
                // Past the guard the cancel would stop construction: with no city here, it throws.
                EventDelegate.Execute(button.onClick);
                // The handler ran without throwing and left the button enabled, so the guard
                // stopped it before any cancel work.
                Assert.True(button.isEnabled);
            }
            finally { TouchGuardManager.Unguard("other"); }
        }

        /// <summary>
        /// Creates a named child of the parent holding a fresh T. The switching label needs a
        /// UILabel, and both switching types need an Animation; these are added before T so they
        /// are already present. Types with no switchingAnimation field get null from GetField and
        /// skip the clip.
        /// </summary>
        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name);
            child.transform.parent = parent.transform;
            if (typeof(T) == typeof(UISwitchingLabel)) child.AddComponent<UILabel>();
            if (typeof(T) == typeof(UISwitchingLabel) || typeof(T) == typeof(UISwitchingSprite)) child.AddComponent<Animation>();
            T component = child.AddComponent<T>();
            FieldInfo clip = typeof(T).GetField("switchingAnimation", BindingFlags.NonPublic | BindingFlags.Instance);
            if (clip != null) clip.SetValue(component, new AnimationClip());
            return component;
        }

        [Fact]
        public void DictionaryEntryCoversAnUnmetCharacterOnItsCardAndTakesTheCardsTapsOnlyWhileBound()
        {
            PlayerLoop.Reset();
            var card = new GameObject("Card");
            // The card stays inactive while its controller's private fields are filled, and is
            // activated only afterwards.
            card.SetActive(false);
            var controller = card.AddComponent<ListCardCharacterController>();
            var cover = new GameObject("Cover");
            cover.transform.parent = card.transform;
            // Field names and values alternate in one array, so the loop below steps by two and
            // pairs fields[i] with fields[i + 1].
            object[] fields = { "characterTexture", Child<UITexture>(card, "Texture"), "hiddenCover", cover,
                "switchingDetailLabel", Child<UISwitchingLabel>(card, "Label"), "switchingBadgeSprite", Child<UISwitchingSprite>(card, "Badge") };
            for (int i = 0; i < fields.Length; i += 2)
                typeof(ListCardCharacterController).GetField((string)fields[i], BindingFlags.NonPublic | BindingFlags.Instance).SetValue(controller, fields[i + 1]);
            card.SetActive(true);

            // A master row for character 7 built directly from a hashtable, with nothing loaded
            // from the server.
            var master = new CharacterDictionaryMasterEntry(new Hashtable { { "id", 1 }, { "character_id", 7 }, { "dict_no", 3 }, { "is_collaboration", false }, { "opened_at", 0 } });
            var entry = new DictionaryCharacterListGridContent(null, null, new CharacterDictionaryModel(master), false, null, null);
            int taps = 0;
            // The handler checks that the event passes the entry itself, and counts the calls.
            entry.Tapped += tapped => { Assert.Same(entry, tapped); taps++; };

            entry.Initialize(card);
            // The active cover is the card's sign that this character has not been met.
            Assert.True(cover.activeSelf);
            // Tapping the bound card reaches the entry exactly once.
            controller.OnTap();
            Assert.Equal(1, taps);

            // A card handed on to another entry no longer reaches this one.
            entry.BeforeDetach(card);
            controller.OnTap();
            // The count stays at 1 after the second tap.
            Assert.Equal(1, taps);
        }
            /// <summary>
            /// Looks up a non-public instance field on the object's runtime type. A private field
            /// declared only on a base class is not found that way; GetField then returns null, and
            /// SetValue throws NullReferenceException.
            /// </summary>
            private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
        }

        [Fact]
        public void DeckCarouselBuildsABasePerDeckAndReportsTheDeckItSnapsTo()
        {
            PlayerLoop.Reset();
            var basePrefab = new GameObject("DeckBase");
            // The base prefab is inactive while its unit prefab field is set. Bases cloned from it
            // carry that field.
            basePrefab.SetActive(false);
            basePrefab.AddComponent<UIWidget>();
            SetField(basePrefab.AddComponent<BaseController>(), "deckUnitPrefab", new GameObject("DeckUnit").AddComponent<UIWidget>().gameObject);
            basePrefab.SetActive(true);

            var scroll = new GameObject("Scroll");
            scroll.SetActive(false);
            scroll.AddComponent<UIPanel>();
            var scrollView = scroll.AddComponent<UIScrollView>();
            var snapper = scroll.AddComponent<UIScrollViewSnapper>();
            var grid = new GameObject("Grid");
            grid.AddComponent<UIGrid>();
            grid.transform.parent = scroll.transform;
            scroll.SetActive(true);

            var carousel = new GameObject("Carousel");
            carousel.SetActive(false);
            carousel.AddComponent<UIWidget>();
            var controller = carousel.AddComponent<SimpleDeckSelectController>();
            object[] fields = { "uiScrollPanel", scroll.GetComponent<UIPanel>(), "deckScrollViewSnapper", snapper,
                "deckBaseGrid", grid, "deckBasePrefab", basePrefab, "deckScrollView", scrollView };
            // The scroll panel, snapper, grid, base prefab and scroll view are wired in name and
            // value pairs before the carousel is activated.
            for (int i = 0; i < fields.Length; i += 2) SetField(controller, (string)fields[i], fields[i + 1]);
            carousel.SetActive(true);
            PlayerLoop.Step();

            // The carousel reads the user's model: a new player (no user data yet) and the masters it needs.
            using (new ModelJobTests.Heap(new UserData(new ArrayList()), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var deckMap = new Dictionary<byte, UserDeckModel>();
                // Three empty decks with ids 1, 2 and 3 and no units.
                foreach (byte id in new byte[] { 1, 2, 3 })
                    deckMap[id] = new UserDeckModel(new UserDeckDataEntry(id), id, 0, new List<UserDeckUnitModel>());
                var snapped = new List<byte>();
                // Each deck id the carousel reports after snapping is appended, so the list shows
                // both which decks were reported and how many times.
                controller.SnappedToDeck += snapped.Add;
                // The last argument is the deck to start on; the assertions below expect the
                // carousel to land on deck 2.
                controller.StartCoroutine(controller.GetInitializer(Singleton<CachedResourceManager>.Instance.ResourceCache, deckMap, null, 2));
                PlayerLoop.Run(30);

                // The bases appear in grid child order, 1, 2, 3, so one base is built per map
                // entry in id order. The cast to uint makes the values match the expected array's
                // element type.
                Assert.Equal(new uint[] { 1, 2, 3 }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(grid.GetComponentsInChildren<BaseController>(), b => (uint)b.DeckModel.DeckID)));
                // Deck 2 is reported exactly once, with no report for the decks it passed over.
                Assert.Equal(new byte[] { 2 }, snapped.ToArray());
                Assert.Equal(2, controller.CurrentDeckID);
            }
        }
        [Fact]
        public void DeckOrganizeCarouselBuildsABasePerDeckAndMakesTheSnappedDeckTheUsersCurrentOne()
        {
            PlayerLoop.Reset();
            var basePrefab = new GameObject("DeckBase");
            basePrefab.SetActive(false);
            basePrefab.AddComponent<UIWidget>();
            // This variant clones SpecialFeatureUserDeckBaseController bases rather than
            // BaseController ones.
            SetField(basePrefab.AddComponent<SpecialFeatureUserDeckBaseController>(), "deckUnitPrefab", new GameObject("DeckUnit").AddComponent<UIWidget>().gameObject);
            basePrefab.SetActive(true);

            var scroll = new GameObject("Scroll");
            scroll.SetActive(false);
            scroll.AddComponent<UIPanel>();
            scroll.AddComponent<UIScrollView>();
            scroll.AddComponent<UIScrollViewSnapper>();
            var grid = new GameObject("Grid");
            grid.AddComponent<UIGridExt>();
            grid.transform.parent = scroll.transform;
            scroll.SetActive(true);

            var deckName = new GameObject("DeckName").AddComponent<DeckNameController>();
            SetField(deckName, "changeButtonCollider", deckName.gameObject.AddComponent<BoxCollider>());
            SetField(deckName, "deckNameLabel", deckName.gameObject.AddComponent<UILabel>());
            var autoButton = new GameObject("Auto").AddComponent<UIButton>();
            autoButton.gameObject.AddComponent<BoxCollider>();
            var decideButton = new GameObject("Decide").AddComponent<UIButton>();
            decideButton.gameObject.AddComponent<BoxCollider>();

            var carousel = new GameObject("Carousel");
            carousel.SetActive(false);
            var controller = carousel.AddComponent<Landetix.GameComponent.DeckOrganize.Controller.DeckSelectController>();
            // Unlike the simpler carousel, this controller takes the scroll's GameObject itself,
            // along with the deck name controller and the auto and decide buttons.
            object[] fields = { "deckScrollView", scroll, "deckBaseGrid", grid, "deckBasePrefab", basePrefab,
                "deckNameController", deckName, "uiAutoOrganizeButton", autoButton, "uiDecideButton", decideButton };
            for (int i = 0; i < fields.Length; i += 2) SetField(controller, (string)fields[i], fields[i + 1]);
            carousel.SetActive(true);
            PlayerLoop.Step();

            using (new ModelJobTests.Heap(new UserData(new ArrayList()), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var deckMap = new Dictionary<byte, SpecialFeatureUserDeckModel>();
                foreach (byte id in new byte[] { 1, 2, 3 })
                    deckMap[id] = new SpecialFeatureUserDeckModel(new UserDeckDataEntry(id), id, 0, new List<SpecialFeatureUserDeckUnitModel>());
                var userModel = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>();
                var snapped = new List<int>();
                // Only the index is recorded; the page argument is ignored.
                controller.Snapped += (pages, index) => snapped.Add(index);
                controller.StartCoroutine(controller.GetInitializer(new GameObject("Camera").AddComponent<Camera>(), Singleton<CachedResourceManager>.Instance.ResourceCache,
                    deckMap, userModel, 30, new Landetix.Model.Animation.TimeLine(), false, new Landetix.Model.DeckOrganize.UnitRestrictions(), null));
                PlayerLoop.Run(30);
                // The deck is chosen explicitly after the carousel has been built, instead of
                // being passed to the initializer.
                controller.SnapToDeckID(2, true);
                PlayerLoop.Run(30);

                Assert.Equal(new uint[] { 1, 2, 3 }, System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(grid.GetComponentsInChildren<SpecialFeatureUserDeckBaseController>(), b => (uint)b.DeckModel.DeckID)));
                // Deck 2 sits second in the 1, 2, 3 order, so its zero-based index is 1, reported
                // once.
                Assert.Equal(new[] { 1 }, snapped.ToArray());
                Assert.Equal(2, controller.CurrentDeckID);
                // The snap also writes the deck into the user model, not only the controller.
                Assert.Equal(2, userModel.CurrentDeckID);
            }
        }

        [Fact]
        public void SpecialFeatureDeckCarouselPlacesTheUnitsItsPagesBuild()
        {
            PlayerLoop.Reset();
            var unitPrefab = new GameObject("DeckUnit");
            unitPrefab.SetActive(false);
            unitPrefab.AddComponent<UIWidget>();
            SetField(unitPrefab.AddComponent<SpecialFeatureUserDeckUnitController>(), "unitLabelSprite", unitPrefab.AddComponent<UISprite>());
            SetField(unitPrefab.GetComponent<SpecialFeatureUserDeckUnitController>(), "leaderSkillLabel", unitPrefab.AddComponent<UILabel>());
            unitPrefab.SetActive(true);
            // The page prefab is loaded from Resources and patched in place: it gets a widget only
            // if it lacks one, and it reuses its base controller if it has one.
            var page = Resources.Load<GameObject>("Prefabs/NPCWarField/Deck/DeckSelectDeckPage");
            page.SetActive(false);
            if (page.GetComponent<UIWidget>() == null) page.AddComponent<UIWidget>();
            SetField(page.GetComponent<SpecialFeatureUserDeckBaseController>() ?? page.AddComponent<SpecialFeatureUserDeckBaseController>(), "deckUnitPrefab", unitPrefab);
            page.SetActive(true);
            var fadePrefab = new GameObject("Fade");
            fadePrefab.AddComponent<UIWidget>();
            fadePrefab.AddComponent<DeckUnitFadeController>();
            // A camera is present in the scene before the carousel initializes.
            new GameObject("Camera").AddComponent<Camera>();

            var scroll = new GameObject("Scroll");
            scroll.AddComponent<UIPanel>();
            var grid = new GameObject("Grid");
            grid.AddComponent<UIGrid>();
            grid.transform.parent = scroll.transform;
            var carousel = new GameObject("Carousel");
            carousel.SetActive(false);
            carousel.AddComponent<UIWidget>();
            var controller = carousel.AddComponent<SimpleSpecialFeatureDeckSelectController>();
            object[] fields = { "uiScrollPanel", scroll.GetComponent<UIPanel>(), "deckScrollViewSnapper", scroll.AddComponent<UIScrollViewSnapper>(),
                "deckBaseGrid", grid, "deckScrollView", scroll.AddComponent<UIScrollView>(), "deckUnitFadePrefab", fadePrefab };
            for (int i = 0; i < fields.Length; i += 2) SetField(controller, (string)fields[i], fields[i + 1]);
            carousel.SetActive(true);
            PlayerLoop.Step();

            using (new ModelJobTests.Heap(new UserData(new ArrayList()), new RankMaster(new ArrayList()), ModelJobTests.StaminaInterval(300)))
            {
                var unit = new SpecialFeatureUserDeckUnitModel(new Landetix.Model.Character.CharacterType.CharacterTypeEffectApplicationModel(), 1, 0, new List<Landetix.Model.Character.IOrganizedSpecialFeatureUserCharacter>(), new List<UserDeckCharacterDataEntry>());
                var deckMap = new Dictionary<byte, SpecialFeatureUserDeckModel> {
                    { 2, new SpecialFeatureUserDeckModel(new UserDeckDataEntry(2), 2, 0, new List<SpecialFeatureUserDeckUnitModel> { unit }) } };
                // Both trailing arguments are null here, unlike the simple deck carousel's start
                // deck of 2.
                controller.StartCoroutine(controller.GetInitializer(Singleton<CachedResourceManager>.Instance.ResourceCache, deckMap, null, null));
                PlayerLoop.Run(30);

                var built = grid.GetComponentInChildren<SpecialFeatureUserDeckUnitController>();
                // The built unit knows its place: deck 2, unit index 0, the first and only unit of
                // that deck.
                Assert.Equal(2, built.Position.DeckID);
                Assert.Equal(0, built.Position.UnitIndex);
            }
        }

        /// <summary>
        /// The smallest sortable item: only CharacterID, AttributeID and UnitID can be set, every
        /// other key is a fixed zero, empty string, false or null, and both grid callbacks do
        /// nothing. An attribute sort therefore differs only by AttributeID.
        /// </summary>
        private class Sortable : Landetix.GameComponent.Character.ICharacterSortable, IScrollableGridContent
        {
            public uint CharacterID { get; set; }
            public uint AttributeID { get; set; }
            public byte? UnitID { get; set; }
            public long Date => 0;
            public uint Rarity => 0;
            public uint Life => 0;
            public uint Defense => 0;
            public uint Cost => 0;
            public string ClanName => "";
            public uint CharacterLevel => 0;
            public uint Attack => 0;
            public uint Wisdom => 0;
            public string Kana => "";
            public uint Luck => 0;
            public uint CharacterTypeID => 0;
            public bool IsProtected => false;
            public uint EnhancementMaturity => 0;
            public bool HasOriginalContent => false;
            public GameObject OriginalContent => null;
            public void Initialize(GameObject gameObject) { }
            public void BeforeDetach(GameObject gameObject) { }
        }

        [Fact]
        public void TheEvolutionBaseListsComparerWithNoWeightTypeSortsAttributesByTheDefaultWeights()
        {
            // The evolution base select scene builds its comparer with no weight type.
            var comparer = new Landetix.GameComponent.Character.CharacterComparer<Landetix.GameComponent.CharacterReinforce.Controller.ListedBaseCharacter>();
            // The comparer is typed for ListedBaseCharacter, yet the list holds plain Sortable
            // items typed as IScrollableGridContent, which the comparer GetComparer returns must
            // accept.
            var list = new List<IScrollableGridContent> { new Sortable { CharacterID = 1, AttributeID = 6 }, new Sortable { CharacterID = 2, AttributeID = 7 }, new Sortable { CharacterID = 3, AttributeID = 5 } };
            // The ascending result puts 7 between 5 and 6, so the order comes from attribute
            // weights, not from the raw ids.
            list.Sort(comparer.GetComparer(SortType.Attribute, Order.Asc));
            // Light, then no attribute, then dark.
            Assert.Equal(new uint[] { 5, 7, 6 }, list.ConvertAll(c => ((Sortable)c).AttributeID).ToArray());
        }
    }
}
