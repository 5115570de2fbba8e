using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a test again in a new load context, so the game's and the engine's statics are as a new
// process has them, with its own save folders, a seeded Random, and the log (standard error) and
// standard output kept. The settings a test changes are given back after it.
static class Fresh {
	static string[] SETTINGS = { "LANG", "ANDROID_INSTALLER", "PLAY_GAMES_SIGN_IN" };

	public static bool Run(object test, [CallerMemberName] string method = null) {
		if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly) != AssemblyLoadContext.Default) return false;
		string dir = Directory.CreateTempSubdirectory("game-test").FullName;
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(dir, "data"));
		Environment.SetEnvironmentVariable("GAME_CLOUD_DIR", Path.Combine(dir, "cloud"));
		Environment.SetEnvironmentVariable("SEED", "1");
		string[] settings = Array.ConvertAll(SETTINGS, Environment.GetEnvironmentVariable);
		var log = new StringWriter();
		AppDomain.CurrentDomain.SetData("log", log);
		AppDomain.CurrentDomain.SetData("out", new StringWriter());
		TextWriter err = Console.Error, stdout = Console.Out;
		Console.SetError(log);
		Console.SetOut((TextWriter)AppDomain.CurrentDomain.GetData("out"));
		try {
			Launch(test, method);
		} finally {
			Console.SetError(err);
			Console.SetOut(stdout);
			for (int i = 0; i < SETTINGS.Length; i++)
				Environment.SetEnvironmentVariable(SETTINGS[i], settings[i]);
		}
		Assert.DoesNotContain("Exception", log.ToString());
		return true;
	}

	// A restart: the named method runs in another new context, with the same save folders.
	public static void Launch(object test, string method) {
		var context = new Context(Path.GetDirectoryName(typeof(Fresh).Assembly.Location));
		Type type = context.LoadFromAssemblyName(typeof(Fresh).Assembly.GetName()).GetType(test.GetType().FullName);
		try {
			type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
		} catch (TargetInvocationException e) {
			ExceptionDispatchInfo.Capture(e.InnerException).Throw();
		}
	}

	// What the game logged so far in this test
	public static string Log {
		get { return AppDomain.CurrentDomain.GetData("log").ToString(); }
	}

	// What the game printed so far in this test
	public static string Out {
		get { return AppDomain.CurrentDomain.GetData("out").ToString(); }
	}

	class Context : AssemblyLoadContext {
		string dir;

		public Context(string dir) {
			this.dir = dir;
		}

		protected override Assembly Load(AssemblyName name) {
			string path = Path.Combine(dir, name.Name + ".dll");
			return name.Name == "Game" || name.Name == "Stubs" || name.Name == "Example" || name.Name == "Tests" ? LoadFromAssemblyPath(path) : null;
		}
	}
}
