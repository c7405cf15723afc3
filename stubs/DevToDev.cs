/*
 * Stand-in for the DevToDev analytics service (not rebuilt): each call prints one line naming the
 * event and every value it was given, so a run shows what would have been sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevToDev
{
	public static class Analytics
	{
		/// <summary>
		/// The secret key is dropped and only the app id is printed; the real SDK takes both keys
		/// when it starts and sends data to the service.
		/// </summary>
		public static void Initialize(string appId, string secretKey)
		{
			Send("Initialize", "app " + appId);
		}

		public static void CurrentLevel(int level)
		{
			Send("CurrentLevel", "level " + level);
		}

		public static void LevelUp(int level, Dictionary<string, int> resources)
		{
			Send("LevelUp", "level " + level + ", resources " + Join(resources));
		}

		public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode)
		{
			Send("RealPayment", "transaction " + transactionId + ", " + inAppName + ", price " + inAppPrice + " " + inAppCurrencyISOCode);
		}

		public static void InAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, int purchasePrice, string purchaseCurrency)
		{
			Send("InAppPurchase", "id " + purchaseId + ", " + purchaseType + ", amount " + purchaseAmount + ", price " + purchasePrice + " " + purchaseCurrency);
		}

		public static void CustomEvent(string eventName)
		{
			Send("CustomEvent", eventName);
		}

		public static void CustomEvent(string eventName, CustomEventParams eventParams)
		{
			Send("CustomEvent", eventName + ", " + Join(eventParams.m_params));
		}

		public static void StartProgressionEvent(string locationName, ProgressionEventParams eventParams)
		{
			Send("StartProgressionEvent", locationName + eventParams);
		}

		public static void EndProgressionEvent(string locationName, ProgressionEventParams eventParams)
		{
			Send("EndProgressionEvent", locationName + eventParams);
		}

		internal static string Join<T>(Dictionary<string, T> values)
		{
			return "{" + string.Join(", ", values.Select(pair => pair.Key + ": " + pair.Value)) + "}";
		}

		/// <summary>
		/// Every call ends here with one console line; nothing leaves the process, unlike the real
		/// SDK, which sends each event to the analytics service.
		/// </summary>
		private static void Send(string eventName, string values)
		{
			Console.WriteLine("Analytics " + eventName + ": " + values);
		}
	}

	public class CustomEventParams
	{
		internal readonly Dictionary<string, string> m_params = new Dictionary<string, string>();

		public void AddParam(string name, string value)
		{
			m_params[name] = value;
		}
	}

	public class ProgressionEventParams
	{
		private Dictionary<string, int> m_earned = new Dictionary<string, int>();
		private Dictionary<string, int> m_spent = new Dictionary<string, int>();
		private bool m_success;

		public void SetEarned(Dictionary<string, int> earned)
		{
			m_earned = earned;
		}

		public void SetSpent(Dictionary<string, int> spent)
		{
			m_spent = spent;
		}

		public void SetSuccessfulCompletion(bool success)
		{
			m_success = success;
		}

		public override string ToString()
		{
			return ", earned " + Analytics.Join(m_earned) + ", spent " + Analytics.Join(m_spent) + ", success " + m_success;
		}
	}
}
