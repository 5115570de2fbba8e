/*
 * Builds the startup and game scenes in code for the host. Register hands the host one builder
 * callback per scene index. Startup creates the StartupController with its percent text and bar.
 * Game creates the prefabs, the scene managers, the HUD canvas and every window, then wires
 * component fields and button listeners to controller methods. Small helpers each create a named
 * GameObject under a parent and attach a component, so the object names become the paths that
 * Program's commands match and print. The static game, startup and scrolls fields are shared with
 * Program.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The two scenes and the prefabs, built in code with the objects and fields the Unity scene files hold.
public static class Scenes {
	/// <summary>
	/// Stays null until the scene 1 builder runs. Program.Start keeps stepping frames until
	/// GameController.inst equals this object, so Register clears it first and a second Start waits
	/// for the new scene instead of matching an old one.
	/// </summary>
	public static GameController game;
	/// <summary>
	/// Set by the Startup builder; Program.Start reads its percentText after each frame to print
	/// loading progress.
	/// </summary>
	public static StartupController startup;
	// The ScrollRect events: a scrollbar's new value goes to its list
	public static Dictionary<Scrollbar, Action<float>> scrolls = new Dictionary<Scrollbar, Action<float>>();

	/// <summary>
	/// The host gets builder callbacks rather than built objects, so each scene's objects are
	/// created only when the host loads that index.
	/// </summary>
	public static void Register() {
		game = null;
		Host.RegisterScene(0, Startup);
		Host.RegisterScene(1, Game);
	}

	/// <summary>
	/// The object is parented before SetActive is called. A null parent leaves it at the scene
	/// root, as the prefabs and managers are. Passing active false is how windows and hidden panels
	/// start closed.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null, bool active = true) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Each component gets its own new object with the given name, so the paths Program prints are
	/// made of these names, not component types.
	/// </summary>
	static T Add<T>(GameObject parent, string name, bool active = true) where T : Component {
		return Go(name, parent, active).AddComponent<T>();
	}

	/// <summary>
	/// The text defaults to empty, and Program.Dump prints no line for an unmarked object with
	/// empty text, so such fields stay off the screen print until game code fills them.
	/// </summary>
	static Text Txt(GameObject parent, string name, string text = "") {
		var t = Add<Text>(parent, name);
		t.text = text;
		return t;
	}

	static Image Img(GameObject parent, string name) {
		return Add<Image>(parent, name);
	}

	/// <summary>
	/// These sprites carry only a name, and Program prints sprite names for the enemy and for item
	/// pictures, so these names are what appear in the screen output.
	/// </summary>
	static Sprite Spr(string name) {
		return Sprite.Create(name);
	}

	/// <summary>
	/// The sprite name for each index comes from the callback, e.g. Sprs(3, i =&gt; "boss " + (i +
	/// 1)) gives "boss 1", "boss 2" and "boss 3".
	/// </summary>
	static Sprite[] Sprs(int n, Func<int, string> name) {
		var a = new Sprite[n];
		for (int i = 0; i < n; i++) a[i] = Spr(name(i));
		return a;
	}

	/// <summary>
	/// With a null clip the source is added without a clip.
	/// </summary>
	static AudioSource Audio(GameObject go, string clip) {
		var a = go.AddComponent<AudioSource>();
		if (clip != null) a.clip = AudioClip.Create(clip);
		return a;
	}

	/// <summary>
	/// Adds a Button to the object itself, so Program.Click presses it through Host.Press and
	/// Program.Dump marks the object as a button.
	/// </summary>
	static void OnClick(GameObject go, Action a) {
		go.AddComponent<Button>().onClick.AddListener(() => a());
	}

	/// <summary>
	/// The child named "Text" holds the button's own name. Program.Click can find the button by
	/// this visible text, and Dump uses that child as the button's label instead of printing it on
	/// a line of its own.
	/// </summary>
	static GameObject Btn(GameObject parent, string name, Action a) {
		var go = Go(name, parent);
		OnClick(go, a);
		Txt(go, "Text", name);
		return go;
	}

	/// <summary>
	/// Windows are created inactive under the canvas; the Close buttons and the HUD buttons built
	/// later call GameController to close and open them.
	/// </summary>
	static T Win<T>(GameObject canvas, string name) where T : Component {
		return Add<T>(canvas, name, false);
	}

	/// <summary>
	/// The game.CloseWindow method group is read at call time, so this is valid only after Game has
	/// assigned the static game field.
	/// </summary>
	static GameObject Close(Component w) {
		return Btn(w.gameObject, "Close", game.CloseWindow);
	}

	/// <summary>
	/// barSprites holds one sprite for each StatusBar.Type value 0 to 3, named by the lowercased
	/// value plus " bar".
	/// </summary>
	static StatusBar Bar(GameObject parent, string name, StatusBar.Type type) {
		var s = Add<StatusBar>(parent, name);
		s.type = type;
		s.barImage = Img(s.gameObject, "Bar");
		s.barMask = Go("Mask", s.gameObject);
		s.label = Txt(s.gameObject, "Text");
		s.barSprites = Sprs(4, i => ((StatusBar.Type)i).ToString().ToLower() + " bar");
		return s;
	}

	/// <summary>
	/// Program.Dump skips any object whose CanvasGroup alpha is 0 together with its children, so a
	/// faded-out toast and its text do not appear in the screen print.
	/// </summary>
	static Toaster Toast(GameObject parent, string name) {
		var t = Add<Toaster>(parent, name);
		t.canvasGroup = t.gameObject.AddComponent<CanvasGroup>();
		t.textItem = Txt(t.gameObject, "Text");
		return t;
	}

	/// <summary>
	/// A row holds a Label text and a Value text as siblings. The Value is returned for the panel
	/// to fill, and labelText lets a panel keep the label and change it later, as the Bosses and
	/// Bonus rows do with their empty labels.
	/// </summary>
	static Text Line(GameObject parent, string name, string label, out Text labelText) {
		var go = Go(name, parent);
		labelText = Txt(go, "Label", label);
		return Txt(go, "Value");
	}

	static Text Line(GameObject parent, string name, string label) {
		Text l;
		return Line(parent, name, label, out l);
	}

	static Toggle Tog(GameObject parent, string name, Action changed) {
		var t = Add<Toggle>(parent, name);
		Txt(t.gameObject, "Text", name);
		t.onValueChanged.AddListener(v => changed());
		return t;
	}

	/// <summary>
	/// The 32 item sprites are four per item type. Index i maps to type i / 4 + 1 and tier i % 4 +
	/// 1, so i = 9 gives type 3 tier 2, and type value 0 never gets a sprite. Dump hides the
	/// picture while it shows emptySprite.
	/// </summary>
	static ItemImageController ItemImage(GameObject parent, string name) {
		var c = Add<ItemImageController>(parent, name);
		c.image = Img(c.gameObject, "Image");
		c.coolOverlay = Img(c.gameObject, "Cool");
		c.counter = Txt(c.gameObject, "Counter");
		c.emptySprite = Spr("empty");
		c.itemSprites = Sprs(32, i => ((ItemInfo.Type)(i / 4 + 1)).ToString().ToLower() + " " + (i % 4 + 1));
		return c;
	}

	/// <summary>
	/// Coins and gems are root objects with a Rigidbody2D, which CoinDropper pushes upward when it
	/// spawns them. Their sprite takes the lowercased name, so "Coin" shows as "coin".
	/// </summary>
	static CoinController Coin(string name, FloatingNumber numbers, Color color) {
		var c = Add<CoinController>(null, name);
		c.floatingNumbers = numbers;
		c.valueColor = color;
		c.gameObject.AddComponent<Rigidbody2D>();
		c.gameObject.AddComponent<SpriteRenderer>().sprite = Spr(name.ToLower());
		return c;
	}

	/// <summary>
	/// The startup scene is one object; Program reads percentText while loading.
	/// </summary>
	static void Startup() {
		var s = startup = Add<StartupController>(null, "Startup");
		s.percentText = Txt(s.gameObject, "Percent");
		s.percentImage = Img(s.gameObject, "Bar");
	}

	/// <summary>
	/// Build order matters: the prefabs come first so panels can reference them, and game is
	/// assigned before any Close call reads it.
	/// </summary>
	static void Game() {
		// A reload builds new scrollbars, so entries keyed by the old ones are dropped before the
		// Achievements list registers again.
		scrolls.Clear();

		// Prefabs
		var numbers = Add<FloatingNumber>(null, "FloatingNumber");
		numbers.textObject = Txt(numbers.gameObject, "Text");
		numbers.gameObject.AddComponent<Rigidbody2D>();
		var coin = Coin("Coin", numbers, new Color(1, 0.85f, 0));
		var gem = Coin("Gem", numbers, new Color(0.85f, 0.4f, 1));
		var itemPrefab = ItemImage(null, "ItemImage");
		var shopItem = Add<ShopItemController>(null, "ShopItem");
		shopItem.image = ItemImage(shopItem.gameObject, "Image");
		shopItem.title = Txt(shopItem.gameObject, "Title");
		shopItem.desc = Txt(shopItem.gameObject, "Desc");
		shopItem.price = Txt(shopItem.gameObject, "Price");
		shopItem.priceIcon = Img(shopItem.gameObject, "PriceIcon");
		shopItem.coinSprite = Spr("coin");
		shopItem.gemSprite = Spr("gem");
		var shopGroup = Add<ShopGroupController>(null, "ShopGroup");
		shopGroup.title = Txt(shopGroup.gameObject, "Title");
		var achItem = Add<AchievementItem>(null, "Achievement");
		achItem.image = Img(achItem.gameObject, "Icon");
		achItem.title = Txt(achItem.gameObject, "Title");
		achItem.progress = Txt(achItem.gameObject, "Progress");
		achItem.reward = Txt(achItem.gameObject, "Reward");
		achItem.sprites = Sprs(14, i => "achievement " + (i + 1));
		var helpItem = Add<HelpItemController>(null, "HelpItem");
		var header = Add<HelpItemHeader>(helpItem.gameObject, "Header").gameObject;
		helpItem.title = Txt(header, "Title");
		helpItem.openClose = Img(header, "Icon");
		helpItem.openSprite = Spr("open");
		helpItem.closeSprite = Spr("close");
		helpItem.desc = Txt(helpItem.gameObject, "Desc");
		// The listed objects go to Host.MakePrefab only after all their children and fields are in
		// place.
		foreach (Component c in new Component[] { numbers, coin, gem, itemPrefab, shopItem, shopGroup, achItem, helpItem })
			Host.MakePrefab(c.gameObject);

		// Scene objects
		var social = Add<SocialAPI>(null, "Social");
		Add<PurchaseController>(null, "Purchases");
		var info = Add<AbilityInfo>(null, "AbilityInfo");
		// The 16 ability sprites take BASE_NAMES entries 1 to 12 for indexes 0 to 11, skipping
		// entry 0. Indexes 12 to 15 take Stone values 1 to 4 through i - 11, so i = 12 gives the
		// first stone's name plus " stone".
		info.abilitySprites = Sprs(16, i => i < 12 ? AbilityInfo.BASE_NAMES[i + 1] : ((ItemInfo.Stone)(i - 11)).ToString().ToLower() + " stone");
		info.abilitySounds = new AudioClip[12];
		// The twelve sounds use the same BASE_NAMES entries 1 to 12, so sound i and sprite i share
		// a name.
		for (int i = 0; i < 12; i++) info.abilitySounds[i] = AudioClip.Create(AbilityInfo.BASE_NAMES[i + 1]);
		var discount = Add<DiscountHandler>(null, "Discount");
		// This must come before the first Close call, which reads game.CloseWindow.
		game = Add<GameController>(null, "Game");
		var g = game;
		g.eventSystem = Add<EventSystem>(null, "EventSystem");
		var player = g.player = Add<PlayerController>(null, "Player");
		var ability = g.ability = Add<AbilityController>(null, "Ability");
		var enemy = g.enemy = Add<EnemyController>(null, "Enemy");
		var eg = enemy.gameObject;
		var enemyInfo = eg.AddComponent<EnemyInfo>();
		eg.AddComponent<SpriteRenderer>();
		Audio(eg, "enemy hit");
		var dropper = eg.AddComponent<CoinDropper>();
		dropper.coinPrefab = coin;
		dropper.gemPrefab = gem;
		enemy.coinDropper = dropper;
		enemy.hitParticles = Add<ParticleSystem>(eg, "Hit Particles");
		enemy.hitParticles.gameObject.AddComponent<Renderer>();
		enemy.background = Add<SpriteRenderer>(null, "Background");
		// Index 0 is "special". After it, odd and even indexes pair up closed and open chests
		// through (i + 1) / 2: i = 1 gives "chest 1", i = 2 gives "chest 1 open", and i = 8 gives
		// "chest 4 open".
		enemyInfo.specSprites = Sprs(9, i => i == 0 ? "special" : "chest " + (i + 1) / 2 + (i % 2 == 0 ? " open" : ""));
		enemyInfo.strSprites = Sprs(50, i => "strength " + (i + 1));
		enemyInfo.agilSprites = Sprs(50, i => "agility " + (i + 1));
		enemyInfo.magSprites = Sprs(50, i => "magic " + (i + 1));
		enemyInfo.bossSprites = Sprs(10, i => "boss " + (i + 1));
		enemyInfo.ultiSprites = Sprs(25, i => "ultimate boss " + (i + 1));
		enemyInfo.backSprites = Sprs(20, i => "background " + (i + 1));
		g.dynamicItems = Go("Dynamic").transform;
		g.floatingNumbers = numbers;
		g.discount = discount;
		g.shopSound = Audio(g.gameObject, "shop");
		g.equipSound = Audio(g.gameObject, "equip");
		g.showFps = false;

		var canvas = Go("Canvas");
		var adverts = g.adverts = Add<AdvertController>(null, "Adverts");
		adverts.panels = (RectTransform)canvas.transform;
		adverts.googleBannerForIOS = adverts.googleBannerForGoogle = adverts.googleBannerForAmazon = adverts.googleBannerForAltStore = "banner";
		adverts.googleIntersForIOS = adverts.googleIntersForGoogle = adverts.googleIntersForAmazon = adverts.googleIntersForAltStore = "interstitial";
		var privacy = Add<PrivacyController>(null, "Privacy");

		// HUD
		var hud = g.hud = Go("HUD", canvas);
		player.healthBar = Bar(hud, "Health", StatusBar.Type.Health);
		player.xpBar = Bar(hud, "XP", StatusBar.Type.XP);
		player.coinDisplay = Txt(hud, "Coins");
		player.gemDisplay = Txt(hud, "Gems");
		player.toaster = Toast(hud, "Toast");
		enemy.stageNumDisplay = Txt(hud, "Stage");
		enemy.enemyNumDisplay = Txt(hud, "Enemy");
		enemy.healthBar = Bar(hud, "Enemy Health", StatusBar.Type.Health);
		enemy.manaBar = Bar(hud, "Enemy Mana", StatusBar.Type.Mana);
		enemy.waveToaster = Toast(hud, "Wave Toast");
		enemy.enemyToaster = Toast(hud, "Enemy Toast");
		// The chest panel starts inactive, and its CanvasGroup alpha can hide it from Dump even
		// while it is active.
		var chest = enemy.chestItem = Add<ChestItemController>(hud, "Chest", false);
		chest.canvasGroup = chest.gameObject.AddComponent<CanvasGroup>();
		chest.label = Txt(chest.gameObject, "Text", "Chest item");
		chest.itemImage = ItemImage(chest.gameObject, "Item");
		ability.triggerListObj = Go("Abilities", hud);
		ability.activeListObj = Go("Active", hud);
		ability.itemPrefab = itemPrefab;
		ability.audioSource = Audio(ability.gameObject, null);
		Btn(hud, "Surrender", player.CheckSurrender);
		player.attackHit = Go("Attack Hit", canvas, false);
		player.magicHit = Go("Magic Hit", canvas, false);
		player.hitAudio = Audio(player.gameObject, null);
		player.mainEventAudio = Audio(player.gameObject, null);
		player.battleSounds = new AudioClip[6];
		for (int i = 0; i < 6; i++) player.battleSounds[i] = AudioClip.Create(((PlayerController.BattleSound)i).ToString().ToLower());
		player.playerClassImages = Sprs(4, i => new[] { "warrior", "mage", "rogue", "cleric" }[i]);
		player.deathImage = Spr("death");
		player.revivalImage = Spr("revival");
		player.testHitsDisp = Txt(Go("Test Hits", canvas, false), "Text");
		g.fps = Txt(Go("FPS", canvas, false), "Text");
		g.pauseCover = Go("Pause", canvas);
		Btn(g.pauseCover, "Fight", g.EndPause);

		// Main menu
		var menu = Win<MainMenuController>(canvas, "MainMenu");
		var mg = g.mainMenu = menu.gameObject;
		// Desc is a second text under the button. Dump prints it on its own line under the
		// button's path, while the button line shows the "Text" child.
		Txt(Btn(mg, "Campaign", menu.StartStory), "Desc", "Ten stages of monsters\nand bosses");
		var b = Btn(mg, "Endless", menu.StartEndless);
		// The CanvasGroups on Endless and Boss Lair let the menu lock these modes. Dump marks a
		// button locked when it or any ancestor has a non-interactable CanvasGroup.
		menu.endless = b.AddComponent<CanvasGroup>();
		menu.endlessDesc = Txt(b, "Desc", "Endless waves\nof monsters");
		b = Btn(mg, "Boss Lair", menu.StartUltimate);
		menu.ultimate = b.AddComponent<CanvasGroup>();
		menu.ultimateDesc = Txt(b, "Desc", "The 25 ultimate\nbosses");
		menu.leaderboards = Btn(mg, "Leaderboards", social.ShowLeaderboards);
		Btn(mg, "Play Games", social.ShowAchievements);
		Btn(mg, "Privacy", privacy.ShowPolicy);
		// A lambda is needed here because CheckQuitGame takes an argument.
		Btn(mg, "Exit", () => g.CheckQuitGame(0));

		// Class menu
		var cm = Win<ClassMenuController>(canvas, "ClassMenu");
		g.classMenu = cm.gameObject;
		// Each class button also fills two line texts in the menu through the out parameters.
		cm.warrior = ClassButton(cm, "Warrior", cm.SelectWarrior, out cm.warriorLine1, out cm.warriorLine2);
		cm.mage = ClassButton(cm, "Mage", cm.SelectMage, out cm.mageLine1, out cm.mageLine2);
		cm.rogue = ClassButton(cm, "Rogue", cm.SelectRogue, out cm.rogueLine1, out cm.rogueLine2);
		cm.cleric = ClassButton(cm, "Cleric", cm.SelectCleric, out cm.clericLine1, out cm.clericLine2);
		Btn(cm.gameObject, "Back", cm.GoBack);

		// Prep
		var prep = Win<PrepPanel>(canvas, "Prep");
		player.prepPanel = prep.gameObject;
		Txt(prep.gameObject, "Title", "Use stones before the fight");
		prep.gems = Txt(prep.gameObject, "Gems");
		prep.shopContents = Go("Stones", prep.gameObject);
		Audio(prep.shopContents, "stone");
		// Audio goes on the Stones object itself, next to its list layout.
		prep.shopLayout = prep.shopContents.AddComponent<LayoutGroup>();
		prep.shopPrefab = shopItem;
		prep.shopGroupPrefab = shopGroup;
		Btn(prep.gameObject, "Fight", prep.FinishPrep);
		Btn(prep.gameObject, "Back", prep.GoBack);

		// Score
		var sc = Win<ScorePanel>(canvas, "Score");
		var sg = player.scorePanel = sc.gameObject;
		Audio(sg, "score");
		sc.spinSound = Audio(Go("Spin", sg), "spin");
		sc.coinsText = Line(sg, "Coins", "Coins :");
		sc.itemsText = Line(sg, "Items", "Items :");
		sc.bossesText = Line(sg, "Bosses", "", out sc.bossesLabel);
		sc.scoreText = Line(sg, "Score", "Score :");
		sc.bonusText = Line(sg, "Bonus", "", out sc.bonusLabel);
		sc.rankText = Line(sg, "Rank", "Rank :");
		sc.rankXpText = Line(sg, "Rank Exp", "Rank exp :");
		sc.nextRankText = Line(sg, "Next Rank", "Next rank :");
		sc.scoreBar = Bar(sg, "Rank Bar", StatusBar.Type.Prestige);
		Btn(sg, "Next", sc.NextPanel);

		// Shop
		var sh = Win<ShopPanel>(canvas, "Shop");
		sh.coins = Txt(sh.gameObject, "Coins");
		sh.gems = Txt(sh.gameObject, "Gems");
		sh.tabMenu = Go("Tabs", sh.gameObject);
		var content = Go("Content", sh.gameObject);
		sh.panelContent = (RectTransform)content.transform;
		// Only the Items tab starts active. Each tab button activates its own tab and turns off
		// the other one. k copies i because the lambdas run later, after the loop has moved i to
		// 2, and tabs[2] would be out of range.
		var tabs = sh.tabContents = new[] { Go("Items", content), Go("Gem Packs", content, false) };
		for (int i = 0; i < 2; i++) {
			int k = i;
			Btn(sh.tabMenu, tabs[i].name, () => { tabs[k].SetActive(true); tabs[1 - k].SetActive(false); });
		}
		sh.shopContents = Go("List", tabs[0]);
		sh.shopLayout = sh.shopContents.AddComponent<LayoutGroup>();
		// This scrollbar is not put in scrolls, so Program's scroll command only changes its value
		// and calls nothing.
		sh.shopScrollbar = Add<Scrollbar>(tabs[0], "Scroll");
		sh.gemContents = Go("List", tabs[1]);
		sh.restoreButton = Btn(sh.gameObject, "Restore", sh.RestorePurchases);
		sh.shopPrefab = shopItem;
		sh.shopGroupPrefab = shopGroup;
		sh.gemSprite = Spr("gem");
		Close(sh);

		// Items
		var eq = Win<EquipPanel>(canvas, "Items");
		eq.equipSlots = Go("Equipped", eq.gameObject);
		eq.invSlots = Go("Inventory", eq.gameObject);
		eq.itemPrefab = itemPrefab;
		Btn(eq.gameObject, "Sell All", eq.SellAll);
		Close(eq);

		// Character
		var ch = Win<CharacterPanel>(canvas, "Character");
		var cg = ch.gameObject;
		ch.header = Txt(cg, "Header");
		var attrs = Go("Attributes", cg);
		// The Attributes tab starts visible and Abilities hidden; the two tab buttons swap them.
		var abils = ch.abilitiesTab = Go("Abilities", cg, false);
		ch.rank = Txt(attrs, "Rank");
		ch.rank_xp = Txt(attrs, "Rank Exp");
		ch.level = Txt(attrs, "Level");
		ch.xp = Txt(attrs, "XP");
		ch.attack = Txt(attrs, "Attack");
		ch.health = Txt(attrs, "Health");
		ch.regen = Txt(attrs, "Regen");
		ch.crit_chance = Txt(attrs, "Crit Chance");
		ch.crit_damage = Txt(attrs, "Crit Damage");
		ch.auto_rate = Txt(attrs, "Auto Attacks");
		ch.abilityObjs = new GameObject[6];
		ch.abilityIcons = new Image[6];
		ch.abilityNames = new Text[6];
		ch.abilityDescs = new Text[6];
		for (int i = 0; i < 6; i++) {
			// The Upgrades header goes in before the fourth row, so the children of Abilities are
			// Ability 1 to 3, then Upgrades, then Ability 4 to 6, and index paths count the
			// header.
			if (i == 3) ch.upgradeHeader = Txt(abils, "Upgrades", "Upgrades").gameObject;
			var row = ch.abilityObjs[i] = Go("Ability " + (i + 1), abils);
			ch.abilityIcons[i] = Img(row, "Icon");
			ch.abilityNames[i] = Txt(row, "Name");
			ch.abilityDescs[i] = Txt(row, "Desc");
		}
		var chTabs = Go("Tabs", cg);
		Btn(chTabs, "Abilities", () => { abils.SetActive(true); attrs.SetActive(false); });
		Btn(chTabs, "Attributes", () => { attrs.SetActive(true); abils.SetActive(false); });
		Btn(cg, "Help", ch.GoHelp);
		Close(ch);

		// Achievements
		var ac = Win<AchievementsPanel>(canvas, "Achievements");
		ac.itemList = (RectTransform)Go("List", ac.gameObject).transform;
		ac.itemPrefab = achItem;
		// When Program sets this scrollbar, the new value v goes to the list as the position (0,
		// v).
		scrolls[Add<Scrollbar>(ac.gameObject, "Scroll")] = v => ac.UpdateVisibleList(new Vector2(0, v));
		Close(ac);

		// Statistics
		var st = Win<StatsPanel>(canvas, "Statistics");
		st.enemies = Txt(st.gameObject, "Enemies");
		st.bosses = Txt(st.gameObject, "Bosses");
		st.coins = Txt(st.gameObject, "Coins");
		st.bestRank = Txt(st.gameObject, "Best Rank");
		st.rank = new Text[4];
		st.rankExp = new Text[4];
		st.campaign = new Text[4];
		st.endless = new Text[4];
		st.bossLair = new Text[4];
		for (int i = 0; i < 4; i++) {
			// One row per class, in PlayerClass order without NONE, so st.rank[0] belongs to
			// Warrior.
			var row = Go(new[] { "Warrior", "Mage", "Rogue", "Cleric" }[i], st.gameObject);
			st.rank[i] = Txt(row, "Rank");
			st.rankExp[i] = Txt(row, "Rank Exp");
			st.campaign[i] = Txt(row, "Campaign");
			st.endless[i] = Txt(row, "Endless");
			st.bossLair[i] = Txt(row, "Boss Lair");
		}
		Close(st);

		// Settings
		var se = Win<SettingsPanel>(canvas, "Settings");
		se.effectsVolume = Add<Slider>(se.gameObject, "Volume");
		// Every change to the slider saves the settings; the toggles below save the same way
		// through Tog.
		se.effectsVolume.onValueChanged.AddListener(v => se.SaveSettings());
		se.effectsValue = Txt(se.effectsVolume.gameObject, "Value");
		se.confirmBuy = Tog(se.gameObject, "Confirm Buy", se.SaveSettings);
		se.confirmSell = Tog(se.gameObject, "Confirm Sell", se.SaveSettings);
		se.abilityCounters = Tog(se.gameObject, "Ability Counters", se.SaveSettings);
		se.xdebug = Txt(se.gameObject, "Debug");
		Close(se);

		// Help
		var hp = g.help = Win<HelpPanel>(canvas, "Help");
		hp.scrollbar = Add<Scrollbar>(hp.gameObject, "Scroll");
		hp.contents = Go("Contents", hp.gameObject);
		hp.helpItemPrefab = helpItem;
		hp.bottomPadding = (RectTransform)Go("Padding", hp.contents).transform;
		Close(hp);

		// Stones popup
		var sp = g.stonesPopup = player.stonesPopup = prep.stonesPopup = Win<StonesPopup>(canvas, "StonesPopup");
		var body = Go("Dialog", sp.gameObject);
		Btn(body, "X", sp.ExitDialog);
		sp.title = Txt(body, "Title");
		sp.gemsDisplay = Txt(body, "Gems");
		sp.images = new ItemImageController[4];
		sp.prices = new Text[4];
		for (int i = 0; i < 4; i++) {
			int k = i;
			// The buttons are named x1, x5, x10 and x25, and each passes its index, so clicking
			// "x10" calls ButtonClicked(2).
			b = Btn(body, "x" + new[] { 1, 5, 10, 25 }[i], () => sp.ButtonClicked(k));
			sp.images[i] = ItemImage(b, "Image");
			sp.prices[i] = Txt(b, "Price");
		}

		// Gems popup
		var gp = g.gemsPopup = Win<GemsPopup>(canvas, "GemsPopup");
		body = Go("Dialog", gp.gameObject);
		Btn(body, "X", gp.ExitDialog);
		gp.desc = Txt(body, "Desc");
		gp.gemSprite = Spr("gem");
		gp.images = new ItemImageController[6];
		gp.prices = new Text[6];
		for (int i = 0; i < 6; i++) {
			// sku is declared inside the loop, so each of the six buttons buys its own pack. The
			// button is named after that pack's display name from PurchaseController.details.
			string sku = PurchaseController.SKU_LIST[i];
			b = Btn(body, PurchaseController.details[sku].name, () => gp.BuyGems(sku));
			gp.images[i] = ItemImage(b, "Image");
			gp.prices[i] = Txt(b, "Price");
		}

		// Main popup; its image sits in the dialog body, which CloseControl moves
		var pd = g.mainPopup = Win<PopupDialog>(canvas, "PopupDialog");
		body = Go("Dialog", pd.gameObject);
		pd.closeX = Btn(body, "X", pd.ExitDialog);
		pd.title = Txt(body, "Title");
		pd.image = ItemImage(body, "Image");
		pd.desc = Txt(body, "Desc");
		// The description text gets a Button, so Program can click it and Dump marks it as a
		// button with its own text.
		OnClick(pd.desc.gameObject, pd.ClickedText);
		pd.deltaLines = new GameObject[7];
		for (int i = 0; i < 7; i++) {
			pd.deltaLines[i] = Go("Delta " + i, body);
			Txt(pd.deltaLines[i], "Label");
			Txt(pd.deltaLines[i], "Value");
		}
		pd.priceLine = Go("Price", body);
		Txt(pd.priceLine, "Text");
		Img(pd.priceLine, "Icon");
		pd.coinSprite = Spr("coin");
		pd.coinColor = new Color(1, 0.85f, 0);
		pd.gemSprite = Spr("gem");
		pd.gemColor = new Color(0.85f, 0.4f, 1);
		// The checkbox has both a Toggle and a Button. Program.Click presses the Button when one
		// exists, so a click goes to ToggleCheckbox rather than setting the Toggle directly.
		pd.checkbox = Add<Toggle>(body, "Checkbox");
		OnClick(pd.checkbox.gameObject, pd.ToggleCheckbox);
		pd.checkboxText = Txt(pd.checkbox.gameObject, "Text");
		pd.buttons = new GameObject[3];
		for (int i = 0; i < 3; i++) {
			int k = i;
			// Buttons are named Button0 to Button2, and each passes its index to ButtonClicked.
			pd.buttons[i] = Btn(body, "Button" + i, () => pd.ButtonClicked(k));
		}

		// Privacy panel, over everything
		var pp = privacy.privacyPanel = Go("PrivacyPanel", canvas, false);
		privacy.privacyText = Txt(pp, "Text");
		Btn(pp, "Web", privacy.ShowWebPolicy);
		Btn(pp, "Close", () => pp.SetActive(false));

		// HUD window buttons
		foreach (var w in new GameObject[] { sh.gameObject, eq.gameObject, cg, ac.gameObject, st.gameObject, se.gameObject, hp.gameObject })
			Btn(hud, w.name, () => g.OpenPanel(w));
	}

	/// <summary>
	/// Returns the button's CanvasGroup so the class menu can lock that class, which Dump then
	/// shows as locked.
	/// </summary>
	static CanvasGroup ClassButton(ClassMenuController cm, string name, Action a, out Text line1, out Text line2) {
		var b = Btn(cm.gameObject, name, a);
		line1 = Txt(b, "Line1");
		line2 = Txt(b, "Line2");
		return b.AddComponent<CanvasGroup>();
	}
}
