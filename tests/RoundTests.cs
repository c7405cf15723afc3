/*
 * Plays whole rounds through GameRun: start-up, the menu, the tutorial stop, hits, misses, the
 * boss, coin drops, death, the continue offer and the end-level dialog. Each test starts a fresh
 * game, sometimes on a saved profile or with ads unavailable. It then steps time with Wait or
 * WaitFor and checks labels, found objects, dialog counts and console output. Globals such as the
 * coin drop chance and the forced-ad counter are set directly to make a case certain.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
	[Fact]
	public void StartHandsTheLoadingBoardOverToTheGameBoardWithMusic()
	{
		GameRun.Start();

		Assert.IsType<GameBoard>(GameRun.Board);
		// Once Start returns, the game board is active and the fade is fully transparent, and
		// music starts within a second.
		Assert.Equal(0f, Globals.gGameApp.Fade.GetComponent<CanvasGroup>().alpha);
		GameRun.Wait(1f);
		Assert.Contains("Play theme_", GameRun.Output.ToString());
	}

	[Fact]
	public void MenuShowsCoinsAndBestResultAndATapOutsideTheButtonsStartsARound()
	{
		string profile = GameRun.Start();
		Globals.gGameApp.User.Coins = 7;
		Globals.gGameApp.User.SaveBestResult(12);
		GameRun.Wait(0.1f);
		// Restarting on the same profile shows the coins and best result set before the restart.
		GameRun.Start(profile);
		Assert.Equal("7", GameRun.Label("coins_count_label"));
		Assert.Equal("12", GameRun.Label("best_result_count_label"));

		// Pressing the ammo button does not start a round, so no marker appears. A round begins
		// only from StartRound.
		Assert.True(Program.Press("button_ammo"));
		GameRun.Wait(1f);
		Assert.Null(GameRun.Find("marker"));

		GameRun.StartRound();
		Assert.NotNull(GameRun.Find("marker"));
		Assert.Equal("0", GameRun.Label("hit_count_label"));
	}

	[Fact]
	public void FirstRoundStopsForTheTutorialUntilATapAndSavesItsFlag()
	{
		string profile = GameRun.Start(tutorialDone: false);
		GameRun.StartRound();
		GameRun.Tap();
		// The enemy stays in place for 2 s while the prompt is up, yet Time.timeScale remains 1,
		// so the stop does not come from scaling time.
		Assert.True(GameRun.WaitFor(() => GameRun.Find("tutorial_tap") != null));
		Assert.Equal("Tap when the marker is in the sector", GameRun.Label("tutorial_tap"));
		Vector3 enemyPos = GameRun.Board.Enemy.transform.position;
		GameRun.Wait(2f);
		Assert.Equal(enemyPos, GameRun.Board.Enemy.transform.position);
		Assert.Equal(1f, Time.timeScale);

		// The second tap ends the tutorial, counts as a hit and writes was_tutorial to the saved
		// profile.
		GameRun.Tap();
		GameRun.Wait(1f);

		Assert.Null(GameRun.Find("tutorial_tap"));
		Assert.Equal("1", GameRun.Label("hit_count_label"));
		Assert.Equal("yes", GameRun.SavedUser(profile).GetFlagByName("was_tutorial"));
		Assert.DoesNotContain("Error", GameRun.Output.ToString());
	}

	[Fact]
	public void HitKillsTheZombieAndRaisesTheHitCount()
	{
		GameRun.Start();
		GameRun.StartRound();
		Character zombie = GameRun.Board.Enemy;

		// A kill raises the count and puts a new zombie in Board.Enemy at once. It also disables
		// the old zombie's Animator, and the old object is destroyed within 4 s.
		GameRun.Kill();

		Assert.Equal("1", GameRun.Label("hit_count_label"));
		Assert.NotSame(zombie, GameRun.Board.Enemy);
		Assert.False(zombie.GetComponent<Animator>().enabled);
		GameRun.Wait(4f);
		Assert.True(zombie == null);
	}

	[Fact]
	public void MissShowsTheMissMarkAndTheMarkerResumes()
	{
		GameRun.Start();
		GameRun.StartRound();
		Transform marker = GameRun.Find("marker").transform;

		// After a miss the miss mark shows and the marker holds still for at least half a second.
		// It then moves again within the next half second, without changing the hit count.
		GameRun.Shoot(false);
		GameRun.Wait(0.3f);

		Assert.NotNull(GameRun.Find("miss_obj"));
		float stopped = marker.localPosition.x;
		GameRun.Wait(0.5f);
		Assert.Equal(stopped, marker.localPosition.x);
		GameRun.Wait(0.5f);
		Assert.NotEqual(stopped, marker.localPosition.x);
		Assert.Equal("0", GameRun.Label("hit_count_label"));
	}

	[Fact]
	public void TheBossAfterNineZombiesTakesThreeHits()
	{
		GameRun.Start();
		GameRun.StartRound();
		// The first nine enemies are ordinary zombies, and the tenth is a boss.
		for (int i = 0; i < 9; ++i)
		{
			Assert.False(GameRun.Board.Enemy.Boss);
			GameRun.Kill();
		}
		Character boss = GameRun.Board.Enemy;
		Assert.True(boss.Boss);
		// The health bar's children are the boss's sectors. After two hits one stays active,
		// matching Health 1.
		GameObject[] sectors = boss.HealthBar.transform.Cast<Transform>().Select(t => t.gameObject).ToArray();

		// Hits on the boss do not raise the count until it dies: after two hits it still reads 9,
		// and the third makes it 10.
		GameRun.Kill();
		GameRun.Kill();
		Assert.Equal(1, boss.Health);
		Assert.Equal(1, sectors.Count(sector => sector.activeSelf));
		Assert.Equal("9", GameRun.Label("hit_count_label"));

		GameRun.Kill();
		Assert.Equal(0, boss.Health);
		Assert.Equal("10", GameRun.Label("hit_count_label"));
		// An ordinary zombie follows the boss.
		Assert.True(GameRun.WaitFor(() => GameRun.Board.Enemy != null && !GameRun.Board.Enemy.Boss));
	}

	[Fact]
	public void DroppedCoinAddsToTheCoinsAndFliesToTheCounter()
	{
		GameRun.Start();
		GameRun.StartRound();
		// A drop chance of 100 makes the hit drop a coin, adding 1 to the user's coins and to the
		// counter within 0.1 s.
		Globals.gDropCoinProb = 100;

		GameRun.Shoot(true);
		GameRun.Wait(0.1f);

		Assert.Equal(1, Globals.gGameApp.User.Coins);
		Assert.Equal("1", GameRun.Label("coins_count_label"));
		Transform coin = GameRun.Find("drop_coins").transform;
		// About 1.1 s later the coin has reached the dummy's position, within 0.01 on x and y.
		GameRun.Wait(1.1f);
		Vector3 target = GameRun.Find("pos_to_fly_dummy").transform.position;
		Assert.Equal(target.x, coin.position.x, 0.01f);
		Assert.Equal(target.y, coin.position.y, 0.01f);
	}

	[Theory]
	[InlineData(true, "continue_level_dialog")]
	[InlineData(false, "end_level_dialog")]
	public void ZombieReachingTheHeroEndsTheRound(bool adsReady, string dialog)
	{
		// With an ad ready, a death opens the continue offer, and otherwise the end-level dialog.
		// Either way exactly one dialog is open and already fully shown.
		GameRun.Start(adsReady: adsReady);
		GameRun.StartRound();

		GameRun.Die();

		Assert.Equal(1, Globals.gGameApp.GetDialogsCount());
		Assert.NotNull(GameRun.Find(dialog));
		Assert.Equal(1f, GameRun.Find(dialog).GetComponent<CanvasGroup>().alpha);
		Assert.Equal(Vector3.one, GameRun.Find(dialog).transform.localScale);
	}

	[Fact]
	public void ContinueCountdownRunsOutIntoTheEndLevelDialog()
	{
		GameRun.Start();
		GameRun.StartRound();
		GameRun.Die();
		Image timer = GameRun.Find("timer").GetComponent<Image>();
		// The continue timer counts down through digit sprites from 4 to 0. The end-level dialog
		// appears only about 1.5 s after 0, and the continue dialog is gone a second later.
		Assert.True(GameRun.WaitFor(() => timer.sprite == Globals.gTimeDigits[4]));
		Assert.True(GameRun.WaitFor(() => timer.sprite == Globals.gTimeDigits[0]));
		Assert.Null(GameRun.Find("end_level_dialog"));

		GameRun.Wait(1.5f);

		Assert.NotNull(GameRun.Find("end_level_dialog"));
		GameRun.Wait(1f);
		Assert.Null(GameRun.Find("continue_level_dialog"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void NoAdsOpensTheEndLevelDialogAtOnce(bool duringCountdown)
	{
		GameRun.Start();
		GameRun.StartRound();
		// Either the hero dies at once, or the test waits for the zombie to reach him. Both paths
		// must end with the continue dialog open.
		if (duringCountdown)
		{
			GameRun.Die();
		}
		else
		{
			Assert.True(GameRun.WaitFor(() => GameRun.Find("continue_level_dialog") != null));
		}
		Assert.Equal("No, thanks", GameRun.Label("button_no_ads"));

		Assert.True(Program.Press("button_no_ads"));

		Assert.NotNull(GameRun.Find("end_level_dialog"));
		// Six seconds runs past the countdown, so the checks show that the countdown does not open
		// a second end-level dialog.
		GameRun.Wait(6f);
		Assert.Null(GameRun.Find("continue_level_dialog"));
		Assert.Equal(1, Globals.gGameApp.GetDialogsCount());
		Assert.DoesNotContain("Error", GameRun.Output.ToString());
	}

	[Fact]
	public void ContinueGoesOnAfterTheAdWithACountdown()
	{
		GameRun.Start();
		GameRun.StartRound();
		GameRun.Kill();
		GameRun.Die();
		Assert.Equal("Continue", GameRun.Label("button_continue"));

		// Continue shows the rewarded ad, then counts down from 2 with no enemy on the board. The
		// next digit shows after 1.5 s, and a zombie returns within 2 s more.
		Assert.True(Program.Press("button_continue"));

		Assert.Contains("Rewarded ad shown", GameRun.Output.ToString());
		Image count = GameRun.Find("continue_time_label").GetComponent<Image>();
		Assert.Same(Globals.gTimeDigits[2], count.sprite);
		Assert.Null(GameRun.Board.Enemy);
		GameRun.Wait(1.5f);
		Assert.Same(Globals.gTimeDigits[1], count.sprite);
		Assert.True(GameRun.WaitFor(() => GameRun.Board.Enemy != null, 2f));
		Assert.Null(GameRun.Find("continue_level_dialog"));
		// The hit count carries over from before the death. A second death goes straight to the
		// end-level dialog with no second offer.
		GameRun.Kill();
		Assert.Equal("2", GameRun.Label("hit_count_label"));

		GameRun.Die();
		Assert.NotNull(GameRun.Find("end_level_dialog"));
	}

	[Fact]
	public void ToMenuSavesTheBestResultAndReturnsToTheMenu()
	{
		string profile = GameRun.Start(adsReady: false);
		GameRun.StartRound();
		GameRun.Kill();
		GameRun.Kill();
		GameRun.Die();
		// With no ad ready, the end-level dialog shows the round's 2 hits and no watch-ads button.
		Assert.Equal("2", GameRun.Label("result_label"));
		Assert.Null(GameRun.Find("watch_ads_button"));

		// Leaving to the menu saves 2 as the best result, both on screen and in the profile, and a
		// new round starts from 0.
		Assert.True(Program.Press("to_menu_button"));
		GameRun.Wait(1f);

		Assert.Null(GameRun.Find("end_level_dialog"));
		Assert.Null(GameRun.Find("marker"));
		Assert.Equal("2", GameRun.Label("best_result_count_label"));
		Assert.Equal(2, GameRun.SavedUser(profile).GetIntFlagByName("best_result"));
		GameRun.StartRound();
		Assert.Equal("0", GameRun.Label("hit_count_label"));
	}

	[Fact]
	public void WatchAdsDoublesTheRoundsCoins()
	{
		GameRun.Start();
		GameRun.StartRound();
		Globals.gDropCoinProb = 100;
		GameRun.Kill();
		GameRun.Die();
		// The one dropped coin shows as the round's coins. Watching the ad doubles it to 2 in the
		// dialog, the user's balance and the menu counter, and removes the button.
		Assert.True(Program.Press("button_no_ads"));
		GameRun.Wait(1.5f);
		Assert.Equal("1", GameRun.Label("coins_label"));

		Assert.True(Program.Press("watch_ads_button"));
		GameRun.Wait(1f);

		Assert.Equal("2", GameRun.Label("coins_label"));
		Assert.Equal(2, Globals.gGameApp.User.Coins);
		Assert.Equal("2", GameRun.Label("coins_count_label"));
		Assert.Null(GameRun.Find("watch_ads_button"));
	}

	[Fact]
	public void TenthPlayForcesAnAdBeforeTheMenu()
	{
		GameRun.Start();
		// Setting the counter to 1 makes this play the one that forces an ad on the way to the
		// menu, after which the counter is back at 10.
		Globals.gPlayCountToForceAds = 1;
		GameRun.StartRound();
		GameRun.Die();
		Assert.True(Program.Press("button_no_ads"));
		GameRun.Wait(1.5f);

		Assert.True(Program.Press("to_menu_button"));
		GameRun.Wait(1f);

		Assert.Contains("Rewarded ad shown", GameRun.Output.ToString());
		Assert.Equal(10, Globals.gPlayCountToForceAds);
		Assert.Null(GameRun.Find("end_level_dialog"));
		// A new round can still start after the forced ad.
		GameRun.StartRound();
	}
}
