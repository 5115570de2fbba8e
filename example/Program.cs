using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

// The host's part: loads the scenes, runs frames of 1/30 s, takes one command a line and prints the screen.
public static class Program {
	const float DT = 1f / 30;

	public static void Main(string[] args) {
		Start();
		TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		string line;
		while (!Application.quitRequested && (line = input.ReadLine()) != null && Exec(line, Console.Out)) { }
	}

	// Registers the scenes, loads scene 0 and steps until the Game scene runs, printing the loading screen's percent as it changes.
	public static void Start() {
		string seed = Environment.GetEnvironmentVariable("SEED");
		if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.InitState(int.Parse(seed));
		Scenes.Register();
		Host.Start();
		string percent = Scenes.startup.percentText.text;
		while (Scenes.game == null || GameController.inst != Scenes.game) {
			Host.Step(DT);
			if (Scenes.startup.percentText.text != percent) Console.WriteLine("Loading " + (percent = Scenes.startup.percentText.text));
		}
		Host.Step(DT);
	}

	// Runs one command line, writing its echo and output; false on quit.
	public static bool Exec(string line, TextWriter o) {
		line = line.Trim();
		if (line == "" || line[0] == '#') return true;
		o.WriteLine("> " + line);
		int sp = line.IndexOf(' ');
		string cmd = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		sp = arg.LastIndexOf(' ');
		string name = sp < 0 ? arg : arg.Substring(0, sp).Trim(), val = sp < 0 ? "" : arg.Substring(sp + 1);
		switch (cmd) {
			case "wait":
				float s = arg == "" ? 1 : float.Parse(arg, CultureInfo.InvariantCulture);
				for (int i = Mathf.RoundToInt(s * 30); i > 0; i--) Host.Step(DT);
				return true;
			case "tap":
				Host.PressMouse(0, new Vector2(Screen.width / 2f, Screen.height / 2f));
				break;
			case "back":
				Host.PressKey(KeyCode.Escape);
				break;
			case "click":
				if (!Click(arg, o)) return true;
				break;
			case "set":
				var go = Find(g => Same(g.name, name) && (g.GetComponent<Slider>() != null || g.GetComponent<Toggle>() != null));
				if (go == null) { o.WriteLine("no slider or toggle: " + name); return true; }
				if (go.GetComponent<Slider>() != null) go.GetComponent<Slider>().value = float.Parse(val, CultureInfo.InvariantCulture);
				else go.GetComponent<Toggle>().isOn = val == "1" || val.ToLower() == "true";
				break;
			case "scroll":
				go = Find(g => Same(g.name, name) && g.GetComponentInChildren<Scrollbar>() != null);
				if (go == null) { o.WriteLine("no scrollbar: " + name); return true; }
				var bar = go.GetComponentInChildren<Scrollbar>();
				bar.value = float.Parse(val, CultureInfo.InvariantCulture);
				Action<float> scrolled;
				if (Scenes.scrolls.TryGetValue(bar, out scrolled)) scrolled(bar.value);
				break;
			case "screen":
				Print(o);
				return true;
			case "quit":
				return false;
			default:
				o.WriteLine("unknown command: " + cmd);
				return true;
		}
		Host.Step(DT);
		return true;
	}

	// A Button by name or visible text, else an object by path; presses it or sends it a pointer-down.
	static bool Click(string name, TextWriter o) {
		GameObject go = name.Contains('/') ? null : Find(g => g.GetComponent<Button>() != null && (Same(g.name, name) || Walk(g).Any(t => t.GetComponent<Text>() != null && Same(t.GetComponent<Text>().text, name))));
		go = go ?? Path(name);
		if (go == null) {
			o.WriteLine("nothing to click: " + name);
			return false;
		}
		var b = go.GetComponent<Button>();
		if (b == null) Host.PointerDown(go);
		else if (!Host.Press(b)) o.WriteLine(name + " is locked");
		return true;
	}

	static bool Same(string a, string b) {
		return string.Equals(Clean(a), b, StringComparison.OrdinalIgnoreCase);
	}

	static string Clean(string s) {
		return Regex.Replace(s ?? "", "<[^>]*>", "").Replace("\n", " | ").Trim();
	}

