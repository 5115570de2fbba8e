using System.IO;
using UnityEngine;

// The start as a user drives it: the example's scenes, commands and screen.
class Play {
	public Play() {
		Program.Start();
	}

	public string Do(params string[] lines) {
		var o = new StringWriter();
		foreach (string line in lines)
			Program.Exec(line, o);
		return o.ToString();
	}

	public string Screen() {
		return Do("screen");
	}

	// Frames of 1/30 s until the condition holds, at most the given seconds
	public bool Until(System.Func<bool> done, float seconds) {
		for (int i = 0; i < seconds * 30 && !done(); i++)
			Host.Step(1f / 30);
		return done();
	}
}
