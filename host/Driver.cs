using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Applies the typed commands to the running scene as the player's touches and the phone would,
/// and describes what the screen shows.
/// </summary>
public static class Driver
{
	public const float FrameTime = 1f / 60f;

	public static void Frames(float seconds)
	{
		for (float t = 0; t < seconds; t += FrameTime)
		{
			EngineLoop.Frame(FrameTime);
		}
	}

	public static string[] Words(string line)
	{
		return line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
	}

	public static void Execute(string line)
	{
		string[] words = Words(line);
		if (words.Length == 0) return;
		switch (words[0])
		{
			case "press": Press(words[1], words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null); break;
			case "tap": Tap(int.Parse(words[1])); break;
			case "drag": Drag(int.Parse(words[1]), int.Parse(words[2])); break;
			case "touch": Input.SimulateTouch(new Vector2(Number(words[1]), Number(words[2]))); break;
			case "release": Input.SimulateRelease(); break;
			case "back": Input.SimulateKeyDown(KeyCode.Escape); break;
			case "wait": Frames(Number(words[1])); return;
			case "pause": EngineLoop.SendApplicationPause(true); break;
			case "resume":
				LocalNotifications.OpenedFromId = words.Length > 1 ? int.Parse(words[1]) : 0;
				EngineLoop.SendApplicationPause(false);
				break;
			case "quit": EngineLoop.Quit(); return;
			default: throw new ArgumentException("unknown command: " + words[0]);
		}
		EngineLoop.Frame(FrameTime);
	}

	public static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Calls a public method of the active component of that class, on the object of that name or
	/// showing that text where several are active, as its button would.
	/// </summary>
	public static void Press(string target, string method, string arg)
	{
		string[] parts = target.Split(':');
		Type type = typeof(ApplicationController).Assembly.GetType(parts[0]) ?? typeof(ApplicationController).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
		if (type == null) throw new ArgumentException("no class " + parts[0]);
		Component component = Resources.FindObjectsOfTypeAll(type).Cast<Component>()
			.FirstOrDefault(c => c.gameObject.activeInHierarchy && (parts.Length == 1 || c.name == parts[1] || ShownTexts(c).Contains(parts[1])
				|| c is LevelView level && level.GetLevelItemInfo()?.title == parts[1]));
		if (component == null) throw new ArgumentException("nothing active is " + target);
		MethodInfo info = type.GetMethods().FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (arg == null ? 0 : 1));
		if (info == null) throw new ArgumentException(type.Name + " has no method " + method + (arg == null ? "()" : "(argument)"));
		object[] args = arg == null ? new object[0] : new[] { Value(arg, info.GetParameters()[0].ParameterType) };
		info.Invoke(component, args);
	}

	/// <summary>A typed word as a value of the given type: an enum member's name, a bool, a number or a string.</summary>
	public static object Value(string text, Type type)
	{
		return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>The texts a component shows, as Describe prints them.</summary>
	static IEnumerable<string> ShownTexts(Component c)
	{
		return c.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).Select(t => t.text.Replace("\n", " "));
	}

	public static BoardCell Cell(int index)
	{
		return Singleton<GameBoard>.inst.GetBoardCell(index);
	}

	public static void Tap(int index)
	{
		BoardHex hex = Cell(index).boardHex;
		PointerEventData e = new PointerEventData(null);
		hex.OnPointerDown(e);
		hex.OnClick();
		hex.OnPointerUp(e);
	}

	public static void Drag(int from, int to)
	{
		BoardHex hex = Cell(from).boardHex;
		BoardCell target = Cell(to);
		PointerEventData e = new PointerEventData(null);
		hex.OnBeginDrag(e);
		hex.OnDrag(e);
		if (target.boardHex != null) target.boardHex.OnPointerEnter(e);
		target.OnDrop(e);
		hex.OnEndDrag(e);
	}

	/// <summary>
	/// The current view, each open popup with the texts and buttons shown in them, the board while the game
	/// view is shown, and the URLs opened.
	/// </summary>
	public static string Describe()
	{
		StringBuilder sb = new StringBuilder();
		IView view = Singleton<ViewManager>.inst.CurrentView;
		sb.AppendLine("VIEW " + (view == null ? "none" : view.GetType().Name));
		foreach (MonoBehaviour shown in Resources.FindObjectsOfTypeAll<MonoBehaviour>().Where(m => (m is IView || m is IPopup) && m.gameObject.activeInHierarchy))
		{
			string texts = string.Join(" | ", ShownTexts(shown));
			sb.AppendLine((shown is IView ? "  view " : "  popup ") + shown.GetType().Name + ": " + texts);
			string buttons = string.Join(" ", shown.GetComponentsInChildren<RectTransform>().Select(r => r.name).Where(n => n.EndsWith("Btn") || n.EndsWith("Button")));
			if (buttons.Length > 0) sb.AppendLine("    buttons: " + buttons);
		}
		if (view is GameView)
		{
			foreach (BoardCell cell in Singleton<GameBoard>.inst.GetComponentsInChildren<BoardCell>().OrderBy(c => c.cellIndex))
			{
				sb.AppendLine("  " + CellText(cell));
			}
		}
		foreach (string url in EngineLoop.OpenedUrls)
		{
			sb.AppendLine("URL " + url);
		}
		EngineLoop.OpenedUrls.Clear();
		return sb.ToString();
	}

	static string CellText(BoardCell cell)
	{
		HexInfo hex = cell.boardHex == null || cell.boardHex.cellInfo == null ? null : cell.boardHex.cellInfo.hexInfo;
		if (hex == null) return "cell " + cell.cellIndex + ": empty";
		string edges = string.Join(" ", hex.RealValues.Where(d => hex.GetColor(d) != LineColorType.NoColor).Select(d => d + "=" + hex.GetColor(d)));
		return "cell " + cell.cellIndex + ": " + edges + (hex.@fixed ? " fixed" : "") + (cell.isSolved() ? " solved" : "");
	}
}
