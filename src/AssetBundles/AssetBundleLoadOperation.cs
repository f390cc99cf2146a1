using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace AssetBundles
{
	/// <summary>
	/// A coroutine can yield on an operation; AssetBundleManager.Update moves it on each frame.
	/// </summary>
	public abstract class AssetBundleLoadOperation : IEnumerator
	{
		public object Current { get { return null; } }
		public bool MoveNext() { return !IsDone(); }
		public void Reset() { }

		/// <summary>Returns false once there is nothing more to do.</summary>
		public abstract bool Update();
		public abstract bool IsDone();
	}

	/// <summary>
	/// Waits until a bundle is in memory, or until its download failed.
	/// </summary>
	public class AssetBundleLoadBundleOperation : AssetBundleLoadOperation
	{
		protected string m_AssetBundleName;
		protected string m_DownloadingError;
		protected bool m_IsLoaded;

		public AssetBundleLoadBundleOperation(string bundleName)
		{
			m_AssetBundleName = bundleName;
		}

		public override bool Update()
		{
			if (m_IsLoaded || m_DownloadingError != null)
				return false;
			LoadedAssetBundle bundle = AssetBundleManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (bundle != null)
			{
				m_IsLoaded = OnLoaded(bundle);
				return !m_IsLoaded;
			}
			// A download that ended without loading anything (a cache-only download) is done too.
			if (!AssetBundleManager.IsBundleDownloading(m_AssetBundleName, string.Empty) && m_DownloadingError == null)
				m_DownloadingError = string.Empty;
			return m_DownloadingError == null;
		}

		protected virtual bool OnLoaded(LoadedAssetBundle bundle) { return true; }

		public override bool IsDone()
		{
			return m_IsLoaded || m_DownloadingError != null;
		}
	}

	/// <summary>
	/// Downloads a bundle into the cache only.
	/// </summary>
	public class AssetBundleDownloadOperation : AssetBundleLoadOperation
	{
		string m_AssetBundleName;

		public AssetBundleDownloadOperation(string bundleName)
		{
			m_AssetBundleName = bundleName;
		}

		public override bool Update() { return !IsDone(); }

		public override bool IsDone()
		{
			return !AssetBundleManager.IsBundleDownloading(m_AssetBundleName, string.Empty);
		}
	}

	public class AssetBundleLoadAssetOperation : AssetBundleLoadBundleOperation
	{
		string m_AssetName;
		Type m_Type;
		UnityEngine.Object m_Asset;

		public AssetBundleLoadAssetOperation(string bundleName, string assetName, Type type) : base(bundleName)
		{
			m_AssetName = assetName;
			m_Type = type;
		}

		protected override bool OnLoaded(LoadedAssetBundle bundle)
		{
			m_Asset = bundle.m_AssetBundle.LoadAsset(m_AssetName, m_Type);
			return true;
		}

		public T GetAsset<T>() where T : UnityEngine.Object
		{
			return m_Asset as T;
		}
	}

	/// <summary>
	/// Loads the level through the engine's scene loading once its bundle is in memory.
	/// </summary>
	public class AssetBundleLoadLevelOperation : AssetBundleLoadBundleOperation
	{
		string m_LevelName;
		bool m_IsAdditive;
		AsyncOperation m_Request;

		public AssetBundleLoadLevelOperation(string bundleName, string levelName, bool isAdditive) : base(bundleName)
		{
			m_LevelName = levelName;
			m_IsAdditive = isAdditive;
		}

		public override bool Update()
		{
			if (m_Request != null)
				return !m_Request.isDone;
			return base.Update();
		}

		protected override bool OnLoaded(LoadedAssetBundle bundle)
		{
			m_Request = SceneManager.LoadSceneAsync(m_LevelName, m_IsAdditive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			return true;
		}

		public override bool IsDone()
		{
			return m_Request != null ? m_Request.isDone : m_DownloadingError != null;
		}
	}

	/// <summary>
	/// Loads the platform's manifest bundle and keeps its AssetBundleManifest.
	/// </summary>
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperation
	{
		public AssetBundleLoadManifestOperation(string bundleName) : base(bundleName, "AssetBundleManifest", typeof(AssetBundleManifest)) { }

		public override bool Update()
		{
			bool more = base.Update();
			if (IsDone())
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
			return more;
		}
	}
}
