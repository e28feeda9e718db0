/*
 * Registers one builder per scene name with Engine, and before that builds the shared prefabs once
 * per process: a sound controller with generated clips, dig tiles, banners, gems, shop entries,
 * in-game elements and item-panel entries. Each scene builder makes its camera and canvases with
 * the Build shorthands, creates the game's components and fills their fields with the objects it
 * just built, so the components find their references already set. Scenes with shared popups call
 * globalCanvas, which makes a fresh global canvas each time, and most popups are wired first and
 * deactivated afterwards.
 */
using System.Collections.Generic;
using Assets.SimpleLocalization.Scripts;
using DG.Tweening;
using Match3;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// What the game's scene files and prefabs would hold: one builder a scene name, and the prefabs
    /// that Resources.Load and the scenes use.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Scene names kept as constants; the other scenes are registered by literal.
        /// </summary>
        public const string PORTAL = "portal";
        public const string MATCH3 = "match3";

        /// <summary>
        /// Each name becomes one half-second sfx clip of the same name in the sound database.
        /// </summary>
        private static readonly string[] SOUNDS = { "money", "monster", "bell", "shovel", "fireworks_wiii", "fireworks_boom", "correct", "error", "portalbreak", "win", "click", "wobble", "woosh", "timpani_roll", "boom", "pop2", "chimes", "wee", "splash" };

        /// <summary>
        /// Guards makePrefabs, so calling Register again re-registers the scene builders but reuses
        /// the prefabs already made.
        /// </summary>
        private static bool _prefabsMade;
        /// <summary>
        /// Templates built once and assigned to fields of the scene components that use them.
        /// </summary>
        private static GameObject _digTile;
        private static GameObject _banner;
        private static GameObject _gem;
        private static GameObject _shopEntry;
        private static GameObject _ingameElement;
        private static GameObject _itemsPanelEntry;

        /// <summary>The content server's address the update scene uses.</summary>
        public static string ServerUrl = string.Empty;

        public static void Register()
        {
            if (!_prefabsMade)
            {
                _prefabsMade = true;
                makePrefabs();
            }
            // The registered names are the ones Engine.Start and Transition.LoadScene are given,
            // so they must match exactly, the capital T of Transition included.
            Engine.RegisterScene("update", update);
            // The start scene is a single object holding StartScreenController.
            Engine.RegisterScene("start", () => Go("StartScreen").Add<StartScreenController>());
            Engine.RegisterScene("Transition", transition);
            Engine.RegisterScene("map", map);
            Engine.RegisterScene(PORTAL, portal);
            Engine.RegisterScene("minigame_digger", digger);
            Engine.RegisterScene(MATCH3, match3);
        }

        // Prefabs: built outside any scene, they take part in the game only once instantiated.

        private static void makePrefabs()
        {
            // The database is a ScriptableObject made in memory, with its clips created by
            // AudioClip.Create rather than loaded.
            SoundDatabase database = ScriptableObject.CreateInstance<SoundDatabase>();
            foreach (string name in SOUNDS)
            {
                // 22050 samples at 44100 Hz in one channel make each effect half a second long;
                // the clip is tagged sfx and keyed by its name.
                database.clips.Add(new Clip(AudioClip.Create(name, 22050, 1, 44100, false), "sfx", name, 1));
            }
            // 44100 × 60 samples at 44100 Hz give one 60-second music clip.
            database.clips.Add(new Clip(AudioClip.Create("music", 44100 * 60, 1, 44100, false), "music", "music", 1));
            GameObject sound = Go("SoundController");
            sound.Add<SoundController>().soundDatabase = database;
            // The sound controller object is registered as a resource under this name rather than
            // placed in a scene.
            Resources.Register("SoundControllerPrefab", sound);

            // 64 by 64 pixels, the same as the cell size of the digger grid, so tiles fill the
            // cells exactly.
            _digTile = Ui("DigTile", null, 0, 0, 64, 64);
            DigTile tile = _digTile.Add<DigTile>();
            tile.Image = _digTile.Add<Image>();
            tile.Prize = Image("Prize", _digTile.transform);
            tile.Tiles = new[] { Placeholder("tile_dug"), Placeholder("tile_deep"), Placeholder("tile_grass"), Placeholder("tile_top") };
            tile.fence_l = Placeholder("fence_l");
            tile.fence_r = Placeholder("fence_r");
            tile.fence_t = Placeholder("fence_t");
            tile.fence_b = Placeholder("fence_b");
            tile.fence_tl = Placeholder("fence_tl");
            tile.fence_tr = Placeholder("fence_tr");
            tile.fence_bl = Placeholder("fence_bl");
            tile.fence_br = Placeholder("fence_br");
            tile.tree = Placeholder("tree");
            tile.Key = Placeholder("key");
            tile.Chest = Placeholder("chest");
            tile.Monster = Placeholder("monster");

            // The two texts sit 120 pixels above and below the banner's centre, inside its
            // 400-pixel height.
            _banner = Ui("Banner", null, 0, 0, 900, 400);
            Banner banner = _banner.Add<Banner>();
            banner.UpperText = Text("Upper", _banner.transform, "", 0, 120);
            banner.LowerText = Text("Lower", _banner.transform, "", 0, -120);
            banner.Picture = Image("Picture", _banner.transform);

            _gem = Go("Gem");
            MonsterController gem = _gem.Add<MonsterController>();
            // Sprite.Create defaults to 100 pixels per unit, so the 100-pixel sprite is one world
            // unit wide and this scale shrinks it to a quarter unit.
            SpriteObject("Sprite", _gem.transform).transform.localScale = new Vector3(0.25f, 0.25f, 1);
            gem.Fuse = Particles("Fuse", _gem.transform);
            gem.Intro = Particles("Intro", _gem.transform);
            gem.Explosion = Particles("Explosion", _gem.transform);
            gem.Fuse.gameObject.SetActive(false);
            gem.Intro.gameObject.SetActive(false);
            gem.Explosion.gameObject.SetActive(false);

            _shopEntry = Ui("ShopEntry", null, 0, 0, 900, 200);
            ShopEntryController entry = _shopEntry.Add<ShopEntryController>();
            entry.item_name = Text("Name", _shopEntry.transform, "", -100, 60);
            entry.description = Text("Description", _shopEntry.transform, "", -100, 0);
            entry.image = Image("Image", _shopEntry.transform, null, -350, 0);
            // Price and coin are children of PriceTag, so their positions are relative to the tag
            // at (250, 60), and the counter likewise to its badge.
            GameObject priceTag = Ui("PriceTag", _shopEntry.transform, 250, 60);
            entry.price = Text("Price", priceTag.transform);
            entry.coin = Image("Coin", priceTag.transform, Placeholder("coin"), -60, 0, 40);
            GameObject counterBadge = Ui("CounterBadge", _shopEntry.transform, -300, 60, 60, 60);
            entry.counter = Text("Counter", counterBadge.transform);
            entry.buyButton = Button("BuyButton", _shopEntry.transform, "", null, 300, -40);
            entry.useButton = Button("UseButton", _shopEntry.transform, "", null, 80, -40);
            // The ad icon is a child of the buy button, 80 pixels left of its centre, so it moves
            // and hides with the button.
            entry.ad_icon = Image("AdIcon", entry.buyButton.transform, Placeholder("ad_icon"), -80, 0, 40).gameObject;

            _ingameElement = Go("IngameElement");
            IngameElement element = _ingameElement.Add<IngameElement>();
            _ingameElement.Add<SpriteRenderer>();
            _ingameElement.Add<CircleCollider2D>().radius = 1.5f;
            element.Sparks = Particles("Sparks", _ingameElement.transform);
            element.Win = Particles("Win", _ingameElement.transform);

            // The entry gets no component of its own, only a Picture image and a Word text as its
            // two children.
            _itemsPanelEntry = Ui("Entry", null, 0, 0, 100, 100);
            Image("Picture", _itemsPanelEntry.transform);
            Text("Word", _itemsPanelEntry.transform);
        }

        /// <summary>
        /// The canvas that each scene's UI shares: tutorials, hints, item details, the item icons and
        /// the on-screen back key.
        /// </summary>
        private static Transform globalCanvas()
        {
            // Centred at (540, 960) with size 1080 by 1920, so the canvas covers a 1080 by 1920
            // screen and a child at (0, 0) lands in its middle. Each call makes a new canvas, so
            // scenes do not share one.
            GameObject canvas = Ui("GlobalUICanvas", null, 540, 960, 1080, 1920);
            canvas.Add<Canvas>();
            canvas.Add<GlobalUICanvas>();
            canvas.Add<ItemsInAtlas>();

            TutorialPopup tutorial = Ui("Tutorial", canvas.transform).Add<TutorialPopup>();
            tutorial.Panel = Ui("Panel", tutorial.transform, 0, 0, 900, 600);
            tutorial.Text = Text("Text", tutorial.Panel.transform);
            // Character sits toward the upper left of the panel, inside its 900 by 600 bounds.
            tutorial.Character = Image("Character", tutorial.Panel.transform, Placeholder("fiona"), -300, 200).gameObject;

            TutorialPopupSmall small = Ui("TutorialSmall", canvas.transform, 0, -700).Add<TutorialPopupSmall>();
            small.Panel = Ui("Panel", small.transform, 0, 0, 900, 200);
            small.Text = Text("Text", small.Panel.transform);

            ItemDetail detail = Ui("ItemDetail", canvas.transform).Add<ItemDetail>();
            detail.Panel = Ui("Panel", detail.transform, 0, 0, 800, 800);
            detail.Icon = Image("Icon", detail.Panel.transform, null, 0, 200);
            detail.Name = Text("Name", detail.Panel.transform, "", 0, 50);
            detail.Description = Text("Description", detail.Panel.transform, "", 0, -50);
            // Inside the 800-pixel panel, (350, 350) puts the close button near its top right
            // corner.
            Button("CloseButton", detail.Panel.transform, "X", detail.Close, 350, 350);

            // The label is translated when the scene is built, so it shows the language active at
            // that moment; (-440, 880) is near the canvas's top left corner.
            Button("BackKey", canvas.transform, Translations.translate("map_back"), SoftKeys.BackKeyPressed, -440, 880);
            return canvas.transform;
        }

        private static void update()
        {
            Camera(5);
            GameObject canvas = Ui("UpdateCanvas", null, 540, 960, 1080, 1920);
            UpdateHandler handler = canvas.Add<UpdateHandler>();
            // The address is copied when the scene is built, so setting Scenes.ServerUrl
            // afterwards only affects update scenes built later.
            handler.ServerUrl = ServerUrl;
            handler.ProgressText = Text("Progress", canvas.transform, "", 0, -300);
            Button("CancelButton", canvas.transform, Translations.translate("update_cancel"), handler.Cancel, 0, -500);

            GameObject cancel = Ui("CancelPopup", canvas.transform, 0, 0, 900, 600);
            CancelHandler cancelHandler = cancel.Add<CancelHandler>();
            cancelHandler.Text = Text("Text", cancel.transform, "", 0, 100);
            // The field receives the button's Label text, found by GetComponentInChildren because
            // the button object itself has no text; the label starts empty.
            cancelHandler.BackButton = Button("BackButton", cancel.transform, "", cancelHandler.Close, -200, -150).GetComponentInChildren<TextMeshProUGUI>();
            cancelHandler.SkìpButton = Button("SkipButton", cancel.transform, Translations.translate("update_skip"), cancelHandler.SkipUpdate, 200, -150).gameObject;
            handler.CancelHandler = cancelHandler;
            // The cancel popup is wired first and then hidden, so the handler holds its reference
            // while it starts out of view.
            cancel.SetActive(false);
        }

        private static void transition()
        {
            GameObject canvas = Ui("TransitionCanvas", null, 540, 960, 1080, 1920);
            // The filler image is a 1080-pixel square at the canvas centre.
            Image filler = Image("FillerImage", canvas.transform, Placeholder("transition_wipe"), 0, 0, 1080);
            canvas.Add<Transition>().FillerImage = filler;
        }

        private static void map()
        {
            Camera(5);
            Transform global = globalCanvas();
            GameObject canvas = Ui("MapCanvas", null, 540, 960, 1080, 1920);
            canvas.Add<Canvas>();
            // The raycaster is kept to hand to the treasure chest as its main canvas.
            GraphicRaycaster raycaster = canvas.Add<GraphicRaycaster>();
            Go("RewardParser").Add<RewardParser>();
            Go("FPS").Add<FPSDisplay>();

            MapController mapController = canvas.Add<MapController>();
            GameObject portals = Ui("Portals", canvas.transform, 0, 0, 1080, 1200);
            // Both arrays hold one slot per portal of a land, indexed the same way.
            mapController.Portals = new GameObject[Portal.PORTALS_PER_LAND];
            mapController.PortalCoins = new GameObject[Portal.PORTALS_PER_LAND];
            for (int i = 0; i < Portal.PORTALS_PER_LAND; i++)
            {
                // A fresh copy per iteration: a lambda capturing i would see the loop's shared
                // variable, and every portal would report the final value.
                int scene = i;
                // Four portals a row: x = -375 + (i % 4) × 250 gives -375, -125, 125, 375, and
                // each row is 150 pixels below the last, so i = 5 sits at (-125, 450).
                mapController.Portals[i] = Button("Portal" + (i + 1), portals.transform, string.Empty, () => mapController.OnPortal(scene), -375 + i % 4 * 250, 600 - i / 4 * 150).gameObject;
                // Each portal's coin badge starts hidden.
                mapController.PortalCoins[i] = Image("PortalCoin", mapController.Portals[i].transform, Placeholder("portal_coin"), 90, 40, 40).gameObject.Inactive();
            }
            Button("DailyQuestButton", canvas.transform, Translations.translate("daily_quest_title"), mapController.OnDailyQuest, 0, -700);

            TopBar topBar = Ui("TopBar", canvas.transform, 0, 880, 1080, 120).Add<TopBar>();
            Image("CoinIcon", topBar.transform, Placeholder("coins"), 100, 0, 60);
            topBar.Coins = Text("Coins", topBar.transform, "", 200, 0);
            topBar.Energy = Text("Energy", topBar.transform, "", 400, 0);
            PotionsController potions = Ui("Potions", canvas.transform, 300, 780).Add<PotionsController>();
            potions.ActivePotions = Text("ActivePotions", potions.transform);

            // Made with no click action and passed to the shop's InventoryController instead.
            GameObject inventoryButton = Button("InventoryButton", canvas.transform, Translations.translate("map_inventory"), null, 400, -850).gameObject;
            ShopController shop = shopPanel(canvas.transform, inventoryButton);
            Button("ShopButton", canvas.transform, Translations.translate("map_shop"), () => shop.Open(), -400, -850);

            // The progress popup lives on the global canvas and starts hidden; this button only
            // activates it.
            GameObject progress = progressPopup(global);
            Button("ProgressButton", canvas.transform, Translations.translate("map_progress"), () => progress.SetActive(true), 0, -850);

            // The mini coin shop, mission popup and reward screen all sit on the global canvas
            // rather than the map canvas.
            MiniCoinShop miniCoinShop = Ui("MiniCoinShop", global).Add<MiniCoinShop>();
            miniCoinShop.Panel = Ui("Panel", miniCoinShop.transform, 0, 0, 1000, 1200);
            miniCoinShop.Content = Ui("Content", miniCoinShop.Panel.transform, 0, 0, 1000, 1000).transform;
            miniCoinShop.Content.gameObject.Add<VerticalLayoutGroup>();
            // Uses the same shop entry prefab as the main shop's sub shop.
            miniCoinShop.ShopEntryPrefab = _shopEntry;
            Button("CloseButton", miniCoinShop.Panel.transform, "X", miniCoinShop.Close, 450, 550);

            MissionPopup missionPopup = Ui("MissionPopup", global).Add<MissionPopup>();
            missionPopup.Panel = Ui("Panel", missionPopup.transform, 0, 0, 800, 500);
            missionPopup.Text = Text("Text", missionPopup.Panel.transform);
            Button("CloseButton", missionPopup.Panel.transform, "X", missionPopup.Close, 350, 200);

            RewardScreen rewardScreen = Ui("RewardScreen", global, 0, 0, 1000, 1000).Add<RewardScreen>();
            rewardScreen.Title = Text("Title", rewardScreen.transform, "", 0, 400);
            rewardScreen.Icons = new Image[6];
            rewardScreen.Labels = new TextMeshProUGUI[6];
            for (int i = 0; i < 6; i++)
            {
                // Two rows of three: x is -300, 0 or 300, the first three at y 150 and the rest at
                // -150; each label sits 80 pixels below its icon.
                rewardScreen.Icons[i] = Image("Reward", rewardScreen.transform, null, -300 + (i % 3) * 300, i < 3 ? 150 : -150);
                rewardScreen.Labels[i] = Text("Label", rewardScreen.Icons[i].transform, "", 0, -80);
            }
            Button("CollectButton", rewardScreen.transform, Translations.translate("reward_screen_collect"), rewardScreen.OnCollect, 0, -400);
            // The reward screen is hidden only after its collect button is wired to OnCollect.
            rewardScreen.gameObject.SetActive(false);

            SceneController sceneController = canvas.Add<SceneController>();
            sceneController.Shop = shop;
            sceneController.RewardScreen = rewardScreen;
            // Built last, as the chest takes the map canvas's raycaster.
            sceneController.TreasureChest = treasureChest(raycaster);
        }

        private static ShopController shopPanel(Transform a_canvas, GameObject a_inventoryButton)
        {
            GameObject shopObject = Ui("Shop", a_canvas, 0, -100, 1080, 1500);
            ShopController shop = shopObject.Add<ShopController>();
            shopObject.Add<IAP>();
            shopObject.Add<InventoryController>().InventoryButton = a_inventoryButton;
            GameObject store = Ui("Store", shopObject.transform, 0, 0, 1080, 1500);
            shop.background = Image("Background", store.transform, Placeholder("shop_background"), 0, 0, 1000).gameObject;
            shop.Description = Text("Description", store.transform, "", 0, 600);
            // tabs and types are parallel arrays: tab i filters on types[i], so a new tab needs an
            // entry in both.
            string[] tabs = { "tab_rings", "tab_potions", "tab_resources", "tab_currency", "tab_items" };
            ItemType[][] types =
            {
                new[] { ItemType.ring },
                new[] { ItemType.potion, ItemType.energy },
                new[] { ItemType.element, ItemType.egg },
                new[] { ItemType.currency },
                new[] { ItemType.collectable, ItemType.missionitem }
            };
            shop.Buttons = new ShopButtonController[tabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                // Five tabs 215 pixels apart, from x -430 to 430; every tab calls the same
                // shop.onItemTypeClick.
                Button tab = Button(tabs[i], store.transform, "", shop.onItemTypeClick, -430 + i * 215, 700);
                // Moved to first sibling so that, in Unity UI's hierarchy order, the picture is
                // drawn before and so behind the label.
                Image("Picture", tab.transform, Placeholder(tabs[i])).transform.SetAsFirstSibling();
                ShopButtonController button = tab.gameObject.Add<ShopButtonController>();
                button.itemTypes = types[i];
                // Each description key is the tab name with a shop_ prefix, such as
                // shop_tab_rings.
                button.Description_id = "shop_" + tabs[i];
                shop.Buttons[i] = button;
            }
            GameObject subShop = Ui("SubShop", store.transform, 0, -100, 1000, 1200);
            // Entries stacked by the layout group get 20 pixels between them.
            subShop.Add<VerticalLayoutGroup>().spacing = 20;
            shop.shop = subShop.Add<SubShopController>();
            shop.shop.ShopEntryPrefab = _shopEntry;
            Button("CloseButton", store.transform, "X", () => shop.Close(), 480, 720);
            return shop;
        }

        private static GameObject progressPopup(Transform a_global)
        {
            GameObject popup = Ui("ProgressPopup", a_global, 0, 0, 900, 1200);
            popup.SetActive(false);
            popup.Add<PopupEffect>();
            ProgressController progress = popup.Add<ProgressController>();
            progress.TotalCompleteBar = Image("TotalCompleteBar", popup.transform, Placeholder("progress_bar"), 0, 500);
            string[] names = { "ThisLandPortals", "ThisLandItems", "ThisLandQuests", "ThisLandStars", "AllLandsPortals", "AllLandsItems", "AllLandsQuests", "AllLandsStars" };
            for (int i = 0; i < names.Length; i++)
            {
                // Each of the eight texts goes into the ProgressController field of the same name
                // by reflection, so the names must match those fields or Set throws. The first
                // four sit at x -200 and the rest at 200, each column at y 300, 200, 100 and 0.
                Build.Set(progress, names[i], Text(names[i], popup.transform, "", i < 4 ? -200 : 200, 300 - (i % 4) * 100));
            }
            progress.Creatures = Ui("Creatures", popup.transform, 200, -150);
            progress.AllLandsCreatures = Text("AllLandsCreatures", progress.Creatures.transform);
            // Closing goes through PopupEffect.disable rather than deactivating the popup
            // directly.
            Button("CloseButton", popup.transform, "X", () => popup.GetComponent<PopupEffect>().disable(), 400, 550);
            return popup;
        }

        private static TreasureChestReward treasureChest(GraphicRaycaster a_raycaster)
        {
            // The chest is built from world objects, not UI, and its root starts inactive.
            GameObject root = Go("TreasureChest", null, 0, 0);
            root.SetActive(false);
            TreasureChestReward chest = root.Add<TreasureChestReward>();
            chest.MainCanvas = a_raycaster;
            chest.Chest = SpriteObject("Chest", root.transform, 0, -1).gameObject;
            // Lid and lock are children of the chest body, so they move with it.
            chest.ChestLid = SpriteObject("ChestLid", chest.Chest.transform, 0, 0.8f).gameObject;
            chest.Lock = SpriteObject("Lock", chest.Chest.transform, 0, 0.3f).gameObject.Add<Rigidbody>();
            chest.ChestLight = Go("ChestLight", root.transform).Add<Light>();
            chest.ParticleSystem = Particles("Sparkles", root.transform);
            chest.ParticleSystemDust = Particles("Dust", root.transform);
            chest.Description = Go("Description", root.transform, 0, 3).Add<TextMeshPro>();
            chest.RewardIcons = new SpriteRenderer[6];
            for (int i = 0; i < 6; i++)
            {
                chest.RewardIcons[i] = Go("Reward" + (i + 1), root.transform, 0, -1).Add<SpriteRenderer>();
            }
            // Reward1 to Reward3 are the same renderers as the first three RewardIcons entries,
            // not separate objects.
            chest.Reward1 = chest.RewardIcons[0];
            chest.Reward2 = chest.RewardIcons[1];
            chest.Reward3 = chest.RewardIcons[2];
            GameObject buttons = Ui("ChestButtons", root.transform, 540, 300, 1080, 200);
            chest.OpenButton = Button("OpenButton", buttons.transform, Translations.translate("treasure_chest_open"), chest.OnOpen, -200, 0).gameObject;
            chest.X2Reward = Button("X2Button", buttons.transform, Translations.translate("treasure_chest_x2"), chest.On2X, 200, 0).gameObject;
            return chest;
        }

        private static void portal()
        {
            // The orthographic size is half the scene height in world units and the camera is
            // centred at half the scene width and height, so the view's vertical span runs from 0
            // to the full scene height.
            Camera camera = Camera(Scene.SCENE_HEIGHT / Scene.PIXELS_PER_UNIT / 2, Scene.SCENE_WIDTH / Scene.PIXELS_PER_UNIT / 2, Scene.SCENE_HEIGHT / Scene.PIXELS_PER_UNIT / 2);
            NoiseAndScratches noise = camera.gameObject.Add<NoiseAndScratches>();
            // The noise effect is added switched off and handed to the game as noiseScreen.
            noise.enabled = false;
            Transform global = globalCanvas();
            GameObject canvas = Ui("GameCanvas", null, 540, 960, 1080, 1920);
            canvas.Add<Canvas>();

            // The game component gets the scene, fireworks, panels, pause screen, rings, level end
            // screen and intro through its fields as they are built below.
            HiddenObjectGame game = Go("Game").Add<HiddenObjectGame>();
            game.noiseScreen = noise;
            game.scene = Go("Scene").Add<Scene>();
            game.scene.IngameElementPrefab = _ingameElement;

            // Fireworks start inactive at world position (6, 8); the colour particles are a child
            // of the trail particles.
            GameObject fireworks = Go("Fireworks", null, 6, 8).Inactive();
            Fireworks fireworksScript = fireworks.Add<Fireworks>();
            fireworksScript.FireworksTrail = Particles("FireworksTrail", fireworks.transform);
            fireworksScript.FireworksColour = Particles("FireworksColour", fireworksScript.FireworksTrail.transform);
            game.Fireworks = fireworks;

            ItemsPanelController panel = Ui("ItemsPanel", canvas.transform, 0, -800, 1080, 300).Add<ItemsPanelController>();
            panel.Content = Ui("Content", panel.transform, 0, 0, 1080, 300).transform;
            // 135-pixel cells give eight entries a row across the 1080-pixel panel.
            panel.Content.gameObject.Add<GridLayoutGroup>().cellSize = new Vector2(135, 100);
            panel.EntryPrefab = _itemsPanelEntry;
            game.itemsPanelController = panel;

            Bonus bonus = Ui("Bonus", canvas.transform, 0, 800, 800, 60).Add<Bonus>();
            bonus.bar = Image("Bar", bonus.transform, Placeholder("bonus_bar"), 0, 0, 800);
            // The bonus bar starts empty.
            bonus.bar.fillAmount = 0;
            bonus.label = Text("Label", bonus.transform);
            bonus.prizes = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // Four prizes at x -300, -100, 100 and 300 along the bar, each with a coinlabel
                // text child.
                bonus.prizes[i] = Image("Prize" + (i + 1), bonus.transform, Placeholder("bonus_prize"), -300 + i * 200, 60, 60).gameObject;
                Text("coinlabel", bonus.prizes[i].transform);
            }
            game.bonus = bonus;
            game.clock = Image("Clock", canvas.transform, Placeholder("clock"), 450, 800, 60);

            GameObject pause = Ui("PauseScreen", global, 0, 0, 800, 800);
            pause.Add<PopupEffect>();
            Text("Title", pause.transform, Translations.translate("pause_title"), 0, 250);
            Button("ContinueButton", pause.transform, Translations.translate("pause_continue"), game.onContinue, 0, 0);
            Button("BackButton", pause.transform, Translations.translate("pause_back"), game.onBackButton, 0, -150);
            // Hidden after its buttons are wired; PauseButton, on the game canvas, calls
            // game.onPause.
            pause.SetActive(false);
            game.pauseScreen = pause;
            Button("PauseButton", canvas.transform, "II", game.onPause, 450, 880);

            // The ring panel sits 600 pixels below centre, above the items panel at -800.
            GameRingPanelController rings = Ui("RingPanel", canvas.transform, 0, -600, 1080, 150).Add<GameRingPanelController>();
            rings.background = Image("Background", rings.transform, Placeholder("ring_panel")).gameObject;
            rings.rings = new RingItemController[4];
            string[] ringNames = { "RingFire", "RingWater", "RingEarth", "RingWind" };
            for (int i = 0; i < 4; i++)
            {
                // Made without an action because the RingItemController that handles the click is
                // added to the button afterwards.
                Button button = Button(ringNames[i], rings.transform, "", null, -300 + i * 200, 0);
                RingItemController ring = button.gameObject.Add<RingItemController>();
                ring.Icon = Image("Icon", button.transform);
                ring.Count = Text("Count", button.transform, "", 50, -40);
                button.onClick.AddListener(ring.OnClick);
                rings.rings[i] = ring;
            }
            game.ringController = rings;
            // RingController is a separate root object; its hint marker is a world-space sprite
            // child.
            RingController ringController = Go("RingController").Add<RingController>();
            ringController.HintMarker = SpriteObject("HintMarker", ringController.transform).gameObject;
            // The finger sits 100 pixels above the first ring, which is at x -300.
            game.FireTutorialFinger = Image("FireTutorialFinger", rings.transform, Placeholder("finger"), -300, 100).gameObject;

            GameObject levelEnd = Ui("LevelEndScreen", global, 0, 0, 900, 900);
            LevelEndScreenController levelEndScreen = levelEnd.Add<LevelEndScreenController>();
            Text("Title", levelEnd.transform, Translations.translate("level_end_title"), 0, 350);
            levelEndScreen.CoinsText = Text("Coins", levelEnd.transform, "", 0, 150);
            levelEndScreen.Element = Image("Element", levelEnd.transform, null, 0, 0);
            levelEndScreen.Star = Image("Star", levelEnd.transform, Placeholder("star"), 0, -150).gameObject;
            Button("ContinueButton", levelEnd.transform, Translations.translate("level_end_continue"), levelEndScreen.OnContinue, 0, -350);
            levelEnd.SetActive(false);
            game.LevelEndScreenController = levelEndScreen;

            GameObject introObject = Ui("Intro", global, 0, 0, 900, 600);
            Intro intro = introObject.Add<Intro>();
            intro.PortalText = Text("PortalText", introObject.transform, "", 0, 150);
            intro.FindText = Text("FindText", introObject.transform, "", 0, 0);
            intro.SpecialText = Text("SpecialText", Ui("SpecialLine", introObject.transform, 0, -150).transform);
            intro.MainAnimation = introObject.Add<DOTweenAnimation>();
            intro.MainAnimation.duration = 3;
            // The three-second tween's completion calls the intro's onComplete.
            intro.MainAnimation.onComplete.AddListener(() => intro.onComplete());
            introObject.SetActive(false);
            game.Intro = intro;
        }

        private static void digger()
        {
            Camera(5);
            globalCanvas();
            GameObject canvas = Ui("DigCanvas", null, 540, 960, 1080, 1920);
            // DiggingGame and the overlay Canvas share the DigCanvas object.
            DiggingGame game = canvas.Add<DiggingGame>();
            game.CanvasOverlay = canvas.Add<Canvas>();
            GameObject content = Ui("Content", canvas.transform, 0, 0, 448, 448);
            // A 448-pixel square of 64-pixel cells holds a 7 by 7 grid of tiles.
            content.Add<GridLayoutGroup>().cellSize = new Vector2(64, 64);
            game.Content = content.transform;
            game.DigTilePrefab = _digTile;
            game.ParticleSystem = Particles("DigParticles", canvas.transform);
            game.ParticleSystemFound = Particles("FoundParticles", canvas.transform);
            game.FionaPopup = Image("FionaPopup", canvas.transform, Placeholder("fiona")).gameObject.Add<FionaPopup>();
            // The banner prefab itself is assigned, along with three sprites made for it.
            game.Banner = _banner;
            game.BannerImageShovel = Placeholder("banner_shovel");
            game.BannerImageChest = Placeholder("banner_chest");
            game.BannerImageMonster = Placeholder("banner_monster");
            Button("ExitButton", canvas.transform, "X", game.OnExit, 450, 880);

            // The dig retry popup lies on the dig canvas and hides after its buttons are wired.
            GameObject retry = Ui("RetryPopup", canvas.transform, 0, 0, 800, 600);
            retry.Add<PopupEffect>();
            RetryPopup retryPopup = retry.Add<RetryPopup>();
            Text("Text", retry.transform, Translations.translate("dig_retry"), 0, 150);
            Button("RetryButton", retry.transform, Translations.translate("update_button_retry"), retryPopup.OnRetryButton, -150, -150);
            Button("CloseButton", retry.transform, "X", retryPopup.OnCloseButton, 150, -150);
            retry.SetActive(false);
            game.RetryPopup = retry;
        }

        private static void match3()
        {
            Transform global = globalCanvas();
            // The board takes its camera, scene limits, sprites and popups from this builder; its
            // popups go on the global canvas, its other UI on BoardCanvas and the targets canvas.
            BoardController board = Go("Board").Add<BoardController>();
            board.GameCamera = Camera(5);
            // These limits are filled through Build.Set, by field name, and placed at world
            // positions (540, 1500) and (540, 300).
            Build.Set(board, "UpperSceneLimit", Go("UpperSceneLimit", null, 540, 1500));
            Build.Set(board, "LowerSceneLimit", Go("LowerSceneLimit", null, 540, 300));
            board.BackgroundSpriteRenderer = SpriteObject("Background", null);
            board.GemPrefab = _gem;
            // Eight sprite sets named monster0 to monster7, each with normal, selected, combined
            // and prize sprites.
            board.MonsterSprites = new BoardController.Sprites[8];
            for (int i = 0; i < 8; i++)
            {
                board.MonsterSprites[i] = sprites("monster" + i);
            }
            board.ChestSprites = sprites("chest");

            GameObject canvas = Ui("BoardCanvas", null, 540, 960, 1080, 1920);
            canvas.Add<Canvas>();
            board.Description = Text("Description", canvas.transform, "", 0, 850);
            board.StepCounter = Text("StepCounter", canvas.transform, "", 400, 850);
            board.FionaPopup = Image("FionaPopup", canvas.transform, Placeholder("fiona")).gameObject.Add<FionaPopup>();
            Button("CloseButton", canvas.transform, "X", board.OnCloseFromUI, 480, 900);
            // The targets' canvas lies in the world above the board, where the pieces fly to, at 100
            // of its pixels a world unit.
            GameObject targets = Ui("TargetsCanvas", null, 0, 3.8f, 560, 100);
            targets.transform.localScale = new Vector3(0.01f, 0.01f, 1);
            targets.Add<Canvas>();
            board.Targets = new MonsterTarget[7];
            for (int i = 0; i < 7; i++)
            {
                // Seven targets 80 pixels apart from x -240 to 240; at 70 pixels each they span
                // 550 of the canvas's 560 pixels, which the 0.01 scale makes 5.6 world units.
                GameObject targetObject = Ui("Target" + i, targets.transform, -240 + i * 80, 0, 70, 70);
                MonsterTarget target = targetObject.Add<MonsterTarget>();
                target.Image = Image("Image", targetObject.transform, null, 0, 0, 60);
                target.Collected = Text("Collected", targetObject.transform, "", 0, -40);
                target.Chest = Placeholder("chest_small");
                // The shadow is created first and offset by (2, -2) from CoinValue, so it draws
                // behind and slightly beside it.
                target.CoinValueShadow = Text("CoinValueShadow", targetObject.transform, "", 2, 38);
                target.CoinValue = Text("CoinValue", targetObject.transform, "", 0, 40);
                board.Targets[i] = target;
            }

            // Unlike the digger's, this retry popup lies on the global canvas.
            GameObject retry = Ui("RetryPopup", global, 0, 0, 800, 600);
            retry.Add<PopupEffect>();
            Match3RetryPopup retryPopup = retry.Add<Match3RetryPopup>();
            retryPopup.Caption = Text("Caption", retry.transform, "", 0, 150);
            retryPopup.RetryButton = Button("RetryButton", retry.transform, Translations.translate("update_button_retry"), retryPopup.OnRetryButton, -150, -150).gameObject;
            Button("CloseButton", retry.transform, "X", retryPopup.OnCloseButton, 150, -150);
            retry.SetActive(false);
            board.RetryPopup = retryPopup;

            // The game-over screen, 1000 pixels square, is on the global canvas and starts hidden.
            GameObject gameOver = Ui("GameOver", global, 0, 0, 1000, 1000);
            gameOver.Add<PopupEffect>();
            GameOver gameOverScript = gameOver.Add<GameOver>();
            Text("Title", gameOver.transform, Translations.translate("match3_game_over"), 0, 450);
            gameOverScript.Items = new GameOverItemsController[7];
            // Seven items 150 pixels apart, from x -450 to 450.
            for (int i = 0; i < 7; i++)
            {
                GameObject itemObject = Ui("Item" + i, gameOver.transform, -450 + i * 150, 0, 120, 200);
                GameOverItemsController item = itemObject.Add<GameOverItemsController>();
                item.Item = Image("Item", itemObject.transform, null, 0, 50);
                item.Chest = Image("Chest", itemObject.transform, Placeholder("chest_small"), 0, -50, 50);
                item.Coin = Image("Coin", itemObject.transform, Placeholder("coin"), -30, -50, 40);
                // The cross sits exactly over the item image and, created after it, draws on top.
                item.Cross = Image("Cross", itemObject.transform, Placeholder("cross"), 0, 50);
                item.Value = Text("Value", itemObject.transform, "", 20, -50);
                gameOverScript.Items[i] = item;
            }
            Button("CloseButton", gameOver.transform, "X", gameOverScript.OnCloseButton, 450, 450);
            gameOver.SetActive(false);
            board.GameOver = gameOverScript;
        }

        /// <summary>
        /// Builds the four sprites of one set from a base name; chest gives chest_normal,
        /// chest_selected, chest_combined and chest_prize.
        /// </summary>
        private static BoardController.Sprites sprites(string a_name)
        {
            return new BoardController.Sprites
            {
                normal = Placeholder(a_name + "_normal"),
                selected = Placeholder(a_name + "_selected"),
                combined = Placeholder(a_name + "_combined"),
                prize = Placeholder(a_name + "_prize")
            };
        }
    }
}
