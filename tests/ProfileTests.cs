/*
 * Checks that the user profile, kept as profile.xml in a profile directory, holds coins, volumes
 * and flags across a restart, and that its loader and flag helpers read and compare values as the
 * game expects. GameRun.Start returns the directory it uses, which a later Start or SavedUser call
 * reads back. LoadProfile writes hand-made XML into a fresh temporary directory for the loader
 * tests.
 */
using System.IO;
using Xunit;

public class ProfileTests
{
	[Fact]
	public void ProfileSurvivesARestart()
	{
		string profile = GameRun.Start(adsReady: false);
		Globals.gGameApp.User.SaveBestResult(50);
		Globals.gGameApp.User.MusicVolume = 0.25f;
		Globals.gGameApp.User.SoundsVolume = 0.75f;
		GameRun.StartRound();
		// A drop chance of 100 makes the kill drop one coin, which is why one coin is expected
		// after the restart.
		Globals.gDropCoinProb = 100;
		GameRun.Kill();
		GameRun.Die();
		Assert.True(Program.Press("to_menu_button"));
		GameRun.Wait(1f);

		// Restarting on the same directory with tutorialDone: false still reads was_tutorial as
		// "yes", the value already stored in the profile.
		GameRun.Start(profile, tutorialDone: false);

		User user = Globals.gGameApp.User;
		Assert.Equal(1, user.Coins);
		Assert.Equal(50, user.GetIntFlagByName("best_result"));
		Assert.Equal("yes", user.GetFlagByName("was_tutorial"));
		Assert.Equal(0.25f, user.MusicVolume);
		Assert.Equal(0.75f, user.SoundsVolume);
		Assert.Equal("1", GameRun.Label("coins_count_label"));
		Assert.Equal("50", GameRun.Label("best_result_count_label"));
	}

	private static User LoadProfile(string xml)
	{
		string profile = Directory.CreateTempSubdirectory().FullName;
		File.WriteAllText(Path.Combine(profile, "profile.xml"), xml);
		return GameRun.SavedUser(profile);
	}

	[Fact]
	public void LoadReadsCoinsVolumesAndFlags()
	{
		// A flag with no name attribute is stored under the empty name, and an absent integer flag
		// reads as 0.
		User user = LoadProfile("<root coins=\"42\" music_volume=\"0.5\" sounds_volume=\"0\"><flags>" +
			"<flag name=\"best_result\" value=\"17\" /><flag value=\"nameless\" /></flags></root>");

		Assert.Equal(42, user.Coins);
		Assert.Equal(0.5f, user.MusicVolume);
		Assert.Equal(0f, user.SoundsVolume);
		Assert.Equal(17, user.GetIntFlagByName("best_result"));
		Assert.Equal("nameless", user.GetFlagByName(string.Empty));
		Assert.Equal(0, user.GetIntFlagByName("missing"));
		// IsHaveCoins is true for an amount equal to the balance and false for one above it.
		Assert.True(user.IsHaveCoins(42));
		Assert.False(user.IsHaveCoins(43));
	}

	[Fact]
	public void BestResultOnlyRises()
	{
		User user = LoadProfile("<root><flags /></root>");

		// A lower result does not replace a saved higher one.
		user.SaveBestResult(5);
		user.SaveBestResult(3);

		Assert.Equal(5, user.GetIntFlagByName("best_result"));
	}

	[Fact]
	public void RealPurchaseIsFoundInTheTenPurchaseFlags()
	{
		User user = LoadProfile("<root><flags><flag name=\"real_purchase_9\" value=\"sku.pack.big\" />" +
			"<flag name=\"real_purchase_10\" value=\"sku.other\" /></flags></root>");

		// The stored "sku.pack.big" matches the shorter "pack.big". "sku.other" is not found
		// because it sits in real_purchase_10, outside the ten flags that are checked.
		Assert.True(user.IsWasRealPurchase("pack.big"));
		Assert.False(user.IsWasRealPurchase("sku.other"));
		Assert.False(user.IsWasRealPurchase("sku.none"));
	}

	[Fact]
	public void FullScreenIsOnUnlessTheFlagSaysOtherwise()
	{
		User user = LoadProfile("<root><flags /></root>");
		// With no full_screen flag the game is full screen, and only the value "False" turns it
		// off.
		Assert.True(user.IsFullScreen());

		user.SetFlagByName("full_screen", "True");
		Assert.True(user.IsFullScreen());

		user.SetFlagByName("full_screen", "False");
		Assert.False(user.IsFullScreen());
	}
}
