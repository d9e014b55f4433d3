using Xunit;

public class StartTests {

	[Fact]
	public void InitLoadsSaveServerAndMastersThenShowsTheTitle () {
		using (Game g = new Game ()) {
			string screen = g.Do ();
			Assert.Contains ("title/LblGold: 0", screen);
			Assert.Contains ("title/PRPanel/PRImage: [banner.png]", screen);
		}
	}
}
