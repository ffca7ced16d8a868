namespace LanvoRix.CrossSelling
{
	/// <summary>
	/// The own application is this app.
	/// </summary>
	public class AndroidCrossSellService : ICrossSellService
	{
		private readonly string ownId;

		public AndroidCrossSellService(IAppInfo appInfo)
		{
			ownId = appInfo.GetApplicationId();
		}

		public bool IsOwnApplicationId(string appid)
		{
			return appid == ownId;
		}
	}
}
