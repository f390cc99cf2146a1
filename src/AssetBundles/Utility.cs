using UnityEngine;

namespace AssetBundles
{
	public class Utility
	{
		/// <summary>
		/// The folder name of the platform's bundles on the server, e.g. "Android".
		/// </summary>
		public static string GetPlatformName()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.Android:
					return "Android";
				default:
					return Application.platform.ToString();
			}
		}
	}
}
