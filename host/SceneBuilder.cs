/*
 * Builds the game's one scene in code. An inactive Canvas root gets each manager, view and popup
 * as a child, and Build then wires by hand the parts whose layout or values matter. Every
 * component it makes goes into toFill. Build then empties that queue through Fill, which walks
 * each script's serialized fields and creates children, singleton references, loaded assets and
 * arrays. Because filling can make and queue new children, the loop runs until nothing is left.
 * Fixed values come next, then the views are hidden and configure runs, and the root is activated
 * last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part of loading the game's one scene: builds it in code, fills every
/// serialized reference as the scene holds it, then activates it so the scripts wake.
/// </summary>
public static class SceneBuilder
{
	// Localization and ApplicationController wake first; the data managers before their readers.
	static readonly Type[] Managers =
	{
		typeof(Localization), typeof(ApplicationController), typeof(LevelSerialization), typeof(PlayerProgressManager),
		typeof(BuildTypeSettings), typeof(TreasuryController), typeof(GrannyController), typeof(ViewManager),
		typeof(AudioController), typeof(InAppController), typeof(ShopManager), typeof(OffersController),
		typeof(ServerConfig), typeof(NotificationController), typeof(TransferProgressFlow), typeof(ABTestsManager),
		typeof(BraviNor.ConsoleUtils), typeof(SyncController), typeof(ObjectsPool), typeof(Jallaren)
	};

	/// <summary>
	/// Screens and popups, each added as its own child of the root and named after its type;
	/// CircleView is added apart from these, under circleContainer.
	/// </summary>
	static readonly Type[] Views =
	{
		typeof(MainMenu), typeof(PacksMenuView), typeof(LevelsMenuView), typeof(GameView), typeof(ShopView),
		typeof(SettingsMenuView), typeof(AuthorsView), typeof(ConnectUsView), typeof(TreasuryView), typeof(TestWindowView),
		typeof(PopUp), typeof(InputPopUp), typeof(OfferPopup), typeof(MasterPackPopup), typeof(PackAvaliblePopUp),
		typeof(BossStartPopup), typeof(FinishGamePopup), typeof(TreasureInfoPopup), typeof(TreasureRecievedPopup),
		typeof(JonesPopup), typeof(RecomendationPopup)
	};

	// Array sizes the code indexes.
	static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int>
	{
		{ "AudioController.sounds", Enum.GetValues(typeof(SoundType)).Length }, { "AudioController.music", 2 },
		{ "TreasuryController.gemsHex", 17 }, { "TreasuryController.gemsClean", 17 },
		{ "TreasuryView.treasureImageTints", 17 }, { "MainMenu.shineImgs", 1 }
	};

	/// <summary>
	/// One PackView per id, created in this order and named by it; the third also serves as the
	/// master pack popup's view.
	/// </summary>
	static readonly string[] PackIds = { "pack1", "pack2", "pack3", "pack4" };

	/// <summary>
	/// Components waiting for Fill. Add, Child and the prefab builders enqueue here, and Fill can
	/// enqueue more through Make, so Build drains it in a loop.
	/// </summary>
	static readonly Queue<Component> toFill = new Queue<Component>();

	// configure, if given, sets the scene's serialized values (build settings) before it wakes.
	public static GameObject Build(Action configure = null)
	{
		// The root stays inactive until every reference is set, so no script under it wakes with
		// empty fields.
		GameObject root = new GameObject("Canvas");
		root.SetActive(false);
		root.AddComponent<Canvas>();
		((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		// The prefab holder is never activated here, so the cell, granny and level templates under
		// it stay inert.
		GameObject prefabs = new GameObject("Prefabs");
		prefabs.SetActive(false);

		foreach (Type type in Managers)
		{
			Add(root.transform, type, type.Name);
		}
		// Holds CircleView; TreasuryView is given it, and it is hidden before the root goes live.
		GameObject circleContainer = new GameObject("circleContainer");
		circleContainer.transform.SetParent(root.transform);
		// The views are kept in a list so that all of them can be deactivated before activation.
		List<GameObject> views = Views.Select(type => Add(root.transform, type, type.Name).gameObject).ToList();
		views.Add(Add(circleContainer.transform, typeof(CircleView), "CircleView").gameObject);
		// HUD sits inside CircleView; Singleton.inst finds CircleView although it is still
		// inactive.
		Add(Singleton<CircleView>.inst.transform, typeof(HUD), "HUD");

		PacksMenuView packsMenu = Singleton<PacksMenuView>.inst;
		packsMenu.gameObject.AddComponent<TextEqualer>().Texts = new Text[0];
		// The packs are set before Fill, so Fill sees a live array and leaves it alone.
		packsMenu.packs = PackIds.Select(id => (PackView)Add(packsMenu.transform, typeof(PackView), id)).ToArray();
		for (int i = 0; i < PackIds.Length; i++) packsMenu.packs[i].packId = PackIds[i];
		Singleton<MasterPackPopup>.inst.MasterPackView = packsMenu.packs[2];
		Singleton<LevelsMenuView>.inst.gameObject.AddComponent<Image>();
		foreach (Type type in new[] { typeof(SoundButton), typeof(MusicButton), typeof(NotificationsButton), typeof(SyncButton) })
		{
			Add(Singleton<SettingsMenuView>.inst.transform, type, type.Name);
		}
		Singleton<TreasuryView>.inst.circleContainer = circleContainer;
		// A rub on the treasure info popup opens the treasury circle. The detector is added
		// directly, not through Add, so it is queued by hand.
		RubDetector rub = (RubDetector)Singleton<TreasureInfoPopup>.inst.gameObject.AddComponent(typeof(RubDetector));
		rub.OnRubTriggered = new UnityEvent();
		rub.OnRubTriggered.AddListener(() => Singleton<TreasuryView>.inst.OpenCircle());
		toFill.Enqueue(rub);
		// Set before the fill so an Outline can go on it; Fill keeps any field that already holds
		// a live object.
		Singleton<MainMenu>.inst.treasuryBtn = Child<Image>(Singleton<MainMenu>.inst.transform, "treasuryBtn");
		Singleton<MainMenu>.inst.treasuryBtn.gameObject.AddComponent<Outline>();
		Singleton<ShopView>.inst.giftImage = Child<Image>(Singleton<ShopView>.inst.transform, "giftImage");
		Singleton<ShopView>.inst.offerImage = Child<Image>(Singleton<ShopView>.inst.transform, "offerImage");
		Singleton<ShopView>.inst.offerTipText = Child<Text>(Singleton<ShopView>.inst.offerImage.transform, "offerTipText"); // the tip is on the offer
		Singleton<ShopView>.inst.giftImage.gameObject.AddComponent<Outline>();

		GameView game = Singleton<GameView>.inst;
		game.background = Child<RectTransform>(game.transform, "background");
		game.background.sizeDelta = new Vector2(Screen.width, Screen.height);
		game.hintBtn = Child<Button>(game.transform, "hintBtn");
		// The hint count text goes inside a badge inside the hint button, not directly under the
		// game view.
		game.hintsCountText = Child<Text>(Child<Image>(game.hintBtn.transform, "badge").transform, "hintsCountText");
		game.board = Child<GameBoard>(game.transform, "board");
		// The cell template the board copies; see CellPrefab.
		game.board.CellSocketPrefab = CellPrefab(prefabs.transform);
		game.board.background = Child<Image>(game.board.transform, "background");
		game.board.background.rectTransform.sizeDelta = new Vector2(1000, 1000);
		Singleton<GrannyController>.inst.grannyPrefabUp = GrannyPrefab(prefabs.transform, "grannyUp");
		Singleton<GrannyController>.inst.grannyPrefabDown = GrannyPrefab(prefabs.transform, "grannyDown");
		GameObject level = new GameObject("Level");
		level.transform.SetParent(prefabs.transform);
		// The level template, with an Image as its background, is the "Levels" pool's prefab.
		level.AddComponent<LevelView>().background = level.AddComponent<Image>();
		toFill.Enqueue(level.GetComponent<LevelView>());
		Singleton<ObjectsPool>.inst.pools = new[] { new ObjectsPool.Pool { poolName = "Levels", prefab = level } };

		// Each Fill can enqueue new children, and those are filled in turn.
		while (toFill.Count > 0)
		{
			Fill(toFill.Dequeue());
		}
		// These run after the fill because offerBtn, input and the finish panel parts only exist
		// once Fill has made them.
		Singleton<OffersController>.inst.offerBtns = new[] { packsMenu.offerBtn, Singleton<LevelsMenuView>.inst.offerBtn };
		Singleton<InputPopUp>.inst.input.textComponent = Child<Text>(Singleton<InputPopUp>.inst.input.transform, "Text");
		// Set before configure runs, so a command-line setting can still override these values.
		Singleton<BuildTypeSettings>.inst.AdvancedLastLevel = "2-32";
		Singleton<BuildTypeSettings>.inst.MasterLastLevel = "3-2";
		game.hintText.enabled = false; // the hint-mode caption is off until hint mode starts
		// The finish panel's treasury tutorial and prize stay hidden until a boss win shows them.
		game.finishPanel.tutorial.SetActive(false);
		game.finishPanel.prizeImage.gameObject.SetActive(false);
		game.finishPanel.prizeShine.gameObject.SetActive(false);
		views.ForEach(v => v.SetActive(false));
		circleContainer.SetActive(false);
		// Runs after every default is set, so its values win, and before activation, so the
		// scripts read them when they wake.
		if (configure != null) configure();
		// Activation comes last so the scripts wake with everything in place.
		root.SetActive(true);
		return root;
	}

	static Component Add(Transform parent, Type type, string name)
	{
		// A child named as given and sized to the screen. Its component is queued for Fill and
		// returned.
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
		Component c = go.AddComponent(type);
		toFill.Enqueue(c);
		return c;
	}

	static T Child<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
		if (typeof(T) == typeof(Button))
		{
			go.AddComponent<Button>().image = go.AddComponent<Image>();
		}
		T c = go.GetComponent<T>() ?? go.AddComponent<T>();
		toFill.Enqueue(c);
		return c;
	}

	/// <summary>
	/// Fills the serialized fields of a game script that the scene leaves empty: a part of the
	/// screen becomes a child object, a manager or view points at the scene's one instance, and
	/// art is a blank placeholder.
	/// </summary>
	static void Fill(Component c)
	{
		// Walks up the class chain while the declaring class is in the host's or the game's
		// assembly, so the fields of engine base classes are left alone.
		for (Type t = c.GetType(); t.Assembly == typeof(SceneBuilder).Assembly || t.Assembly == typeof(ApplicationController).Assembly; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Only public or [SerializeField] fields are filled, as Unity serializes them.
				// Transform fields are skipped whatever they are.
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField)) || f.FieldType == typeof(Transform))
				{
					continue;
				}
				object value = f.GetValue(c);
				// A Unity object counts as set only if it is alive. Any other value counts as set
				// when it is not null, so value-type fields and initialized fields are always
				// kept.
				if (value is UnityEngine.Object ? (bool)(UnityEngine.Object)value : value != null)
				{
					continue;
				}
				if (f.FieldType.IsArray)
				{
					Type element = f.FieldType.GetElementType();
					int size;
					// A key that is not listed leaves size at 0, which gives an empty array. For
					// example, TreasuryController.gemsHex gets 17 elements, named gemsHex0 to
					// gemsHex16.
					ArraySizes.TryGetValue(t.Name + "." + f.Name, out size);
					Array array = Array.CreateInstance(element, size);
					for (int i = 0; i < size; i++) array.SetValue(Make(c, element, f.Name + i), i);
					f.SetValue(c, array);
				}
				else
				{
					// Make gives null for types it cannot build, such as strings or plain classes,
					// and those fields stay null.
					object made = Make(c, f.FieldType, f.Name);
					if (made != null) f.SetValue(c, made);
				}
			}
		}
	}

	static object Make(Component owner, Type type, string name)
	{
		// A GameObject field becomes an empty child named after the field, with a RectTransform.
		if (type == typeof(GameObject))
		{
			return Child<RectTransform>(owner.transform, name).gameObject;
		}
		if (type == typeof(Sprite) || type == typeof(Font) || type == typeof(AudioClip))
		{
			// Assets are loaded by field name.
			return Resources.Load(name, type);
		}
		if (type == typeof(UnityEvent))
		{
			return new UnityEvent();
		}
		if (!typeof(Component).IsAssignableFrom(type))
		{
			return null;
		}
		// A singleton type points at its existing instance, even an inactive one. If it has none
		// yet, it falls through and gets a new child like any other component.
		if (IsSingleton(type) && Resources.FindObjectsOfTypeAll(type).Length > 0)
		{
			return Resources.FindObjectsOfTypeAll(type)[0];
		}
		// Child<T> is called through reflection because the type is known only at run time;
		// LabelParent chooses where the child goes.
		return typeof(SceneBuilder).GetMethod("Child", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type).Invoke(null, new object[] { LabelParent(owner, name), name });
	}

	/// <summary>
	/// A button's label (OkText beside OkButton or OkBtn) sits inside the button, so hiding the
	/// button hides it.
	/// </summary>
	static Transform LabelParent(Component owner, string name)
	{
		// For example, "okText" gives the prefix "ok". A public Button field named okButton or
		// okBtn (case ignored, Button tried first) is made if it is empty, and the text goes
		// inside it. Any other name goes under the owner.
		string prefix = name.EndsWith("Text") ? name.Substring(0, name.Length - 4) : null;
		foreach (string suffix in new[] { "Button", "Btn" })
		{
			FieldInfo f = prefix == null ? null : owner.GetType().GetField(prefix + suffix, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
			if (f != null && f.FieldType == typeof(Button))
			{
				if (!(Button)f.GetValue(owner)) f.SetValue(owner, Make(owner, typeof(Button), f.Name));
				return ((Button)f.GetValue(owner)).transform;
			}
		}
		return owner.transform;
	}

	static bool IsSingleton(Type type)
	{
		// Any depth of inheritance from Singleton<> counts.
		for (Type t = type; t != null; t = t.BaseType)
		{
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>)) return true;
		}
		return false;
	}

	/// <summary>
	/// The board cell: a BoardCell on its own Image, its BoardHex as a child on its own Image with a
	/// CanvasGroup, six edge Images named after LineDirectionType each with its light Image as
	/// first child, and the highlight.
	/// </summary>
	static GameObject CellPrefab(Transform prefabs)
	{
		GameObject cell = new GameObject("Cell");
		cell.transform.SetParent(prefabs);
		BoardCell boardCell = cell.AddComponent<BoardCell>();
		boardCell.background = cell.AddComponent<Image>();
		boardCell.background.sprite = Resources.Load<Sprite>("cell");
		GameObject hex = new GameObject("Hex");
		hex.transform.SetParent(cell.transform);
		boardCell.boardHex = hex.AddComponent<BoardHex>();
		boardCell.boardHex.background = hex.AddComponent<Image>();
		hex.AddComponent<CanvasGroup>();
		// Only directions that BoardHex also has as a field get an edge; each edge's "light" child
		// is created right after it, so it is its first child.
		foreach (string direction in Enum.GetNames(typeof(LineDirectionType)).Where(d => typeof(BoardHex).GetField(d) != null))
		{
			Image line = Child<Image>(hex.transform, direction);
			Child<Image>(line.transform, "light");
			typeof(BoardHex).GetField(direction).SetValue(boardCell.boardHex, line);
		}
		// Fill completes whatever these two leave empty.
		toFill.Enqueue(boardCell);
		toFill.Enqueue(boardCell.boardHex);
		return cell;
	}

	static GameObject GrannyPrefab(Transform prefabs, string name)
	{
		GameObject granny = new GameObject(name);
		granny.transform.SetParent(prefabs);
		// The granny template gets a GrannyPrefab script, queued so that Fill sets its fields.
		toFill.Enqueue(granny.AddComponent<GrannyPrefab>());
		return granny;
	}
}
