namespace RWEnums
{
	/// <summary>
	/// A language the settings can switch to: its Localization name and its locale for number formats.
	/// </summary>
	public class Language
	{
		public static readonly Language English = new Language("English", "en-US");
		public static readonly Language German = new Language("German", "de-DE");
		public static readonly Language French = new Language("French", "fr-FR");
		public static readonly Language Spanish = new Language("Spanish", "es-ES");

		private static readonly Language[] All = { English, German, French, Spanish };

		public string Name { get; private set; }
		public string LocaleIdentifier { get; private set; }

		private Language(string name, string localeIdentifier)
		{
			Name = name;
			LocaleIdentifier = localeIdentifier;
		}

		/// <summary>
		/// The language of that name; English when there is none.
		/// </summary>
		public static Language Get(string name)
		{
			foreach (Language language in All)
			{
				if (language.Name == name)
				{
					return language;
				}
			}
			return English;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
