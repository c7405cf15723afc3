/*
 * Exercises the game's smaller pieces in isolation: the text table, the sound pool, music
 * rotation, the reversed progress bar, phrase bubbles, weighted random choice, stacked dialogs,
 * the analytics calls and credential XML. Most tests drive real components through GameRun or
 * Host, then read back labels, transforms or captured console output. The two tests here that
 * change a global in Globals set it back before asserting, so a failed assert does not leave the
 * change in place for the next test.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using DTDEditor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests
{
	[Fact]
	public void TextTableSkipsCommentsTrimsOneTrailingSpaceAndKeepsTheLastRepeat()
	{
		// With the language postfix set to "_rules", the manager loads a different text table. The
		// postfix goes back to "_en" right after construction, so the last assert and later tests
		// read the usual table.
		Globals.gCurrentLangPostfix = "_rules";
		GameTextManager texts = new GameTextManager();
		Globals.gCurrentLangPostfix = "_en";

		// Ids 10 to 13 of the "_rules" table cover the cases named by the test: comment lines
		// skipped, one trailing space trimmed and a repeated id keeping its last value (11 reads
		// "second"). Id 12 reads as empty and 13 keeps its inner double space.
		Assert.Equal("Click here", texts.GetGameText(10));
		Assert.Equal("second", texts.GetGameText(11));
		Assert.Equal(string.Empty, texts.GetGameText(12));
		Assert.Equal("two  spaces", texts.GetGameText(13));
		// A fresh manager built under "_en" reads id 6 as the tutorial prompt that RoundTests
		// expects on screen.
		Assert.Equal("Tap when the marker is in the sector", new GameTextManager().GetGameText(6));
	}

	[Fact]
	public void SoundsShareAPoolOfFourSourcesAndCanBeSwitchedOff()
	{
		GameRun.Start();
		SoundsManager sounds = SoundsManager.Instance;
		// Four plays of one clip each get a source, and the fifth returns null because the pool of
		// four is full.
		for (int i = 0; i < 4; ++i)
		{
			Assert.NotNull(sounds.PlaySound("hero/shoot/shoot_1"));
		}
		Assert.Null(sounds.PlaySound("hero/shoot/shoot_1"));
		// After 0.3 s a source is free again for a new clip. An unknown clip path returns null
		// instead of a source.
		GameRun.Wait(0.3f);
		Assert.NotNull(sounds.PlaySound("zombie/hit/hit_2"));
		Assert.Null(sounds.PlaySound("zombie/hit/missing"));

		// With sounds switched off, PlaySound returns null. The flag is restored before the
		// assert, so a failure does not leave sound off for other tests.
		Globals.gNeedPlaySounds = false;
		AudioSource source = sounds.PlaySound("hero/shoot/shoot_1");
		Globals.gNeedPlaySounds = true;
		Assert.Null(source);
	}

	[Fact]
	public void MusicPlaysEveryThemeOnceBeforeTheListTurnsOver()
	{
		GameRun.Start();
		// Over 11 s of play the log shows four "Play theme_N" lines. The first three name
		// different themes, so no theme repeats until the list has gone round.
		GameRun.Wait(11f);

		// Each match keeps only the name captured by the group, for example "theme_2" from "Play
		// theme_2".
		string[] played = Regex.Matches(GameRun.Output.ToString(), "Play (theme_\\d)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(4, played.Length);
		Assert.Equal(3, played.Take(3).Distinct().Count());
	}

	[Fact]
	public void ReversedProgressBarSlidesLeftAsItEmpties()
	{
		Host.Reset();
		GameObject bar = new GameObject("bar");
		GameObject image = new GameObject("imageProgress", typeof(RectTransform), typeof(Image));
		image.transform.SetParent(bar.transform);
		((RectTransform)image.transform).sizeDelta = new Vector2(200f, 20f);
		ProgressBar progressBar = bar.AddComponent<ProgressBar>();
		progressBar.Type = ProgressBarType.HORIZONTAL_REVERS;

		progressBar.SetProgress(0.25f);
		Assert.Equal(-150f, image.transform.localPosition.x);

		// Animated towards 1 with the 0.5 argument, after 0.5 s the bar reads 0.5 and sits at -(1
		// - 0.5) * 200 = -100.
		progressBar.SetProgress(1f, true, 0.5f);
		Program.Wait(0.5f);
		Assert.Equal(0.5f, progressBar.GetProgress());
		Assert.Equal(-100f, image.transform.localPosition.x);
	}

	[Fact]
	public void PhraseBubbleStandsOnTheFightersSideAndDropsEventsItHasNoChanceFor()
	{
		Host.Reset();
		PhraseController enemy = new GameObject("enemy", typeof(PhraseController)).GetComponent<PhraseController>();
		PhraseController player = new GameObject("player", typeof(PhraseController)).GetComponent<PhraseController>();
		// Init(true) places the enemy's bubble at (200, 550, 0). Init(false) mirrors the player's
		// bubble to x = -200 and flips its back image with an x scale of -1.
		enemy.Init(true);
		player.Init(false);

		Transform bubble = enemy.transform.Find("battle_phrase_bubble");
		Assert.Equal(new Vector3(200f, 550f, 0f), bubble.localPosition);
		Assert.Equal(-200f, player.transform.Find("battle_phrase_bubble").localPosition.x);
		Assert.Equal(-1f, player.transform.Find("battle_phrase_bubble").Find("back").localScale.x);

		// An event with no chance of a phrase is not marked at once. After 0.1 s it counts as
		// shown, but the bubble stays fully transparent, so nothing is seen.
		enemy.PushEvent(EventPhraseType.NONE);
		Assert.False(enemy.IsPhraseWasShown());
		Program.Wait(0.1f);
		Assert.True(enemy.IsPhraseWasShown());
		Assert.Equal(0f, bubble.GetComponent<CanvasGroup>().alpha);

		// When Accelerated is set, the same event is marked as shown immediately, with no wait.
		player.Accelerated = true;
		player.PushEvent(EventPhraseType.NONE);
		Assert.True(player.IsPhraseWasShown());
	}

	[Fact]
	public void WeightedChoiceFallsInTheRangesOfItsWeightsAndIsEmptyWithNone()
	{
		// An empty RandomProb returns string.Empty, and entries of weight 0 are never picked, so
		// only "show" can come out of onlyLast. The 50 draws guard against a single lucky draw.
		RandomProb none = new RandomProb();
		RandomProb onlyLast = new RandomProb();
		onlyLast.AddValue("skip", 0f);
		onlyLast.AddValue("show", 30f);
		onlyLast.AddValue("never", 0f);

		for (int i = 0; i < 50; ++i)
		{
			Assert.Equal(string.Empty, none.GetRandomValue());
			Assert.Equal("show", onlyLast.GetRandomValue());
		}
	}

	[Fact]
	public void CoveredDialogDarkensAndOnlyAClickOutsideClosesADialogThatAllowsIt()
	{
		GameRun.Start();
		// The two dialogs differ only in the second StartDialog argument: true for lower, false
		// for upper.
		Dialog lower = GameRun.Board.StartDialog("end_level_dialog", true, 0.1f, true, true).GetComponent<Dialog>();
		GameRun.Wait(1f);
		Dialog upper = GameRun.Board.StartDialog("continue_level_dialog", false, 0.1f, true, true).GetComponent<Dialog>();
		GameRun.Wait(1f);
		// While upper covers it, lower's CanvasGroup is not interactable. It becomes interactable
		// again once upper is gone.
		Assert.False(lower.GetComponent<CanvasGroup>().interactable);
		Assert.True(upper.GetComponent<CanvasGroup>().interactable);

		// A tap at (100, 100) does not close upper, which was started with false, so it is hidden
		// explicitly. The null comparison uses Unity's equality, which is true for a destroyed
		// object.
		Program.Tap(new Vector3(100f, 100f), null);
		Assert.False(upper.IsOnClose);
		upper.HideDialog(1f);
		GameRun.Wait(1f);
		Assert.True(upper == null);
		Assert.True(lower.GetComponent<CanvasGroup>().interactable);

		// GameRun.Tap leaves lower open, while the tap at (100, 100) closes it, after which no
		// dialogs remain.
		GameRun.Tap();
		Assert.False(lower.IsOnClose);
		Program.Tap(new Vector3(100f, 100f), null);
		GameRun.Wait(1f);
		Assert.True(lower == null);
		Assert.Equal(0, Globals.gGameApp.GetDialogsCount());
	}

	[Fact]
	public void AnalyticsCallsSendTheirEventsWithTheirValues()
	{
		StringWriter output = new StringWriter();
		// The analytics calls write their events to the console, so output is redirected to a
		// StringWriter and searched afterwards.
		Console.SetOut(output);

		DevToDevRealization.Init();
		DevToDevRealization.SetUserLevel(3);
		DevToDevRealization.LevelUp(4);
		DevToDevRealization.RealPayment(2f, "big pack", "USD", "t-1");
		DevToDevRealization.InAppPurchase("sword", 50);
		DevToDevRealization.CustomEventWithParams("shop", "item", "sword");
		DevToDevRealization.CustomEvent("opened");
		DevToDevRealization.StartProgressionEvent(3, 7);
		DevToDevRealization.EndProgressionEvent(3, 7, 5, 20, 2, 0);
		DevToDevRealization.EndProgressionEvent(3, 7, 0, 0, 0, 0);

		string sent = output.ToString();
		Assert.Contains("Initialize: app YOUR_DEVTODEV_APP_ID", sent);
		Assert.Contains("CurrentLevel: level 3", sent);
		Assert.Contains("LevelUp: level 4", sent);
		Assert.Contains("RealPayment: transaction t-1, big pack, price 2 USD", sent);
		// The purchase is logged with an empty id, an amount of 1 and the given 50 as a price in
		// coins.
		Assert.Contains("InAppPurchase: id , sword, amount 1, price 50 coins", sent);
		Assert.Contains("CustomEvent: shop, {item: sword}", sent);
		Assert.Contains("CustomEvent: opened", sent);
		Assert.Contains("StartProgressionEvent: 03_07", sent);
		// Arguments 3, 7, 5, 20, 2 log as name 03_07, 5 coins spent, and 20 coins and 2 stars
		// earned. With the same last argument, the all-zero call logs success False, so success
		// follows from the other values.
		Assert.Contains("EndProgressionEvent: 03_07, earned {coins: 20, stars: 2}, spent {coins: 5}, success True", sent);
		Assert.Contains("EndProgressionEvent: 03_07, earned {coins: 0, stars: 0}, spent {coins: 0}, success False", sent);
	}

	[Theory]
	[InlineData(3, 7, "03_07")]
	[InlineData(12, 10, "12_10")]
	public void ProgressionNamesArePaddedToTwoDigits(int island, int level, string name)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);

		DevToDevRealization.StartProgressionEvent(island, level);

		// The trailing comma checks that the padded name ends there.
		Assert.Contains("StartProgressionEvent: " + name + ",", output.ToString());
	}

	[Fact]
	public void CredentialsRoundTripThroughXmlAttributes()
	{
		XmlSerializer serializer = new XmlSerializer(typeof(DTDCredentials));
		StringWriter xml = new StringWriter();

		serializer.Serialize(xml, new DTDCredentials(DTDPlatform.iOS, "key-1", "secret-1"));
		DTDCredentials read = (DTDCredentials)serializer.Deserialize(new StringReader(xml.ToString()));

		// Platform, key and secret are written as attributes and read back unchanged. A
		// credentials object built with no arguments has an empty key.
		Assert.Contains("platform=\"iOS\" key=\"key-1\" secret=\"secret-1\"", xml.ToString());
		Assert.Equal(DTDPlatform.iOS, read.Platform);
		Assert.Equal("key-1", read.Key);
		Assert.Equal("secret-1", read.Secret);
		Assert.Equal(string.Empty, new DTDCredentials().Key);
	}
}
