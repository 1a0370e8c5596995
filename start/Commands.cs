// The start's command loop: the player's clicks and typing as text commands, the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class Commands
{
	readonly TextWriter output;
	static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Runs every line of input until `quit` or its end.</summary>
	public void RunAll(TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null && Run(line))
		{
		}
	}

	/// <summary>Runs one command line; returns false after `quit`. Errors are printed as "error: …".</summary>
	public bool Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
			return true;
		string[] head = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = head.Length > 1 ? head[1].Trim() : "";
		try
		{
			switch (head[0])
			{
				case "quit":
				case "exit":
					return false;
				case "show":
					Show();
					break;
				case "wait":
					EngineHost.Advance(float.Parse(rest, CultureInfo.InvariantCulture));
					break;
				case "call":
					List<string> words = Words(rest);
					if (words.Count == 0)
						throw new ArgumentException("usage: call Type[i].Method args…");
					Call(words[0], words.Skip(1).ToList());
					break;
				case "set":
					string[] parts = rest.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
					if (parts.Length == 0)
						throw new ArgumentException("usage: set Type[i].member.path value");
					Set(parts[0], Unquote(parts.Length > 1 ? parts[1].Trim() : ""));
					break;
				default:
					throw new ArgumentException("unknown command '" + head[0] + "' (show, call, set, wait, quit)");
			}
		}
		catch (Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null)
				e = e.InnerException;
			output.WriteLine("error: " + e.Message);
			Console.Error.WriteLine(e);
		}
		return true;
	}

	// show: one line per active object with a text, input, toggle, slider, dropdown or button, and one per
	// active blank leaf object (a mark or popup that is up).
	void Show()
	{
		foreach (GameObject go in EngineHost.AllGameObjects())
		{
			if (go == null || !go.activeInHierarchy)
				continue;
			var parts = new List<string>();
			Text text = go.GetComponent<Text>();
			if (text != null && !string.IsNullOrEmpty(text.text))
				parts.Add(Quote(text.text));
			InputField input = go.GetComponent<InputField>();
			if (input != null)
				parts.Add("input " + Quote(input.text ?? ""));
			Toggle toggle = go.GetComponent<Toggle>();
			if (toggle != null)
				parts.Add("toggle " + (toggle.isOn ? "on" : "off") + (toggle.interactable ? "" : " disabled"));
			Slider slider = go.GetComponent<Slider>();
			if (slider != null)
				parts.Add("slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
			Dropdown dropdown = go.GetComponent<Dropdown>();
			if (dropdown != null)
				parts.Add("dropdown " + dropdown.value);
			Button button = go.GetComponent<Button>();
			if (button != null)
				parts.Add(button.interactable ? "button" : "button disabled");
			if (parts.Count > 0)
				output.WriteLine(PathOf(go) + ": " + string.Join(", ", parts));
			else if (go.transform.childCount == 0 && go.GetComponents<Component>().Length == 1)
				output.WriteLine(PathOf(go));   // a blank mark, icon or popup that is showing
		}
	}

	static string PathOf(GameObject go)
	{
		string path = go.name;
		for (Transform t = go.transform.parent; t != null; t = t.parent)
			path = t.gameObject.name + "/" + path;
		return path;
	}

	static string Quote(string s)
	{
		return "\"" + s.Replace("\n", "\\n") + "\"";
	}

	// call Type[i].Method args…: what a UI event can be wired to, a public instance void method with no argument
	// or one int, float, string or bool argument, on the i-th active component of that type.
	void Call(string target, List<string> args)
	{
		List<string> path = Path(target, out Type type, out int index);
		if (path.Count != 1 || args.Count > 1)
			throw new ArgumentException("usage: call Type[i].Method [one argument]");
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == path[0] && m.ReturnType == typeof(void) && !m.IsGenericMethodDefinition
				&& m.GetParameters().Length == args.Count && m.GetParameters().All(p => UiArguments.Contains(p.ParameterType)));
		if (method == null)
			throw new MissingMethodException("no public void method " + type.Name + "." + path[0] + " with " + args.Count + " int, float, string or bool argument(s)");
		object[] values = method.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
		method.Invoke(Start(type, index), values);
	}

	static readonly Type[] UiArguments = { typeof(int), typeof(float), typeof(string), typeof(bool) };

	// set Type[i].field.path value: public instance fields from the i-th active component, ending in a public field
	// or in a UI element's value (InputField.text, Toggle.isOn, Slider.value, Dropdown.value).
	void Set(string target, string value)
	{
		List<string> path = Path(target, out Type type, out int index);
		if (path.Count == 0)
			throw new ArgumentException("no field named in '" + target + "'");
		object obj = Start(type, index);
		for (int i = 0; i < path.Count - 1; i++)
		{
			obj = Field(obj.GetType(), Member(path[i], out int item)).GetValue(obj);
			if (item >= 0)
				obj = ((IList)obj)[item];
			if (obj == null || (obj is UnityEngine.Object u && u == null))
				throw new NullReferenceException(string.Join(".", path.Take(i + 1)) + " is null");
		}
		string name = Member(path[path.Count - 1], out int last);
		PropertyInfo uiValue = UiValue(obj, name);
		if (uiValue != null && last < 0)
			uiValue.SetValue(obj, Convert(value, uiValue.PropertyType));
		else if (last >= 0)
		{
			IList list = (IList)Field(obj.GetType(), name).GetValue(obj);
			Type element = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0];
			list[last] = Convert(value, element);
		}
		else
		{
			FieldInfo field = Field(obj.GetType(), name);
			field.SetValue(obj, Convert(value, field.FieldType));
		}
	}

	// The value of a UI element that the player types or toggles.
	static PropertyInfo UiValue(object obj, string name)
	{
		bool ui = (obj is InputField && name == "text") || (obj is Toggle && name == "isOn")
			|| (obj is Slider && name == "value") || (obj is Dropdown && name == "value");
		return ui ? obj.GetType().GetProperty(name) : null;
	}

	// "Type[i].a.b[2].c" → the component type, i, and the member path.
	static List<string> Path(string target, out Type type, out int index)
	{
		Match m = Regex.Match(target, @"^(\w+)(?:\[(\d+)\])?(?:\.(.+))?$");
		if (!m.Success)
			throw new ArgumentException("expected Type[i].member, got '" + target + "'");
		type = TypeNamed(m.Groups[1].Value);
		index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
		return m.Groups[3].Success ? m.Groups[3].Value.Split('.').ToList() : new List<string>();
	}

	// A component type of that name, from any loaded assembly.
	static Type TypeNamed(string name)
	{
		lock (types)
		{
			if (!types.TryGetValue(name, out Type type))
			{
				IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
				{
					try { return a.GetTypes(); }
					catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
				});
				type = all.FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
				if (type == null)
					throw new ArgumentException("no component type named " + name);
				types[name] = type;
			}
			return type;
		}
	}

	// The index-th active component of the type.
	static Component Start(Type type, int index)
	{
		List<Component> found = EngineHost.AllGameObjects()
			.Where(go => go != null && go.activeInHierarchy)
			.SelectMany(go => go.GetComponents<Component>())
			.Where(c => c != null && type.IsInstanceOfType(c)).ToList();
		if (index >= found.Count)
			throw new ArgumentException("no active " + type.Name + "[" + index + "] (" + found.Count + " active)");
		return found[index];
	}

	// A public instance field of that name, declared by the type or a base.
	static FieldInfo Field(Type type, string name)
	{
		return type.GetField(name, BindingFlags.Instance | BindingFlags.Public)
			?? throw new MissingFieldException(type.Name + " has no public field " + name);
	}

	static string Member(string segment, out int item)
	{
		Match m = Regex.Match(segment, @"^(\w+)(?:\[(\d+)\])?$");
		if (!m.Success)
			throw new ArgumentException("bad member '" + segment + "'");
		item = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1;
		return m.Groups[1].Value;
	}

	static object Convert(string s, Type type)
	{
		if (type == typeof(string))
			return s;
		if (s == "null" && !type.IsValueType)
			return null;
		type = Nullable.GetUnderlyingType(type) ?? type;
		if (type.IsEnum)
			return Enum.Parse(type, s, true);
		return System.Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	// Splits on blanks; "double quotes" keep a blank-holding argument together.
	static List<string> Words(string s)
	{
		return Regex.Matches(s, "\"([^\"]*)\"|(\\S+)").Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
	}

	static string Unquote(string s)
	{
		return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
	}
}
