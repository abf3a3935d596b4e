// Stands in for the Unity player's start, input and OS side: frames, touches, the back key, UI clicks,
// app pause/resume/quit, network reachability, plus a text dump of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Turns text commands into frames, input and application messages on UnityHost, and writes what
/// the screen shows as plain text.
/// </summary>
public static class Host
{
	/// <summary>
	/// Time advances in fixed steps at 60 per second. For example, "wait 1" runs RoundToInt(1 /
	/// (1/60)) = 60 steps, "wait 0.01" rounds 0.6 up to 1 step, and a negative wait runs none.
	/// </summary>
	private const float Frame = 1f / 60f;

	/// <summary>The player's start: the scene loaded, the first frame, the start-up focus.</summary>
	public static void Launch(string[] buildFlags)
	{
		// The scene is built before the first step, so that frame runs on the finished objects;
		// the focus message follows it.
		Scene.Build(buildFlags);
		UnityHost.Step(Frame);
		UnityHost.SendMessageToAll("OnApplicationFocus", true);
	}

	public static void Execute(string line, TextWriter output)
	{
		// Blank lines and lines starting with "#" are skipped without being echoed; every other
		// line is echoed with "> " before it runs.
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		output.WriteLine("> " + line);
		// The quit state is read before the command, so OnApplicationQuit is sent only by the
		// command that first sets QuitRequested.
		var quitting = Application.QuitRequested;
		// Splits only at the first space. For example, "click SettingsPopup.OnX true" gives the
		// command "click" and the argument "SettingsPopup.OnX true"; with no space the argument is
		// null.
		var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		var argument = parts.Length > 1 ? parts[1].Trim() : null;
		try
		{
			switch (parts[0])
			{
				case "wait":
					// A missing argument makes float.Parse throw, which the catch below reports as
					// an error line.
					var frames = Mathf.RoundToInt(float.Parse(argument, CultureInfo.InvariantCulture) / Frame);
					for (var i = 0; i < frames; i++)
					{
						UnityHost.Step(Frame);
					}
					break;
				case "tap":
					// Input commands advance one frame after the input; pause, resume, offline and
					// online change state without a frame step.
					UnityHost.Tap();
					UnityHost.Step(Frame);
					break;
				case "back":
					UnityHost.PressKey(KeyCode.Escape);
					UnityHost.Step(Frame);
					break;
				case "click":
					Click(argument, output);
					UnityHost.Step(Frame);
					break;
				case "pause":
					// Pausing sends focus loss before the pause, and resume sends them in the
					// reverse order.
					UnityHost.SendMessageToAll("OnApplicationFocus", false);
					UnityHost.SendMessageToAll("OnApplicationPause", true);
					break;
				case "resume":
					UnityHost.SendMessageToAll("OnApplicationPause", false);
					UnityHost.SendMessageToAll("OnApplicationFocus", true);
					break;
				case "offline":
					Application.internetReachability = NetworkReachability.NotReachable;
					break;
				case "online":
					Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
					break;
				case "dump":
					Dump(output);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					output.WriteLine("error: unknown command: " + parts[0]);
					break;
			}
		}
		catch (Exception e)
		{
			// Failures become an "error:" line on the output with the exception type and message;
			// the full exception goes to standard error, and the quit check below still runs.
			output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}
		if (!quitting && Application.QuitRequested)
		{
			UnityHost.SendMessageToAll("OnApplicationQuit");
		}
	}

