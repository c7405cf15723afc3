/*
 * Process-wide static state shared by the other classes: the running GameApp, a shared random
 * generator, reference and current screen sizes, music and sound switches, the language postfix
 * used to pick resource files, and text styling. All of them are plain static fields that other
 * code reads and writes directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class	Globals
{
	public static GameApp				gGameApp = null;
	public static System.Random			gRand = new System.Random();
	public static List<Sprite>			gTimeDigits = new List<Sprite>();

	public static Dictionary<string, bool> 	gFileExistInResources = new Dictionary<string, bool>();

	public static int					gGameWidth = 1920;
	public static int					gGameHeight = 1080;

	public static int					gDefaultGameWidth = 1920;
	public static int					gDefaultGameHeight = 1080;

	public static int 					gCameraSize = 5;

	public static float					gDeltaTimeFromLastSave = 0.0f;

	public static float					gLowResScale = 1.0f;
	public static bool					gNeedPlayMusic = true;
	public static bool					gNeedPlaySounds = true;
	public static bool					gAmazonBuild = false;
	public static bool					gMacAppStoreBuild = false;
	public static string				gFacebookId = string.Empty;
	/// <summary>
	/// Appended to resource names, as in "data/game_texts" + "_en". GameTextManager also compares
	/// it to decide on word replacements.
	/// </summary>
	public static string				gCurrentLangPostfix = "_en";

	public static long					gLostFocusTime = 0;
	public static float					gDeltaTimeFromLostFocus = 0;

	public static Texture2D				gHandCursorTex = null;

	public static Font					gTextFont = null;
	public static Color					gTextColor = new Color(200.0f / 255.0f, 31.0f / 255.0f, 31.0f / 255.0f); 

	public static int					gDefaultDropCoinProb = 10;
	public static int					gDropCoinProb = 10;
	
	public static int					gPlayCountToForceAds = 10;
	public static bool					gWasContinueLevel = false;
	
}
