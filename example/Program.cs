// The host: the engine's part only. It creates the start object, runs the frame loop, prints the
// Debug output and reads typed commands from stdin that stand in for touches.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// Call and Set search with these flags, so they reach private and public members, instance and
	/// static; FlattenHierarchy adds the public and protected static members of base classes.
	/// </summary>
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

	public static int Main(string[] args)
	{
		// The one extra frame stepped with a zero time delta lets the new object run once before
		// the first command is read.
		new GameObject("Game").AddComponent<RomanWars>();
		FrameLoop.Step(0f);
		string line;
		// The loop ends at end of input, when ReadLine returns null, or on "quit"; both paths go
		// on to FrameLoop.Quit.
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			// Blank lines and lines starting with # are neither echoed nor followed by a frame
			// step.
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			// A failing command only prints an error and the loop goes on. Reflection calls wrap
			// the thrown exception in a TargetInvocationException, so its inner exception is
			// printed in full, stack trace included.
			try
			{
				Execute(line);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine("error: " + e.InnerException);
			}
			catch (Exception e)
			{
				Console.WriteLine("error: " + e.Message);
			}
			// One frame passes after every executed command, even one that failed.
			FrameLoop.Step(FrameLoop.FrameSeconds);
		}
		FrameLoop.Quit();
		return 0;
	}

	static void Execute(string line)
	{
		// A non-empty trimmed line always yields at least one word, so words[0] exists.
		List<string> words = Split(line);
		string command = words[0];
		switch (command)
		{
		case "ls":
			List(words.Count > 1 ? words[1] : null);
			break;
		case "show":
			Show(Find(Arg(words, 1)));
			break;
		case "call":
			// The words after the method name are its arguments, and their count picks the
			// overload.
			Call(Find(Arg(words, 1)), Arg(words, 2), words.Skip(3).ToList());
			break;
		case "set":
			Set(Find(Arg(words, 1)), Arg(words, 2), Arg(words, 3));
			break;
		case "type":
			// Unquoted runs of spaces collapse to one, because Split drops empty words between
			// spaces.
			Type(Find(Arg(words, 1)), string.Join(" ", words.Skip(2)));
			break;
		case "click":
			// Every component on the object that has OnClick receives it; with DontRequireReceiver
			// an object without one is no error.
			Find(Arg(words, 1)).SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			break;
		case "wait":
			// The invariant culture makes "0.5" parse the same whatever the machine's locale.
			FrameLoop.Run(float.Parse(Arg(words, 1), System.Globalization.CultureInfo.InvariantCulture));
			break;
		default:
			throw new Exception("unknown command " + command + " (ls, show, call, set, type, click, wait, quit)");
		}
	}

	/// <summary>
	/// Throws when word i is absent, naming its index; "call x" with no member gives "missing
	/// argument 2".
	/// </summary>
	static string Arg(List<string> words, int i)
	{
		if (i >= words.Count) throw new Exception("missing argument " + i);
		return words[i];
	}

	/// <summary>
	/// Splits on spaces; double quotes keep a path or value with spaces together.
	/// </summary>
	static List<string> Split(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false;
		bool any = false;
		foreach (char c in line)
		{
			// A quote pair with nothing between still makes a word: any records the quote, so ""
			// yields an empty string that word.Length alone would drop. Quotes inside a word only
			// toggle, so a"b c"d gives "ab cd".
			if (c == '"') { quoted = !quoted; any = true; }
			else if (c == ' ' && !quoted)
			{
				// Several unquoted spaces in a row add no empty words.
				if (any || word.Length > 0) words.Add(word.ToString());
				word.Clear();
				any = false;
			}
			else word.Append(c);
		}
		// Keeps the last word, since no space follows it.
		if (any || word.Length > 0) words.Add(word.ToString());
		return words;
	}

	static GameObject Find(string path)
	{
		// With the leading slash Find reads the path from a root object, so "Game/x" and "/Game/x"
		// name the same object.
		GameObject go = GameObject.Find(path.StartsWith("/") ? path : "/" + path);
		if (go == null) throw new Exception("no object " + path);
		return go;
	}

	static string PathOf(Transform t)
	{
		// Builds the path from the root down, e.g. "/Game/okButton", the form Find accepts.
		return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
	}

	static void List(string path)
	{
		IEnumerable<Transform> items = path == null
			? FrameLoop.RootObjects.Select(go => go.transform)
			: Children(Find(path).transform);
		foreach (Transform t in items)
		{
			// Transform is left out since every object has one; a line reads like "/Game
			// [RomanWars] +2", "+2" being the child count.
			var components = t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
			Console.WriteLine(string.Format("{0}{1} [{2}]{3}", PathOf(t), t.gameObject.activeSelf ? "" : " (inactive)",
				string.Join(", ", components), t.childCount > 0 ? " +" + t.childCount : ""));
		}
	}

	static IEnumerable<Transform> Children(Transform t)
	{
		for (int i = 0; i < t.childCount; i++) yield return t.GetChild(i);
	}

	static void Show(GameObject go)
	{
		Console.WriteLine("Transform: localPosition = " + go.transform.localPosition + (go.activeSelf ? "" : " (inactive)"));
		foreach (Component c in go.GetComponents<Component>())
		{
			if (c is Transform) continue;
			Console.WriteLine(c.GetType().Name + ":");
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				Console.WriteLine("  " + f.Name + " = " + Describe(f.GetValue(c)));
			}
			foreach (PropertyInfo p in c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
			{
				// Indexers, write-only properties and those declared by Object, Component,
				// Behaviour or MonoBehaviour are skipped, so only the game class's own properties
				// are listed.
				if (p.GetIndexParameters().Length > 0 || !p.CanRead || p.DeclaringType == typeof(Object) || p.DeclaringType == typeof(Component) || p.DeclaringType == typeof(Behaviour) || p.DeclaringType == typeof(MonoBehaviour)) continue;
				object value;
				// A getter that throws is shown as its exception type in parentheses, and the
				// listing continues.
				try { value = p.GetValue(c); } catch (Exception e) { value = "(" + (e.InnerException ?? e).GetType().Name + ")"; }
				Console.WriteLine("  " + p.Name + " = " + Describe(value));
			}
		}
		foreach (UILabel label in go.GetComponentsInChildren<UILabel>())
		{
			Console.WriteLine("  " + PathOf(label.transform) + ": \"" + label.text + "\"");
		}
	}

	static string Describe(object value)
	{
		if (value == null) return "null";
		// Unity objects compare equal to null once destroyed while the reference remains, shown as
		// "null (destroyed)"; components print as path and type, game objects as path.
		if (value is Object o) return o == null ? "null (destroyed)" : o is Component c ? PathOf(c.transform) + " " + c.GetType().Name : o is GameObject g ? PathOf(g.transform) : o.name;
		// Strings must be handled before IEnumerable, or they would print as a list of characters.
		if (value is string s) return "\"" + s + "\"";
		// Only the first 20 elements are shown, each described by the same rules.
		if (value is IEnumerable e) return "[" + string.Join(", ", e.Cast<object>().Take(20).Select(Describe)) + "]";
		return value.ToString().TrimEnd().Replace(Environment.NewLine, "; ");
	}

	static Component ComponentOf(GameObject go, string name)
	{
		// An exact type name wins; otherwise a component whose type or any base type has that
		// name, so "PopupController" finds an ArmorFactoryController.
		Component c = go.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == name)
			?? go.GetComponents<Component>().FirstOrDefault(x => Ancestors(x.GetType()).Any(t => t.Name == name));
		if (c == null) throw new Exception("no component " + name + " on " + PathOf(go.transform));
		return c;
	}

	static IEnumerable<System.Type> Ancestors(System.Type t)
	{
		// Yields t itself first, then each base type up to object.
		for (; t != null; t = t.BaseType) yield return t;
	}

	static void Call(GameObject go, string member, List<string> args)
	{
		string[] parts = member.Split('.');
		Component c = ComponentOf(go, parts[0]);
		// Among overloads with the same name and argument count, the first that GetMethods returns
		// is used.
		MethodInfo method = c.GetType().GetMethods(Members).FirstOrDefault(m => m.Name == parts[1] && m.GetParameters().Length == args.Count && !m.IsGenericMethodDefinition);
		if (method == null) throw new Exception("no method " + member + " taking " + args.Count + " argument(s)");
		object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		object result = method.Invoke(c, values);
		if (method.ReturnType != typeof(void)) Console.WriteLine("= " + Describe(result));
	}

	static void Set(GameObject go, string member, string value)
	{
		string[] parts = member.Split('.');
		Component c = ComponentOf(go, parts[0]);
		// A field is tried before a property of the same name.
		FieldInfo field = c.GetType().GetField(parts[1], Members);
		if (field != null)
		{
			field.SetValue(c, Convert(value, field.FieldType));
			return;
		}
		PropertyInfo property = c.GetType().GetProperty(parts[1], Members);
		if (property == null) throw new Exception("no field " + member);
		property.SetValue(c, Convert(value, property.PropertyType));
	}

	static void Type(GameObject go, string text)
	{
		UIInput input = go.GetComponent<UIInput>();
		if (input == null) throw new Exception("no UIInput on " + PathOf(go.transform));
		// current is set before value so it points at this input while the new value is assigned.
		UIInput.current = input;
		input.value = text;
	}

	/// <summary>
	/// Rules apply in order: the word null gives null for any type; strings pass through; enums
	/// parse by exact name; GameObject and component types are found by path; a type with a public
	/// static Get(string) returning itself is looked up through it; anything else goes through
	/// ChangeType, so "3" for an int? parameter gives 3.
	/// </summary>
	static object Convert(string text, System.Type type)
	{
		if (text == "null") return null;
		if (type == typeof(string)) return text;
		if (type.IsEnum) return Enum.Parse(type, text);
		if (type == typeof(GameObject)) return Find(text);
		if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
		MethodInfo byName = type.GetMethod("Get", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
		if (byName != null && byName.ReturnType == type) return byName.Invoke(null, new object[] { text });
		System.Type nullable = Nullable.GetUnderlyingType(type);
		return System.Convert.ChangeType(text, nullable ?? type, System.Globalization.CultureInfo.InvariantCulture);
	}
}
