using System;
using System.Collections.Generic;

namespace LanvoRix.CrossSelling
{
	/// <summary>
	/// Own applications are this app and the other ids it is given; case is ignored, as the Android
	/// bindings do for package names.
	/// </summary>
	public class AndroidCrossSellService : ICrossSellService
	{
		private readonly HashSet<string> ownIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public AndroidCrossSellService(IAppInfo appInfo, params string[] otherOwnApplicationIds)
		{
			ownIds.Add(appInfo.GetApplicationId());
			ownIds.UnionWith(otherOwnApplicationIds);
		}

		public bool IsOwnApplicationId(string appid)
		{
			return appid != null && ownIds.Contains(appid);
		}
	}
}
