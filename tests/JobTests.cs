using Xunit;

public class JobTests {
	[Fact]
	public void StartupOpensMainMenuWithModesLocked() {
		if (Fresh.Run(this)) return;
		string screen = new Play().Screen();
		Assert.Contains("MainMenu/Campaign [button]", screen);
		Assert.Contains("MainMenu/Endless [button, locked]", screen);
		Assert.Contains("MainMenu/Boss Lair [button, locked]", screen);
	}
}