	/// <summary>`Component[#N].Method [argument]`: presses the UI button (or sets the toggle to the argument) that
	/// calls Method on the Nth active component of that type; dropped while the screen is locked, when no
	/// control calls it, or when every such control is inactive, disabled, not interactable or covered by the
	/// top open popup.</summary>
	private static void Click(string spec, TextWriter output)
	{
		var parts = (spec ?? string.Empty).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		// The method is the text after the last dot. For example, "ThemeItem#2.OnClick" gives the
		// type part "ThemeItem#2" and the method "OnClick".
		var dot = parts.Length > 0 ? parts[0].LastIndexOf('.') : -1;
		if (dot < 0)
		{
			output.WriteLine("error: usage: click Component[#N].Method [argument]");
			return;
		}
		var typeName = parts[0].Substring(0, dot);
		var methodName = parts[0].Substring(dot + 1);
		// The index counts from 1: "#2" skips one match, and with no "#" the first match is taken.
		var index = 1;
		var hash = typeName.IndexOf('#');
		if (hash >= 0)
		{
			index = int.Parse(typeName.Substring(hash + 1));
			typeName = typeName.Substring(0, hash);
		}

		// Matches by short type name over components of active objects, in SceneObjects order.
		var target = SceneTools.SceneObjects()
			.Where(go => go.activeInHierarchy)
			.SelectMany(go => go.GetComponents<MonoBehaviour>())
			.Where(c => c.GetType().Name == typeName)
			.Skip(index - 1)
			.FirstOrDefault();
		if (target == null)
		{
			output.WriteLine("dropped: no active " + typeName + " #" + index);
			return;
		}
		// A control qualifies only if one of its persistent listeners targets this exact component
		// with this method name.
		var controls = SceneTools.SceneObjects().SelectMany(Controls)
			.Where(c => Enumerable.Range(0, c.call.GetPersistentEventCount())
				.Any(i => c.call.GetPersistentTarget(i) == (UnityEngine.Object)target && c.call.GetPersistentMethodName(i) == methodName))
			.ToList();
		if (controls.Count == 0)
		{
			output.WriteLine("dropped: no control calls " + typeName + "." + methodName);
			return;
		}
		// The lock check comes after the lookups, so a missing target or control is reported
		// before a locked screen.
		if (ScreenLock.Instance.IsActive)
		{
			output.WriteLine("dropped: screen locked");
			return;
		}

		// The top popup is the last entry of the ViewManager's openPopups list, or null when no
		// popup is open.
		var top = ((List<BasePopup>)SceneTools.Get(ViewManager.Instance, "openPopups")).LastOrDefault();
		// Returns the first reason that applies, in the order inactive, disabled, not
		// interactable, covered; null means the control can be pressed. A control inside the top
		// popup's hierarchy is never covered.
		string Blocked(Selectable c) => !c.gameObject.activeInHierarchy ? "inactive" : !c.enabled ? "disabled" : !c.interactable ? "not interactable"
			: top != null && !SceneTools.Hierarchy(top.transform).Contains(c.gameObject) ? "covered by " + top.GetType().Name : null;
		var pressed = controls.FirstOrDefault(c => Blocked(c.control) == null);
		// When no control passes, pressed is the default tuple with a null control, and the reason
		// given is the first matching control's.
		if (pressed.control == null)
		{
			output.WriteLine("dropped: " + controls[0].control.name + " is " + Blocked(controls[0].control));
			return;
		}
		// Toggles need "true" or "false" as the argument; a missing one throws, and Execute
		// reports it.
		if (pressed.call is UnityEvent<bool> toggle)
		{
			toggle.Invoke(bool.Parse(parts.Length > 1 ? parts[1] : throw new ArgumentException("a toggle is set to true or false")));
		}
		else
		{
			((UnityEvent)pressed.call).Invoke();
		}
	}

	/// <summary>The UI controls of an object with the event that calls their listeners.</summary>
	private static IEnumerable<(Selectable control, UnityEventBase call)> Controls(GameObject go) =>
		go.GetComponents<Button>().Select(b => ((Selectable)b, (UnityEventBase)b.onClick))
			.Concat(go.GetComponents<Toggle>().Select(t => ((Selectable)t, (UnityEventBase)t.onValueChanged)));

