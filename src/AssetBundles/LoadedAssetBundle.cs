using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// A bundle held in memory.
	/// </summary>
	public class LoadedAssetBundle
	{
		public AssetBundle m_AssetBundle;

		public LoadedAssetBundle(AssetBundle assetBundle)
		{
			m_AssetBundle = assetBundle;
		}
	}
}
