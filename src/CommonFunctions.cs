/*
 * Helpers shared by the game's classes: asserts, list shuffling, clamps, button setup, the
 * rewarded-ad calls, a counting text label, the default cursor and a Bezier arc for flying objects.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public static class CommonFunctions
{
	public static void myassert(bool condition, string message = "")
	{
		if (condition == false)
		{
			Debug.LogError("Assert: " + message);
		}
	}

	/// <summary>
	/// A shuffled copy; the given list stays as it is.
	/// </summary>
	public static List<T> ShuffleList<T>(List<T> list)
	{
		List<T> shuffled = new List<T>(list);
		for (int i = shuffled.Count - 1; i > 0; --i)
		{
			int j = Globals.gRand.Next(0, i + 1);
			T value = shuffled[i];
			shuffled[i] = shuffled[j];
			shuffled[j] = value;
		}

		return(shuffled);
	}

	/// <summary>
	/// The value, but no lower than minValue.
	/// </summary>
	public static float ClampDown(float value, float minValue)
	{
		return(value < minValue ? minValue : value);
	}

	/// <summary>
	/// The value, but no higher than maxValue.
	/// </summary>
	public static float ClampUp(float value, float maxValue)
	{
		return(value > maxValue ? maxValue : value);
	}

	public static void SetDisableButtonColor(Button button)
	{
		ColorBlock colors = button.colors;
		colors.disabledColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		button.colors = colors;
	}

	/// <summary>
	/// Puts the game text on the button's "text" child, in the first colour and the given size. The
	/// second colour and the flag have no use on a plain Text.
	/// </summary>
	public static void SetButtonTextLabel(GameObject buttonObj, int textId, Color textColor, Color secondColor, int fontSize, bool flag = true)
	{
		Text text = buttonObj.transform.Find("text").gameObject.GetComponent<Text>();
		text.text = Globals.gGameApp.GetGameText(textId);
		text.color = textColor;
		text.fontSize = fontSize;
	}

	public static bool IsRewardedAdCanBeShown()
	{
		return(RewardedAds.IsReady());
	}

	public static void StartShowAd()
	{
		RewardedAds.Show(Globals.gGameApp.OnRewardedAdFinished);
	}

	/// <summary>
	/// Counts the number in the object's Text to value over time seconds, after delay seconds.
	/// </summary>
	public static void ChangeDigitsTextVal(GameObject textObject, int value, float time, float delay)
	{
		Text text = textObject.GetComponent<Text>();
		int startValue = 0;
		int.TryParse(text.text, out startValue);

		LeanTween.value(textObject, startValue, value, time).setDelay(delay).setOnUpdate( (float current) =>
		{
			text.text = ((int)Math.Round(current)).ToString();
		});
	}

	public static void SetDefaultCursor()
	{
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}

	/// <summary>
	/// Start, two control points and end of an arc from "from" to "to": the control points stand a
	/// third and two thirds of the way along, raised by height across the line, on the side given
	/// by the sign of side.
	/// </summary>
	public static Vector3[] CalcBezierPath(Vector3 from, Vector3 to, int height, int side)
	{
		Vector3 line = to - from;
		Vector3 across = new Vector3(-line.y, line.x, 0.0f).normalized * (height * Math.Sign(side));

		return(new Vector3[] { from, from + line / 3.0f + across, from + line * 2.0f / 3.0f + across, to });
	}
}