	private static void Dump(TextWriter output)
	{
		var views = ViewManager.Instance;
		var screen = views.CurrentScreen;
		// Output order is the screen line, music state, screen contents and shown highlights, then
		// popups, then the run.
		output.WriteLine("screen " + (screen != null ? screen.GetType().Name : "none") + (ScreenLock.Instance.IsActive ? " (locked)" : string.Empty));
		output.WriteLine("  music " + (((AudioSource)SceneTools.Get(AudioManager.Instance, "musicSource")).isPlaying ? "playing" : "silent"));
		if (screen != null)
		{
			Contents(screen.transform, output);
			foreach (var highlight in SceneTools.Hierarchy(screen.transform).Where(go => go.activeInHierarchy && go.name.EndsWith("Highlight")))
			{
				output.WriteLine("  " + highlight.name + " shown");
			}
		}
		var open = ((List<BasePopup>)SceneTools.Get(views, "openPopups")).ToList();
		// Active popups missing from openPopups are listed after the open ones and marked
		// "(closing)".
		var closing = SceneTools.SceneObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<BasePopup>())
			.Where(p => p != null && !open.Contains(p));
		foreach (var popup in open.Concat(closing))
		{
			output.WriteLine("popup " + popup.GetType().Name + (open.Contains(popup) ? string.Empty : " (closing)"));
			Contents(popup.transform, output);
		}

		var game = GameManager.Instance;
		// The run section is written only while playing or paused, or while a player exists.
		if (game.GameState != GameState.Playing && game.GameState != GameState.Paused && game.Player == null)
		{
			return;
		}
		output.WriteLine("run " + GameManager.LevelSettings.name + " " + game.GameState + (game.IsGodMode ? " (god mode)" : string.Empty));
		Contents(UnityEngine.Object.FindObjectOfType<TutorialManager>().transform, output);
		var ring = game.PlayerRing;
		if (ring == null)
		{
			return;
		}
		output.WriteLine("  ring " + ring.IndexFromStart);
		foreach (var item in ring.GetRingObjects<RingObject>())
		{
			var fix = item.GetComponent<AnimatorFix>();
			// The "0.#" format keeps at most one decimal: an angle of 12.34 prints as "12.3" and
			// 45 prints as "45". The animator radius is added only for objects with AnimatorFix.
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "    {0} {1} angle {2:0.#} size {3:0.#}{4}",
				item.GetType().Name, item.RingRadiusType, item.AnglePosition, item.ActualAngleSize,
				fix != null ? " animator radius " + ((Animator)SceneTools.Get(fix, "Animator")).GetInteger("Radius") : string.Empty));
		}
	}

	/// <summary>The pressable controls (with the methods they call) and the non-empty texts under root.</summary>
	private static void Contents(Transform root, TextWriter output)
	{
		// Lists only active, enabled, interactable controls, each as its name followed by the
		// persistent method names it calls.
		var controls = SceneTools.Hierarchy(root).Where(go => go.activeInHierarchy).SelectMany(Controls)
			.Where(c => c.control.enabled && c.control.interactable)
			.Select(c => c.control.name + " -> " + string.Join(", ", Enumerable.Range(0, c.call.GetPersistentEventCount()).Select(c.call.GetPersistentMethodName)))
			.ToList();
		// Runs of identical neighbouring entries are collapsed: three "ThemeItem -> OnClick" in a
		// row print once with "(x3)".
		for (var i = 0; i < controls.Count;)
		{
			var same = controls.Skip(i).TakeWhile(c => c == controls[i]).Count();
			output.WriteLine("  [" + controls[i] + (same > 1 ? " (x" + same + ")" : string.Empty) + "]");
			i += same;
		}
		foreach (var text in SceneTools.Hierarchy(root).Where(go => go.activeInHierarchy).Select(go => go.GetComponent<Text>())
			.Where(t => t != null && !string.IsNullOrEmpty(t.text)))
		{
			var path = text.name;
			// Walks up to root and prefixes the nearest ancestor whose name ends in "(Clone)",
			// with its 1-based sibling index, e.g. "MissionItem(Clone)#2/Title".
			for (var t = text.transform.parent; t != root && t != null; t = t.parent)
			{
				if (t.name.EndsWith("(Clone)"))
				{
					path = t.name + "#" + (t.GetSiblingIndex() + 1) + "/" + path;
					break;
				}
			}
			// Newlines are escaped so each text stays on one output line.
			output.WriteLine("  " + path + ": " + text.text.Replace("\n", "\\n"));
		}
	}
}
