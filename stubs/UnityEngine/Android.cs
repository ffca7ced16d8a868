// Stand-in for the Unity engine's AndroidJavaObject and AndroidJavaClass (not the real engine): there is no device, so each call is logged as "[Device] class.member(args)"; a currency's symbol, the default locale's language and country and the URL check are computed from .NET's culture data, every other call answers a default.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		readonly object[] args;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			this.args = args;
		}

		public void Call(string methodName, params object[] args)
		{
			Report(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Report<T>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Report(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Report<T>(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			return Report<T>(fieldName, null);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Report<T>(fieldName, null);
		}

		public void Dispose()
		{
		}

		public override string ToString()
		{
			return className;
		}

		string Report(string member, object[] args)
		{
			string qualified = className + "." + member;
			Debug.Log("[Device] " + qualified + (args == null ? "" : "(" + string.Join(", ", Array.ConvertAll(args, a => a ?? "null")) + ")"));
			return qualified;
		}

		// The computed answer, else default(T), except a Java object answer is a new stand-in named after the member.
		T Report<T>(string member, object[] args)
		{
			string qualified = Report(member, args);
			object answer = Answer(qualified, args);
			if (answer != null) return (T)answer;
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(qualified);
			return default(T);
		}

		// Currency.getInstance(code) keeps the ISO code for getSymbol; Locale.getDefault is the current culture
		// ("" for the invariant one); URLUtil.isValidUrl takes the schemes Android's takes. Null for any other call.
		object Answer(string qualified, object[] args)
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			switch (qualified)
			{
			case "java.util.Currency.getInstance": return new AndroidJavaObject("java.util.Currency", args);
			case "java.util.Currency.getSymbol": return CurrencySymbol((string)this.args[0]);
			case "java.util.Locale.getDefault": return new AndroidJavaObject("java.util.Locale");
			case "java.util.Locale.getLanguage": return culture.Name.Length == 0 ? "" : culture.TwoLetterISOLanguageName;
			case "java.util.Locale.getCountry": return culture.Name.Length == 0 || culture.IsNeutralCulture ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
			case "android.webkit.URLUtil.isValidUrl":
				string url = (string)args[0];
				return !string.IsNullOrEmpty(url) && Array.Exists(new[] { "http://", "https://", "file://", "about:", "javascript:", "content:" },
					scheme => url.StartsWith(scheme, StringComparison.OrdinalIgnoreCase));
			}
			return null;
		}

		// The symbol of the first region that pays in the currency, else the code itself.
		static string CurrencySymbol(string code)
		{
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
			{
				RegionInfo region = new RegionInfo(culture.Name);
				if (region.ISOCurrencySymbol == code) return region.CurrencySymbol;
			}
			return code;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
