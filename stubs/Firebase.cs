// Stand-in for Firebase Analytics (Firebase, Firebase.Analytics; analytics service, plain stand-in): each call prints one "analytics:" line.
using System;
using System.Globalization;

namespace Firebase.Analytics
{
	public class Parameter
	{
		public readonly string name;
		public readonly string value;
		public Parameter(string name, string value) { this.name = name; this.value = value; }
		public Parameter(string name, long value) { this.name = name; this.value = value.ToString(CultureInfo.InvariantCulture); }
		public Parameter(string name, double value) { this.name = name; this.value = value.ToString(CultureInfo.InvariantCulture); }
	}

	public static class FirebaseAnalytics
	{
		public const string EventEcommercePurchase = "ecommerce_purchase";
		public const string EventPostScore = "post_score";
		public const string EventSelectContent = "select_content";
		public const string EventShare = "share";
		public const string ParameterCharacter = "character";
		public const string ParameterContentType = "content_type";
		public const string ParameterItemId = "item_id";
		public const string ParameterLevel = "level";
		public const string ParameterScore = "score";
		public const string ParameterValue = "value";

		/// <summary>
		/// The screenClass argument is ignored here, while the real call records it as the screen's
		/// class name.
		/// </summary>
		public static void SetCurrentScreen(string screenName, string screenClass)
		{
			Console.WriteLine("analytics: screen " + screenName);
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			string s = "analytics: event " + name;
			if (parameters != null && parameters.Length > 0)
				s += " (" + string.Join(", ", Array.ConvertAll(parameters, p => p.name + "=" + p.value)) + ")";
			Console.WriteLine(s);
		}
	}
}
