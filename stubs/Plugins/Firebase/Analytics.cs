// Stand-in for Firebase Analytics (Firebase.Analytics), not the real SDK: each logged event is printed.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
	public class Parameter
	{
		readonly string name, value;

		public Parameter(string name, string value) { this.name = name; this.value = value; }
		/// <summary>
		/// The number is kept as invariant-culture text, so 2.5 prints as value=2.5, whereas the
		/// Firebase SDK keeps it as a numeric parameter.
		/// </summary>
		public Parameter(string name, double value) { this.name = name; this.value = value.ToString(CultureInfo.InvariantCulture); }

		public override string ToString() { return name + "=" + value; }
	}

	public static class FirebaseAnalytics
	{
		public const string EventEarnVirtualCurrency = "earn_virtual_currency";
		public const string EventSpendVirtualCurrency = "spend_virtual_currency";
		public const string EventJoinGroup = "join_group";
		public const string ParameterVirtualCurrencyName = "virtual_currency_name";
		public const string ParameterValue = "value";
		public const string ParameterGroupId = "group_id";

		public static void LogEvent(string name, string parameterName, string parameterValue)
		{
			LogEvent(name, new Parameter(parameterName, parameterValue));
		}

		public static void LogEvent(string name, params Parameter[] parameters)
		{
			Runtime.Print("Analytics: " + name + " " + string.Join(" ", parameters.Select(p => p.ToString())));
		}
	}
}
