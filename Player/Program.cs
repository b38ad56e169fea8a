// The Player: does the Unity player's part for the game's scripts. It loads the build's first scene,
// runs frames and reads commands from a script file or standard input (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PlayerHost
{
	/// <summary>Starts the player: settings first, then the build's first scene.</summary>
	public PlayerHost(string dataDir, RuntimePlatform platform = RuntimePlatform.Android)
	{
		Engine.Reset();
		Application.platform = platform;
		Application.persistentDataPath = dataDir ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N").Substring(0, 8));
		Parse.ParseClient.StoreDirectory = null;
		Engine.OnMain(UnityEngine.SceneManagement.SceneManager.LoadFirstScene);
	}

	/// <summary>Runs one command and returns what it prints.</summary>
	public string Execute(string line)
	{
		string output = null;
		Engine.OnMain(() => output = Run(line));
		return output;
	}

	string Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2);
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		switch (parts[0])
		{
			case "": case "#": return "";
			case "screen": return Screen();
			case "wait": Engine.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return "";
			case "tap": return Tap(arg);
			case "type": return Type(arg);
			case "drag": return Drag(arg);
			case "say": return Say(arg);
			case "shake": return Shake();
			case "swipe": return Swipe(arg);
			default: return "unknown command: " + parts[0];
		}
	}

	/// <summary>The active object of that name or path: the newest (the one on top) when there are several.</summary>
	static GameObject Named(string name)
	{
		return FindAll(name).LastOrDefault();
	}
	static IEnumerable<GameObject> FindAll(string name)
	{
		return Engine.Roots.SelectMany(Tree).Where(g => g.activeInHierarchy && (g.name == name || PathOf(g).EndsWith("/" + name)))
			.OrderBy(g => g.GetInstanceID());
	}
	static IEnumerable<GameObject> Tree(GameObject g)
	{
		yield return g;
		foreach (Transform c in g.transform) foreach (GameObject d in Tree(c.gameObject)) yield return d;
	}
	static string PathOf(GameObject g) { return g.transform.parent == null ? "/" + g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name; }

	string Tap(string name)
	{
		GameObject go = Named(name);
		if (go == null) return "no active object named " + name;
		var data = new PointerEventData { pointerPress = go, position = go.transform.position };
		var handlers = go.GetComponents<MonoBehaviour>().ToList();
		handlers.OfType<IPointerDownHandler>().ToList().ForEach(h => h.OnPointerDown(data));
		handlers.OfType<IPointerUpHandler>().ToList().ForEach(h => h.OnPointerUp(data));
		var clicks = go.GetComponents<Behaviour>().OfType<IPointerClickHandler>().ToList();
		clicks.ForEach(h => h.OnPointerClick(data));
		Engine.Frame();
		return clicks.Count == 0 && !handlers.OfType<IPointerDownHandler>().Any() ? "nothing to tap on " + name : "tapped " + PathOf(go);
	}

	/// <summary>`type NAME TEXT`: fills the input field, as typing and then leaving the field does; on a slider, moves it to the number.</summary>
	string Type(string arg)
	{
		string[] a = arg.Split(new[] { ' ' }, 2);
		Slider slider = Named(a[0])?.GetComponents<Component>().OfType<Slider>().FirstOrDefault();
		if (slider != null && a.Length > 1)
		{
			slider.value = float.Parse(a[1], System.Globalization.CultureInfo.InvariantCulture);
			Engine.Frame();
			return "moved " + a[0] + " to " + slider.value;
		}
		InputField field = Named(a[0])?.GetComponent<InputField>();
		if (field == null) return "no input field named " + a[0];
		field.Type(a.Length > 1 ? a[1] : "");
		Engine.Frame();
		return "typed into " + a[0];
	}

	/// <summary>`drag NAME TARGET`: drags the object onto the target: begin, move, drop, end.</summary>
	string Drag(string arg)
	{
		string[] a = arg.Split(' ');
		GameObject go = Named(a[0]), target = a.Length > 1 ? Named(a[1]) : null;
		if (go == null || target == null) return "no active object named " + (go == null ? a[0] : arg);
		var data = new PointerEventData { pointerDrag = go, position = go.transform.position, dragging = true };
		go.GetComponents<Behaviour>().OfType<IBeginDragHandler>().ToList().ForEach(h => h.OnBeginDrag(data));
		Engine.Frame();
		data.position = target.transform.position;
		data.pointerEnter = target;
		go.transform.position = target.transform.position;
		go.GetComponents<Behaviour>().OfType<IDragHandler>().ToList().ForEach(h => h.OnDrag(data));
		Handlers<IPointerEnterHandler>(target).ForEach(h => h.OnPointerEnter(data));
		Handlers<IDropHandler>(target).ForEach(h => h.OnDrop(data));
		go.GetComponents<Behaviour>().OfType<IEndDragHandler>().ToList().ForEach(h => h.OnEndDrag(data));
		Engine.Frame();
		return "dragged " + PathOf(go) + " onto " + PathOf(target);
	}

	/// <summary>The handlers of the object or, as Unity's event system does, of its nearest parent that has one.</summary>
	static List<T> Handlers<T>(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			var found = t.GetComponents<Behaviour>().OfType<T>().ToList();
			if (found.Count > 0) return found;
		}
		return new List<T>();
	}

	/// <summary>`say TEXT`: the microphone; the speech recogniser that is listening hears it.</summary>
	static string Say(string text)
	{
		bool heard = AndroidPlugins.SpeechInput.Say(text);
		Engine.Frame();
		return heard ? "heard: " + text : "nobody is listening";
	}

	/// <summary>`swipe left|right|up|down`: a quick finger stroke across the screen (the finger moves the other way).</summary>
	static string Swipe(string direction)
	{
		var centre = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
		Vector3 move = direction == "right" ? Vector3.left : direction == "left" ? Vector3.right : direction == "up" ? Vector3.down : direction == "down" ? Vector3.up : Vector3.zero;
		if (move == Vector3.zero) return "swipe left, right, up or down";
		Input.SetMouseButton(true, centre - move * 300f);
		for (int i = 1; i <= 4; i++) { Engine.Frame(); Input.mousePosition = centre - move * 300f + move * 150f * i; }
		Input.SetMouseButton(false, Input.mousePosition);
		Engine.Frame();
		return "swiped " + direction;
	}

	/// <summary>`shake`: the device is shaken for a few frames.</summary>
	static string Shake()
	{
		Vector3 rest = Input.acceleration;
		for (int i = 0; i < 10; i++) { Input.acceleration = new Vector3(i % 2 == 0 ? 3f : -3f, -1f, 0f); Engine.Frame(); }
		Input.acceleration = rest;
		Engine.Frame();
		return "shaken";
	}

	/// <summary>The screen as text: the active objects that show a text or a control, with their parents.</summary>
	public static string Screen()
	{
		var sb = new StringBuilder();
		foreach (GameObject root in Engine.Roots.Where(r => r.activeInHierarchy)) Print(root, 0, sb);
		return sb.ToString().TrimEnd();
	}
	static bool Print(GameObject g, int depth, StringBuilder sb)
	{
		var notes = new List<string>();
		foreach (Component c in g.GetComponents<Component>())
		{
			if (c is Text t && t.enabled && t.text != "") notes.Add("\"" + t.text.Replace("\n", " ") + "\"");
			else if (c is Button b && b.enabled) notes.Add(b.interactable ? "[button]" : "[button, off]");
			else if (c is Toggle tg) notes.Add(tg.isOn ? "[toggle on]" : "[toggle off]");
			else if (c is InputField f) notes.Add("[input \"" + f.text + "\"]");
			else if (c is Slider s) notes.Add("[slider " + s.value + "]");
			else if (c is Image i && i.sprite != null && i.enabled && i.sprite.name != "") notes.Add("<" + i.sprite.name + ">");
			else if (c is RawImage r && r.texture != null && r.enabled && r.texture.name != "") notes.Add("<" + r.texture.name + ">");
		}
		var line = new StringBuilder().Append(new string(' ', depth * 2)).Append(g.name);
		if (notes.Count > 0) line.Append("  ").Append(string.Join(" ", notes));
		var children = new StringBuilder();
		bool shown = false;
		foreach (Transform c in g.transform) if (c.gameObject.activeSelf) shown |= Print(c.gameObject, depth + 1, children);
		if (notes.Count == 0 && !shown) return false;
		sb.AppendLine(line.ToString()).Append(children);
		return true;
	}

	public static int Main(string[] args)
	{
		string data = null, script = null;
		var platform = RuntimePlatform.Android;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data") data = args[++i];
			else if (args[i] == "--platform") platform = args[++i].ToLowerInvariant() == "ios" ? RuntimePlatform.IPhonePlayer : RuntimePlatform.Android;
			else script = args[i];
		}
		var host = new PlayerHost(data, platform);
		Console.WriteLine("[Player] data " + Application.persistentDataPath);
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		string line;
		while ((line = input.ReadLine()) != null)
		{
			if (line.Trim() == "quit") break;
			Console.WriteLine("> " + line.Trim());
			string output = host.Execute(line);
			if (output != "") Console.WriteLine(output);
		}
		return 0;
	}
}
