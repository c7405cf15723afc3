/*
 * Static wrapper that forwards game events (levels, payments, custom events, level progression) to
 * DevToDev.Analytics, with every method guarded by one shared flag. Init must run before the other
 * calls. The progression methods build a two-digit padded "island_level" key, and the end call
 * also attaches earned and spent counts and a success flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class DevToDevRealization
{
	/// <summary>
	/// Every method checks this first; while it is false, each call returns without touching
	/// DevToDev, and that includes Init.
	/// </summary>
	private static bool m_needSendEvents = true;


	// you have to call this method before any other events
	public static void Init(){
		if (!m_needSendEvents)
			return;

		DevToDev.Analytics.Initialize("YOUR_DEVTODEV_APP_ID", "YOUR_DEVTODEV_SECRET_KEY");
	}

	public static  void SetUserLevel(int linearLevel)
	{
		if(!m_needSendEvents)
			return;

		DevToDev.Analytics.CurrentLevel(linearLevel);
	}

	public static void LevelUp(int currentLevel){
		if(!m_needSendEvents)
			return;

		// An empty dictionary is sent, so no earned resources are reported with the level-up.
		Dictionary<string,int> earnedList = new Dictionary<string, int>();
		DevToDev.Analytics.LevelUp(currentLevel, earnedList);
	}

	#region payments

	// real payment

	public static void RealPayment(float inAppPrice, string inAppName, string isoCode, string transactionId){
		if(!m_needSendEvents)
			return;

		DevToDev.Analytics.RealPayment(transactionId, inAppPrice, inAppName, isoCode);
	}

	// inApp payment in soft-currency

	public static void InAppPurchase(string purchaseName, int cost){
		if(!m_needSendEvents)
			return;

		// Soft-currency purchases are always reported with an empty first argument, a fixed 1 and
		// the currency name "coins".
		DevToDev.Analytics.InAppPurchase("", purchaseName, 1, cost, "coins");
	}

	#endregion

	public static void CustomEventWithParams(string eventName, string ParamName, string ParamValue){
		if(!m_needSendEvents)
			return;

		DevToDev.CustomEventParams parameters = new DevToDev.CustomEventParams();
		parameters.AddParam(ParamName, ParamValue);
		
		// The CustomEvent function needs 2 parameters:
		// event name and custom parameters
		DevToDev.Analytics.CustomEvent(eventName, parameters);
	}

	// The simplest way to simply register a custom Event is to use the following command without custom parameters:
	public static void CustomEvent(string eventName){
		if(!m_needSendEvents)
			return;

		DevToDev.Analytics.CustomEvent(eventName);
	}

	#region progression events

	public static void StartProgressionEvent(int islandId, int levelId){
		if(!m_needSendEvents)
			return;

		// Pads single-character ids to two characters, so island 3 and level 12 give the key
		// "03_12". Ids of three or more digits stay as they are, and -5 is already two characters
		// long, so it is not padded.
		string islandString = islandId.ToString();
		if(islandString.Length == 1)
			islandString = "0" + islandString;
		string levelString = levelId.ToString();
		if(levelString.Length == 1)
			levelString = "0" + levelString;
		DevToDev.ProgressionEventParams parameters = new DevToDev.ProgressionEventParams();
		DevToDev.Analytics.StartProgressionEvent(islandString + "_" + levelString, parameters);
	}

	public static void EndProgressionEvent(int islandId, int levelId, int coinsSpend, int coinsEarned, int starsCount, int hardPairsCount){
		if(!m_needSendEvents)
			return;

		// This builds the same key as StartProgressionEvent, so the start and end events for a
		// level share one key.
		string islandString = islandId.ToString();
		if(islandString.Length == 1)
			islandString = "0" + islandString;
		string levelString = levelId.ToString();
		if(levelString.Length == 1)
			levelString = "0" + levelString;
		DevToDev.ProgressionEventParams parameters = new DevToDev.ProgressionEventParams();
		Dictionary<string, int> earned = new Dictionary<string, int>();
		earned["coins"] = coinsEarned;
		earned["stars"] = starsCount;
		parameters.SetEarned(earned);
		Dictionary<string, int> spent = new Dictionary<string, int>();
		spent["coins"] = coinsSpend;
		parameters.SetSpent(spent);
		// A level counts as completed only when at least one star was earned.
		if(starsCount > 0)
			parameters.SetSuccessfulCompletion(true);
		else
			parameters.SetSuccessfulCompletion(false);

		DevToDev.Analytics.EndProgressionEvent(islandString + "_" + levelString, parameters);
	}
	#endregion
}
