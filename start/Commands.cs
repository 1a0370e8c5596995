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

	// call Type[i].Method args… (or Type[i].field.Method args… on a nested object; static methods too)
	void Call(string target, List<string> args)
	{
		List<string> path = Path(target, out Type type, out int index);
		if (path.Count == 0)
			throw new ArgumentException("no method named in '" + target + "'");
		string name = path[path.Count - 1];
		path.RemoveAt(path.Count - 1);

		List<MethodInfo> methods = Methods(type, name, args.Count);
		object obj = null;
		if (path.Count > 0 || methods.Any(m => !m.IsStatic))
		{
			obj = Walk(type, Start(type, index, path), path, path.Count);
			methods = Methods(obj?.GetType() ?? type, name, args.Count);
		}
		if (methods.Count == 0)
			throw new MissingMethodException("no public method " + name + " with " + args.Count + " argument(s)");

		Exception failure = null;
		foreach (MethodInfo m in methods)
		{
			object[] values;
			try
			{
				values = m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray();
			}
			catch (Exception e)
			{
				failure = e;
				continue;
			}
			object result = m.Invoke(m.IsStatic ? null : obj, values);
			if (m.ReturnType != typeof(void))
				output.WriteLine(Format(result));
			return;
		}
		throw failure;
	}

	static List<MethodInfo> Methods(Type type, string name, int count)
	{
		return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
			.Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == count).ToList();
	}

	// set Type[i].member.path value (a static member too, e.g. PlayerController.online)
	void Set(string target, string value)
	{
		List<string> path = Path(target, out Type type, out int index);
		if (path.Count == 0)
			throw new ArgumentException("no member named in '" + target + "'");
		object obj = Walk(type, Start(type, index, path), path, path.Count - 1);
		MemberInfo member = MemberOf(obj?.GetType() ?? type, Member(path[path.Count - 1], out int item));
		if (item >= 0)
		{
			IList list = (IList)Get(member, obj);
			Type element = list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0];
			list[item] = Convert(value, element);
		}
		else if (member is FieldInfo field)
			field.SetValue(obj, Convert(value, field.FieldType));
		else
			((PropertyInfo)member).SetValue(obj, Convert(value, ((PropertyInfo)member).PropertyType));
	}

	// "Type[i].a.b[2].c" → the type, i, and the member path.
	static List<string> Path(string target, out Type type, out int index)
	{
		Match m = Regex.Match(target, @"^(\w+)(?:\[(\d+)\])?(?:\.(.+))?$");
		if (!m.Success)
			throw new ArgumentException("expected Type[i].member, got '" + target + "'");
		type = TypeNamed(m.Groups[1].Value);
		index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
		return m.Groups[3].Success ? m.Groups[3].Value.Split('.').ToList() : new List<string>();
	}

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
				type = all.Where(t => t.Name == name).OrderBy(t => typeof(Component).IsAssignableFrom(t) ? 0 : 1).FirstOrDefault();
				if (type == null)
					throw new ArgumentException("no type named " + name);
				types[name] = type;
			}
			return type;
		}
	}

	// Where a member path starts: the index-th active component, or nothing when it begins with a static member.
	static object Start(Type type, int index, List<string> path)
	{
		if (path.Count > 0)
		{
			MemberInfo first = MemberOf(type, Member(path[0], out int _), false);
			if ((first as FieldInfo)?.IsStatic == true || (first as PropertyInfo)?.GetMethod?.IsStatic == true)
				return null;
		}
		if (!typeof(Component).IsAssignableFrom(type))
			throw new ArgumentException(type.Name + " is not a component");
		List<Component> found = EngineHost.AllGameObjects()
			.Where(go => go != null && go.activeInHierarchy)
			.SelectMany(go => go.GetComponents<Component>())
			.Where(c => c != null && type.IsInstanceOfType(c)).ToList();
		if (index >= found.Count)
			throw new ArgumentException("no active " + type.Name + "[" + index + "] (" + found.Count + " active)");
		return found[index];
	}

	// Follows the first count members of path (fields or properties, "name[k]" for an array or list item).
	static object Walk(Type type, object obj, List<string> path, int count)
	{
		for (int i = 0; i < count; i++)
		{
			obj = Get(MemberOf(obj?.GetType() ?? type, Member(path[i], out int item)), obj);
			if (item >= 0)
				obj = ((IList)obj)[item];
			if (obj == null || (obj is UnityEngine.Object u && u == null))
				throw new NullReferenceException(string.Join(".", path.Take(i + 1)) + " is null");
		}
		return obj;
	}

	static object Get(MemberInfo member, object obj)
	{
		return member is FieldInfo f ? f.GetValue(obj) : ((PropertyInfo)member).GetValue(obj);
	}

	// A field or property of that name, public or not, instance or static, declared by the type or a base.
	static MemberInfo MemberOf(Type type, string name, bool required = true)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = type; t != null; t = t.BaseType)
		{
			MemberInfo member = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
			if (member != null)
				return member;
		}
		if (required)
			throw new MissingMemberException(type.Name + " has no member " + name);
		return null;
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

	static string Format(object value)
	{
		if (value == null || (value is UnityEngine.Object u && u == null))
			return "null";
		if (value is string s)
			return s;
		if (value is UnityEngine.Object o)
			return o.name;
		if (value is IEnumerable list)
			return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
		return System.Convert.ToString(value, CultureInfo.InvariantCulture);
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
