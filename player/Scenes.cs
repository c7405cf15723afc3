/*
 * The host's part: builds the game's two scenes, "loading" and "scenes/game", in place of the Unity
 * scene files, which are not part of this source.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Program.Main calls Register before Host.LoadScene("loading"), so both builders are in place
/// before the first scene is built.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Host.RegisterScene("loading", BuildLoading);
		Host.RegisterScene("scenes/game", BuildGame);
	}

	private static void BuildLoading()
	{
		GameObject gameApp = new GameObject("game_app", typeof(GameApp));
		// GameApp.Awake finds this child by the name "fade" and takes its Image, and
		// BaseBoard.SetFadeAlpha and GameApp.StartFadeToAlpha set the alpha of its CanvasGroup, so
		// it needs both components and must stay a direct child of game_app.
		Child(gameApp, "fade", typeof(Image), typeof(CanvasGroup));
		Child(gameApp, "music", typeof(MusicManager), typeof(AudioSource));
		Child(gameApp, "sounds", typeof(SoundsManager), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource));
		new GameObject("board", typeof(LoadingBoard));
	}

	private static void BuildGame()
	{
		GameObject board = new GameObject("board", typeof(GameBoard));
		// BaseBoard.Init looks the three layers up by these exact names with GameObject.Find, so
		// renaming any of them leaves that layer null.
		Child(board, "background_layer");
		GameObject characterLayer = Child(board, "character_layer");
		GameObject interfaceLayer = Child(board, "interface_layer");

		GameObject player = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("prefabs/characters/main_hero"));
		player.name = "player_character";
		player.transform.SetParent(characterLayer.transform);
		// The position is local to the character layer, so the hero stands left of and below that
		// layer's origin.
		player.transform.localPosition = new Vector3(-500f, -200f, 10f);

		foreach (string buttonName in new[] { "button_ammo", "button_customize", "button_weapon" })
		{
			// RectTransform is listed so the cast on the next line succeeds; Program.Press finds
			// buttons by these names, and SetButtonTextLabel finds the "text" child made below.
			GameObject button = Child(interfaceLayer, buttonName, typeof(RectTransform), typeof(Button));
			((RectTransform)button.transform).sizeDelta = new Vector2(300f, 100f);
			Child(button, "text", typeof(Text));
		}
		Child(Child(interfaceLayer, "hit_count_label"), "text", typeof(Text));
		Child(interfaceLayer, "continue_time_label", typeof(Image));
		Child(interfaceLayer, "platform");
		Child(interfaceLayer, "platform_1");
	}

	private static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject child = new GameObject(name, components);
		child.transform.SetParent(parent.transform);
		return child;
	}
}