	// The open windows, bottom first (GameController keeps them private), and the privacy panel when shown
	static List<GameObject> Windows() {
		var list = (List<GameObject>)typeof(GameController).GetField("windowList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameController.inst);
		list = list.Where(w => w.activeSelf).ToList();
		if (PrivacyController.inst.privacyPanel.activeSelf) list.Add(PrivacyController.inst.privacyPanel);
		return list;
	}

	// Where a name is looked for: the top window (a popup's background takes the touches meant for the one under it), else the whole scene
	static IEnumerable<GameObject> Layers() {
		var w = Windows();
		return w.Count > 0 ? w.Skip(w.Count - 1) : Host.Roots();
	}

	static IEnumerable<GameObject> Walk(GameObject go) {
		if (!go.activeSelf) yield break;
		yield return go;
		foreach (Transform c in go.transform)
			foreach (var g in Walk(c.gameObject)) yield return g;
	}

	static GameObject Find(Func<GameObject, bool> match) {
		return Layers().SelectMany(Walk).FirstOrDefault(match);
	}

	// A path of names from a window; a number picks the child at that index
	static GameObject Path(string path) {
		var segs = path.Split('/');
		var go = Layers().FirstOrDefault(w => Same(w.name, segs[0])) ?? Find(g => Same(g.name, segs[0]));
		for (int i = 1; go != null && i < segs.Length; i++) {
			Transform t = go.transform;
			int n;
			go = null;
			if (int.TryParse(segs[i], out n)) {
				if (n < t.childCount) go = t.GetChild(n).gameObject;
			}
			else {
				foreach (Transform c in t)
					if (go == null && Same(c.name, segs[i])) go = c.gameObject;
			}
		}
		return go;
	}

	static void Print(TextWriter o) {
		var g = GameController.inst;
		var wins = Windows();
		if (wins.Count == 0) {
			wins.Add(g.hud);
			if (g.pauseCover.activeSelf) wins.Add(g.pauseCover);
		}
		foreach (var w in wins) {
			o.WriteLine("[" + w.name + "]");
			Dump(w.transform, w.name, o);
		}
		var sprite = g.enemy.GetComponent<SpriteRenderer>().sprite;
		o.WriteLine("Enemy: " + (sprite != null ? sprite.name + " (" + g.enemy.healthBar.label.text + ")" : "none") + " | Health: " + g.player.healthBar.label.text
			+ " | XP: " + g.player.xpBar.label.text + " | Coins: " + g.player.coinDisplay.text + " | Gems: " + g.player.gemDisplay.text);
	}

	// One line for each active Text, Button, Slider, Toggle and item picture, with its path
	static void Dump(Transform t, string path, TextWriter o) {
		var go = t.gameObject;
		var group = go.GetComponent<CanvasGroup>();
		if (group != null && group.alpha == 0) return;
		string mark = "";
		Transform label = null;
		var b = go.GetComponent<Button>();
		if (b != null) {
			bool locked = !b.interactable;
			for (var p = t; p != null; p = p.parent)
				if (p.GetComponent<CanvasGroup>() != null && !p.GetComponent<CanvasGroup>().interactable) locked = true;
			mark = locked ? " [button, locked]" : " [button]";
		}
		if (go.GetComponent<Toggle>() != null) mark += go.GetComponent<Toggle>().isOn ? " [x]" : " [ ]";
		if (mark != "" && go.GetComponent<Text>() == null)
			foreach (Transform c in t)
				if (c.name == "Text") label = c;
		if (go.GetComponent<Slider>() != null) mark += " = " + go.GetComponent<Slider>().value.ToString("0.00", CultureInfo.InvariantCulture);
		var item = go.GetComponent<ItemImageController>();
		if (item != null && item.image.sprite != null && item.image.sprite != item.emptySprite) mark += " <" + item.image.sprite.name + ">";
		var text = (label ?? t).GetComponent<Text>();
		string s = text != null ? Clean(text.text) : "";
		if (mark != "" || s != "") o.WriteLine("  " + path + mark + (s != "" ? ": " + s : ""));
		foreach (Transform c in t)
			if (c != label && c.gameObject.activeSelf) Dump(c, path + "/" + Segment(c), o);
	}

	// A child's name, or its index where a sibling has the same name
	static string Segment(Transform c) {
		int i = 0, index = 0, same = 0;
		foreach (Transform s in c.parent) {
			if (s == c) index = i;
			if (s.name == c.name) same++;
			i++;
		}
		return same > 1 || c.name.EndsWith("(Clone)") ? index.ToString() : c.name;
	}
}
