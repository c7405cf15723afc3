/*
 * Runs the game in this process as the player program does: the same scene builders, frames of
 * 1/30 s and taps. Each Start is a new start of the program on a profile folder.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class GameRun
{
	/// <summary>What the program printed since the last Start.</summary>
	public static StringWriter Output;

	public static GameBoard Board
	{
		get { return (GameBoard)Globals.gGameApp.Board; }
	}

	/// <summary>Starts the program on the profile folder (a new one by default) and waits for the menu.</summary>
	public static string Start(string profile = null, bool adsReady = true, bool tutorialDone = true)
	{
		profile = profile ?? Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", profile);
		Environment.SetEnvironmentVariable("ADS_READY", adsReady ? null : "0");
		if (tutorialDone)
		{
			User user = new User();
			user.Load();
			user.SetFlagByName("was_tutorial", "yes");
			user.Save(false);
		}
		Output = new StringWriter();
		Console.SetOut(Output);
		Host.Reset();
		Globals.gTimeDigits.Clear();
		Globals.gPlayCountToForceAds = 10;
		Globals.gWasContinueLevel = false;
		Globals.gDropCoinProb = Globals.gDefaultDropCoinProb;
		Scenes.Register();
		Host.LoadScene("loading");
		Wait(1f);
		return profile;
	}

	/// <summary>The profile as saved in the folder.</summary>
	public static User SavedUser(string profile)
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", profile);
		User user = new User();
		user.Load();
		return user;
	}

	public static void Wait(float seconds)
	{
		Program.Wait(seconds);
	}

	public static void Tap()
	{
		Program.Tap(new Vector3(960f, 540f), null);
	}

	public static bool WaitFor(Func<bool> condition, float seconds = 15f)
	{
		for (float time = 0f; time < seconds && !condition(); time += Program.FrameStep)
		{
			Host.Frame(Program.FrameStep);
		}
		return condition();
	}

	public static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}

	public static string Label(string name)
	{
		Transform label = Find(name).transform;
		return (label.Find("text") ?? label).GetComponent<Text>().text;
	}

	/// <summary>Taps once the moving marker is inside the punch sector (a hit) or far from it (a miss).</summary>
	public static void Shoot(bool hit)
	{
		const float step = 1f / 240f;
		Transform marker = Find("marker").transform;
		Transform sector = Find("punch_sector").transform;
		float last = marker.localPosition.x;
		Host.Frame(step);
		for (int frame = 0; frame < 2400; ++frame)
		{
			float distance = Math.Abs(marker.localPosition.x - sector.localPosition.x);
			if (marker.localPosition.x != last && (hit ? distance < 40f : distance > 150f))
			{
				break;
			}
			last = marker.localPosition.x;
			Host.Frame(step);
		}
		Host.Press(new Vector3(960f, 540f));
		Host.Frame(step);
		Host.Release();
		Host.Frame(step);
	}

	/// <summary>From the menu: starts a round and waits for the first zombie.</summary>
	public static void StartRound()
	{
		Tap();
		Assert.True(WaitFor(() => Board.Enemy != null));
	}

	public static void Kill()
	{
		Shoot(true);
		Wait(0.7f);
	}

	/// <summary>Waits for the zombie to reach the hero and the round's end to open a dialog, with no error on the way.</summary>
	public static void Die()
	{
		Assert.True(WaitFor(() => Globals.gGameApp.GetDialogsCount() > 0));
		Wait(1.2f);
		Assert.DoesNotContain("Error", Output.ToString());
	}
}
