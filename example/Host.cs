// Stands in for the Unity player's start, input and OS side: frames, touches, the back key, UI clicks,
// app pause/resume/quit, network reachability, plus a text dump of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Host
{
	private const float Frame = 1f / 60f;

	/// <summary>The player's start: the scene loaded, the first frame, the start-up focus.</summary>
	public static void Launch(string[] buildFlags)
	{
		Scene.Build(buildFlags);
		UnityHost.Step(Frame);
		UnityHost.SendMessageToAll("OnApplicationFocus", true);
	}

	public static void Execute(string line, TextWriter output)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		output.WriteLine("> " + line);
		var quitting = Application.QuitRequested;
		var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		var argument = parts.Length > 1 ? parts[1].Trim() : null;
		try
		{
			switch (parts[0])
			{
				case "wait":
					var frames = Mathf.RoundToInt(float.Parse(argument, CultureInfo.InvariantCulture) / Frame);
					for (var i = 0; i < frames; i++)
					{
						UnityHost.Step(Frame);
					}
					break;
				case "tap":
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
			if (e is TargetInvocationException && e.InnerException != null)
			{
				e = e.InnerException;
			}
			output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
			Console.Error.WriteLine(e);
		}
		if (!quitting && Application.QuitRequested)
		{
			UnityHost.SendMessageToAll("OnApplicationQuit");
		}
	}

	/// <summary>`Component[#N].Method [argument]`: the call a UI control makes on the Nth active component of
	/// that type; dropped while the screen is locked or when the control wired to it cannot be pressed.</summary>
	private static void Click(string spec, TextWriter output)
	{
		var parts = (spec ?? string.Empty).Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		var dot = parts.Length > 0 ? parts[0].LastIndexOf('.') : -1;
		if (dot < 0)
		{
			output.WriteLine("error: usage: click Component[#N].Method [argument]");
			return;
		}
		var typeName = parts[0].Substring(0, dot);
		var methodName = parts[0].Substring(dot + 1);
		var index = 1;
		var hash = typeName.IndexOf('#');
		if (hash >= 0)
		{
			index = int.Parse(typeName.Substring(hash + 1));
			typeName = typeName.Substring(0, hash);
		}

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

		var argument = parts.Length > 1 ? parts[1] : null;
		var method = target.GetType()
			.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.Where(m => m.Name == methodName)
			.Select(m => (m, p: m.GetParameters()))
			.Where(x => argument == null ? x.p.All(p => p.IsOptional) : x.p.Length >= 1 && x.p.Skip(1).All(p => p.IsOptional))
			.Where(x => x.p.Length <= 1)
			.Select(x => x.m)
			.FirstOrDefault();
		if (method == null)
		{
			output.WriteLine("error: " + typeName + " has no method " + methodName + " with " + (argument == null ? "no" : "one") + " argument");
			return;
		}

		if (ScreenLock.Instance.IsActive)
		{
			output.WriteLine("dropped: screen locked");
			return;
		}
		var controls = SceneTools.SceneObjects().SelectMany(Controls)
			.Where(c => Enumerable.Range(0, c.call.GetPersistentEventCount())
				.Any(i => c.call.GetPersistentTarget(i) == (UnityEngine.Object)target && c.call.GetPersistentMethodName(i) == methodName))
			.Select(c => c.control)
			.ToList();
		if (controls.Count > 0 && !controls.Any(c => c.gameObject.activeInHierarchy && c.enabled && c.interactable))
		{
			var c = controls[0];
			output.WriteLine("dropped: " + c.name + " is " + (!c.gameObject.activeInHierarchy ? "inactive" : !c.enabled ? "disabled" : "not interactable"));
			return;
		}

		var parameters = method.GetParameters();
		var args = parameters.Select(p => p.DefaultValue).ToArray();
		if (argument != null)
		{
			args[0] = Convert(argument, parameters[0].ParameterType);
		}
		method.Invoke(target, args);
	}

	/// <summary>The UI controls of an object with the event that calls their listeners.</summary>
	private static IEnumerable<(Selectable control, UnityEventBase call)> Controls(GameObject go) =>
		go.GetComponents<Button>().Select(b => ((Selectable)b, (UnityEventBase)b.onClick))
			.Concat(go.GetComponents<Toggle>().Select(t => ((Selectable)t, (UnityEventBase)t.onValueChanged)));

	private static object Convert(string text, Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, text, true);
		}
		return type == typeof(string) ? text : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	private static void Dump(TextWriter output)
	{
		var views = ViewManager.Instance;
		var screen = views.CurrentScreen;
		output.WriteLine("screen " + (screen != null ? screen.GetType().Name : "none") + (ScreenLock.Instance.IsActive ? " (locked)" : string.Empty));
		if (screen != null)
		{
			Contents(screen.transform, output);
		}
		var open = ((List<BasePopup>)SceneTools.Get(views, "openPopups")).ToList();
		var closing = SceneTools.SceneObjects().Where(go => go.activeInHierarchy).Select(go => go.GetComponent<BasePopup>())
			.Where(p => p != null && !open.Contains(p));
		foreach (var popup in open.Concat(closing))
		{
			output.WriteLine("popup " + popup.GetType().Name + (open.Contains(popup) ? string.Empty : " (closing)"));
			Contents(popup.transform, output);
		}

		var game = GameManager.Instance;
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
			output.WriteLine(string.Format(CultureInfo.InvariantCulture, "    {0} {1} angle {2:0.#} size {3:0.#}",
				item.GetType().Name, item.RingRadiusType, item.AnglePosition, item.ActualAngleSize));
		}
	}

	/// <summary>The pressable controls (with the methods they call) and the non-empty texts under root.</summary>
	private static void Contents(Transform root, TextWriter output)
	{
		var controls = SceneTools.Hierarchy(root).Where(go => go.activeInHierarchy).SelectMany(Controls)
			.Where(c => c.control.enabled && c.control.interactable)
			.Select(c => c.control.name + " -> " + string.Join(", ", Enumerable.Range(0, c.call.GetPersistentEventCount()).Select(c.call.GetPersistentMethodName)))
			.ToList();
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
			for (var t = text.transform.parent; t != root && t != null; t = t.parent)
			{
				if (t.name.EndsWith("(Clone)"))
				{
					path = t.name + "#" + (t.GetSiblingIndex() + 1) + "/" + path;
					break;
				}
			}
			output.WriteLine("  " + path + ": " + text.text.Replace("\n", "\\n"));
		}
	}
}
