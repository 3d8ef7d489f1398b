using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The start: the Unity player's part. It boots the game, runs frames, prints the log and what the screen shows,
/// and takes button presses from standard input: "Class[#n].Method [argument]" (with a trailing "&": the next line a frame later),
/// "wait [seconds]", "quit".
/// </summary>
public static class Host {

	public const float STEP_SECONDS = 3f;

	// Saves go to the folder given as the first argument, or in DUNGEON_DECK_DATA, or a per-user folder.
	// Further arguments are held while the game boots: a key name (Escape) or "touch" (one finger on the screen).
	public static void Main(string[] args) {
		string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("DUNGEON_DECK_DATA")
			?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "dungeon-deck");
		Console.WriteLine("Save data: " + data + "\nPress a button with Class[#n].Method [argument]; also: wait [seconds], quit.");
		Scenes.Boot(data);
		foreach (var held in args.Skip(1)) {
			if (held == "touch") {
				Player.TouchCount = 1;
			} else {
				Player.HeldKeys.Add(Enum.Parse<KeyCode>(held, true));
			}
		}
		Step(10f);
		Player.TouchCount = 0;
		Player.HeldKeys.Clear();
		string line;
		while (!Player.QuitRequested && (line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line == "quit") {
				break;
			}
			if (line.StartsWith("wait")) {
				float.TryParse(line.Substring(4), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds);
				Step(seconds > 0 ? seconds : STEP_SECONDS);
			} else if (line.EndsWith("&")) {
				// a quick press: the next line comes a frame later (a tap while effects still play)
				Press(line.TrimEnd('&', ' '));
				Step(Player.FrameTime);
			} else if (line.Length > 0) {
				Press(line);
				Step(STEP_SECONDS);
			}
		}
		Quit();
	}

	static void Step(float seconds) {
		for (float t = 0; t < seconds && !Player.QuitRequested; t += Player.FrameTime) {
			Player.Frame();
		}
		Print();
	}

	// Unity tells every script that the application quits
	public static void Quit() {
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour))) {
			b.GetType().GetMethod("OnApplicationQuit", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
		}
		Console.WriteLine("[quit]");
	}

	// Presses a button: a public method of the live object of that class (the n-th with #n), or a static one,
	// or a GameObject method of its object (SetActive True opens a panel); typing into an InputField field sets its text.
	public static void Press(string line) {
		int space = line.IndexOf(' '), dot = line.LastIndexOf('.', space < 0 ? line.Length - 1 : space);
		string arg = space < 0 ? null : line.Substring(space + 1).Trim();
		string member = line.Substring(dot + 1, (space < 0 ? line.Length : space) - dot - 1);
		try {
			if (dot <= 0) {
				throw new ArgumentException("type Class.Method [argument]");
			}
			string[] name = line.Substring(0, dot).Split('#');
			Type type = TypeNamed(name[0]) ?? throw new ArgumentException("no class " + name[0]);
			var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == member).ToList();
			Component target = null;
			if (methods.Count == 0 || !methods[0].IsStatic) {
				var live = Live(type);
				target = name.Length > 1 ? live[int.Parse(name[1])] : live.FirstOrDefault(c => c.gameObject.activeInHierarchy) ?? live.FirstOrDefault();
				if (target == null) {
					throw new ArgumentException("no live " + name[0]);
				}
			}
			object self = target;
			if (methods.Count == 0) {
				if (type.GetField(member)?.GetValue(target) is InputField input) {
					input.text = arg ?? string.Empty;
					return;
				}
				self = target.gameObject;
				methods = typeof(GameObject).GetMethods().Where(m => m.Name == member).ToList();
			}
			var method = methods.FirstOrDefault(m => Fits(m, arg)) ?? throw new ArgumentException("no " + line);
			var ps = method.GetParameters();
			var values = ps.Select((p, i) => i == 0 && arg != null ? Convert(arg, p.ParameterType) : p.IsOptional ? p.DefaultValue : new PointerEventData()).ToArray();
			var result = method.Invoke(method.IsStatic ? null : self, values);
			if (result is IEnumerator routine && target is MonoBehaviour mb) {
				mb.StartCoroutine(routine);
			}
		} catch (Exception e) {
			Console.WriteLine("[error] " + line + ": " + ((e as TargetInvocationException)?.InnerException?.ToString() ?? e.Message));
		}
	}

	// A pointer handler (OnPointerEnter...) gets the pointer's event from the engine
	static bool Fits(MethodInfo m, string arg) {
		var ps = m.GetParameters();
		return ps.Skip(arg == null ? 0 : 1).All(p => p.IsOptional || p.ParameterType == typeof(PointerEventData)) && (arg == null || ps.Length > 0);
	}

	static Type TypeNamed(string name) {
		return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
			?? typeof(Text).Assembly.GetType("UnityEngine.UI." + name);
	}

	// A typed-in argument: a number, word or enum name; "#n" (or n) for the n-th live object of a class;
	// for an InputField, Slider or Toggle, a widget holding the value
	static object Convert(string arg, Type type) {
		if (type == typeof(string)) {
			return arg;
		}
		if (type.IsEnum) {
			return Enum.Parse(type, arg, true);
		}
		if (typeof(Component).IsAssignableFrom(type)) {
			if (type == typeof(InputField) || type == typeof(Slider) || type == typeof(Toggle)) {
				var widget = new GameObject(arg).AddComponent(type);
				if (widget is InputField input) {
					input.text = arg;
				}
				if (widget is Slider slider) {
					slider.value = float.Parse(arg, CultureInfo.InvariantCulture);
				}
				if (widget is Toggle toggle) {
					toggle.isOn = bool.Parse(arg);
				}
				UnityEngine.Object.Destroy(widget.gameObject);
				return widget;
			}
			return Live(type)[int.Parse(arg.Substring(arg.IndexOf('#') + 1))];
		}
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}

	// Every component of the class in the scenes, closed panels included, in hierarchy order
	public static List<Component> Live(Type type) {
		var list = new List<Component>();
		foreach (var root in Player.Roots) {
			Walk(root.transform, type, list);
		}
		return list;
	}

	static void Walk(Transform t, Type type, List<Component> list) {
		if (t.name == Scenes.PREFABS) {
			return;
		}
		list.AddRange(t.GetComponents<Component>().Where(type.IsInstanceOfType));
		for (int i = 0; i < t.childCount; i++) {
			Walk(t.GetChild(i), type, list);
		}
	}

	static readonly Dictionary<object, string> shown = new Dictionary<object, string>(ReferenceEqualityComparer.Instance);

	// What the screen shows: the open dialog, then every text that changed since the last print
	public static void Print() {
		var skip = new List<Component>();
		foreach (var dialog in UnityEngine.Object.FindObjectsOfType<DialogPanel>()) {
			skip.AddRange(new[] { dialog.LblBody, dialog.LblOK, dialog.LblCancel });
			if (dialog.Window.activeSelf) {
				Console.WriteLine("[dialog] " + dialog.LblBody.text + " [" + dialog.LblOK.text + (dialog.BtnCancel.activeSelf ? " / " + dialog.LblCancel.text : string.Empty) + "]");
			}
		}
		// the labels, and the input fields with what is typed in them
		var widgets = UnityEngine.Object.FindObjectsOfType<Text>().Select(t => (Component)t).Concat(UnityEngine.Object.FindObjectsOfType<InputField>());
		foreach (var text in widgets) {
			string value = text is Text label ? label.text : ((InputField)text).text;
			if (skip.Contains(text) || shown.TryGetValue(text, out var old) && old == value) {
				continue;
			}
			shown[text] = value;
			if (value.Length > 0) {
				Console.WriteLine("  " + Label(text) + ": " + value.Replace("\n", " | "));
			}
		}
	}

	// "Owner.Field" (Owner#n when there are several): the game component on the text's parent object
	static string Label(Component text) {
		var parent = text.transform.parent;
		var owner = parent?.GetComponents<Component>().FirstOrDefault(c => c.GetType().Assembly != typeof(Text).Assembly);
		if (owner == null) {
			return text.name;
		}
		var live = Live(owner.GetType());
		return owner.GetType().Name + (live.Count > 1 ? "#" + live.IndexOf(owner) : string.Empty) + "." + text.name;
	}
}
