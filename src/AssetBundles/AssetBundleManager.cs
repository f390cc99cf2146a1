/*
 * Keeps static tables of downloads, bundles in memory and errors, shared by every load.
 * LoadBundle, LoadAssetAsync and LoadLevelAsync take a bundle from memory, the cache file or an
 * HTTP download, and register an operation. Each frame the component's Update first advances every
 * download, writing finished bytes to the cache with their version and manifest hash, and then
 * updates the operations. The operations learn they are done from GetLoadedAssetBundle and
 * IsBundleDownloading. Initialize loads the platform manifest, whose hashes are saved with the
 * bundles cached after it.
 */
using System.Collections.Generic;
using System.IO;
using BestHTTP;
using UnityEngine;

namespace AssetBundles
{
	/// <summary>
	/// Downloads bundles from the server into DLCInitialization's cache folder, keeps loaded bundles
	/// in memory and runs the load operations. Each download remembers the loaders (books) that asked
	/// for it and reports its progress.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		class Download
		{
			public string bundleName;
			/// <summary>
			/// Every loader that asked for the bundle; the manifest's own download and asset loads
			/// use the empty ID.
			/// </summary>
			public List<string> loaderIDs = new List<string>();
			/// <summary>
			/// Set when any request wants the bundle in memory, not only in the cache.
			/// </summary>
			public bool isLoadToMemory;
			public HTTPRequest request;
			public float progress;
		}

		/// <summary>
		/// The platform name is appended directly, so the base URL needs a trailing separator.
		/// </summary>
		static string m_BaseDownloadingURL = string.Empty;
		static Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		/// <summary>
		/// While a bundle has an entry here, GetLoadedAssetBundle returns null with this message.
		/// </summary>
		static Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		/// <summary>
		/// At most one download per bundle name; repeat requests join it.
		/// </summary>
		static Dictionary<string, Download> m_Downloads = new Dictionary<string, Download>();
		static List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		/// <summary>
		/// Names of the bundles being downloaded.
		/// </summary>
		public static List<string> m_DownloadingBundles = new List<string>();

		/// <summary>
		/// Null until the platform's manifest is loaded.
		/// </summary>
		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		public static void SetSourceAssetBundleURL(string absolutePath)
		{
			m_BaseDownloadingURL = absolutePath;
		}

		/// <summary>
		/// Starts loading the platform's manifest bundle; it is not kept in the cache.
		/// </summary>
		public static AssetBundleLoadManifestOperation Initialize()
		{
			// Clears the manifest object, any loaded copy and any old error, so the manifest loads
			// fresh.
			AssetBundleManifestObject = null;
			string manifestName = Utility.GetPlatformName();
			m_LoadedAssetBundles.Remove(manifestName);
			m_DownloadingErrors.Remove(manifestName);
			StartDownload(manifestName, string.Empty, true);
			return AddOperation(new AssetBundleLoadManifestOperation(manifestName));
		}

		static T AddOperation<T>(T operation) where T : AssetBundleLoadOperation
		{
			m_InProgressOperations.Add(operation);
			return operation;
		}

		static string DownloadProgressKey(string bundleName)
		{
			// One progress key per server, platform and bundle. It is set to "0" when a download
			// starts and deleted when it ends.
			return Singleton<DLCInitialization>.Instance.baseURLHTTP + "/" + Utility.GetPlatformName() + "/" + bundleName + "DownloadProgress";
		}

		static string CachePath(string bundleName)
		{
			return Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, bundleName);
		}

		/// <summary>
		/// Gets the bundle into memory (isLoadToMemory) or only into the cache: from memory, then from
		/// the cache, else by downloading it.
		/// </summary>
		public static AssetBundleLoadOperation LoadBundle(string assetBundleName, string loaderID, bool isLoadToMemory)
		{
			// Clears an earlier failure so a retry starts clean.
			m_DownloadingErrors.Remove(assetBundleName);
			if (!isLoadToMemory)
			{
				// A cached bundle whose version is current is not downloaded, and its operation is
				// done at once.
				if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(assetBundleName))
					StartDownload(assetBundleName, loaderID, false);
				return AddOperation(new AssetBundleDownloadOperation(assetBundleName));
			}
			LoadToMemory(assetBundleName, loaderID);
			return AddOperation(new AssetBundleLoadBundleOperation(assetBundleName));
		}

		static void LoadToMemory(string assetBundleName, string loaderID)
		{
			if (m_LoadedAssetBundles.ContainsKey(assetBundleName))
				return;
			// The cache file is read only when no download is running and its version is current.
			// If the bytes do not load, the bundle is downloaded instead.
			if (!IsBundleDownloading(assetBundleName, string.Empty) &&
				Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(assetBundleName))
			{
				AssetBundle bundle = AssetBundle.LoadFromMemory(File.ReadAllBytes(CachePath(assetBundleName)));
				if (bundle != null)
				{
					m_LoadedAssetBundles[assetBundleName] = new LoadedAssetBundle(bundle);
					return;
				}
			}
			StartDownload(assetBundleName, loaderID, true);
		}

		static void StartDownload(string assetBundleName, string loaderID, bool isLoadToMemory)
		{
			Download download;
			// Repeat requests join the existing download. For example, a cache-only request from
			// one book followed by a memory request from another makes one HTTP request, loaded
			// into memory when it ends.
			if (m_Downloads.TryGetValue(assetBundleName, out download))
			{
				if (!download.loaderIDs.Contains(loaderID))
					download.loaderIDs.Add(loaderID);
				download.isLoadToMemory |= isLoadToMemory;
				return;
			}
			download = new Download { bundleName = assetBundleName, isLoadToMemory = isLoadToMemory };
			download.loaderIDs.Add(loaderID);
			m_Downloads[assetBundleName] = download;
			m_DownloadingBundles.Add(assetBundleName);
			SPlayerPrefs.SetString(DownloadProgressKey(assetBundleName), "0");

			download.request = new HTTPRequest(new System.Uri(m_BaseDownloadingURL + Utility.GetPlatformName() + "/" + assetBundleName));
			download.request.Send();
		}

		/// <summary>
		/// A finished download shows its full progress for one frame before it is stored and dropped.
		/// </summary>
		static bool UpdateDownload(Download download)
		{
			HTTPRequest request = download.request;
			if (!request.IsDone)
			{
				// Progress is zero while the length is unknown; 300 of 1200 bytes gives 0.25.
				download.progress = request.DownloadLength > 0 ? (float)request.Downloaded / request.DownloadLength : 0f;
				return true;
			}
			// A successful finish first shows 1 for a frame, and only on the next frame are the
			// bytes stored and the download dropped.
			if (download.progress < 1f && request.Response != null && request.Response.IsSuccess)
			{
				download.progress = 1f;
				return true;
			}

			string name = download.bundleName;
			SPlayerPrefs.DeleteKey(DownloadProgressKey(name));
			if (request.Response == null || !request.Response.IsSuccess)
			{
				// Reports the request's exception when there is no response, else the HTTP status
				// code.
				m_DownloadingErrors[name] = "Failed downloading bundle " + name + " from " + request.Uri + ": " +
					(request.Response == null ? request.Exception.Message : "HTTP " + request.Response.StatusCode);
				Debug.LogError(m_DownloadingErrors[name]);
				return false;
			}

			byte[] data = request.Response.Data;
			// The platform manifest is never written to the cache or versioned.
			if (name != Utility.GetPlatformName())
			{
				Directory.CreateDirectory(Singleton<DLCInitialization>.Instance.cacheFolder);
				File.WriteAllBytes(CachePath(name), data);
				SPlayerPrefs.SetFloat(name + "version", Singleton<DLCInitialization>.Instance.GetBundleVersion(name));
				// The hash is saved only once the manifest is loaded.
				if (AssetBundleManifestObject != null)
					SPlayerPrefs.SetString(name + "hash", AssetBundleManifestObject.GetAssetBundleHash(name).ToString());
			}
			if (download.isLoadToMemory)
			{
				AssetBundle bundle = AssetBundle.LoadFromMemory(data);
				if (bundle != null)
					m_LoadedAssetBundles[name] = new LoadedAssetBundle(bundle);
				else
					m_DownloadingErrors[name] = "Bundle " + name + " does not load";
			}
			// Returning false makes Update drop the download, so waiting operations see it has
			// ended.
			return false;
		}

		public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			// A recorded error wins over a loaded copy.
			if (m_DownloadingErrors.TryGetValue(assetBundleName, out error))
				return null;
			LoadedAssetBundle bundle;
			m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
			return bundle;
		}

		public static void AddBundleToLoaded(string assetBundleName, LoadedAssetBundle bundle)
		{
			m_LoadedAssetBundles[assetBundleName] = bundle;
			m_DownloadingErrors.Remove(assetBundleName);
		}

		/// <summary>
		/// True when the bundle is in memory.
		/// </summary>
		public static bool IsAssetBundleDownloaded(string assetBundleName)
		{
			return m_LoadedAssetBundles.ContainsKey(assetBundleName);
		}

		/// <summary>
		/// An empty loaderID asks about any loader.
		/// </summary>
		public static bool IsBundleDownloading(string assetBundleName, string loaderID)
		{
			Download download;
			// An empty loader ID matches any loader.
			return m_Downloads.TryGetValue(assetBundleName, out download) &&
				(string.IsNullOrEmpty(loaderID) || download.loaderIDs.Contains(loaderID));
		}

		/// <summary>
		/// The loader that downloads the bundle: the asking loader when it is one of them, or when
		/// nobody downloads it.
		/// </summary>
		public static string GetDownloadingBundleLoader(string assetBundleName, string loaderID)
		{
			Download download;
			if (!m_Downloads.TryGetValue(assetBundleName, out download) || download.loaderIDs.Contains(loaderID))
				return loaderID;
			// Otherwise the first loader that started the download is reported.
			return download.loaderIDs[0];
		}

		/// <summary>
		/// 0 to 1 while downloading, 1 once the bundle is cached, else 0.
		/// </summary>
		public static float GetDownloadProgressInfo(string assetBundleName)
		{
			Download download;
			if (m_Downloads.TryGetValue(assetBundleName, out download))
				return download.progress;
			// Without a running download, the result depends only on whether the cache holds the
			// bundle.
			return Singleton<DLCInitialization>.Instance.IsBundleCached(assetBundleName) ? 1f : 0f;
		}

		public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
		{
			LoadToMemory(assetBundleName, string.Empty);
			return AddOperation(new AssetBundleLoadAssetOperation(assetBundleName, assetName, type));
		}

		public static AssetBundleLoadOperation LoadLevelAsync(string assetBundleName, string levelName, bool isAdditive, string loaderID, bool isLoadToMemory)
		{
			LoadToMemory(assetBundleName, loaderID);
			return AddOperation(new AssetBundleLoadLevelOperation(assetBundleName, levelName, isAdditive));
		}

		public static void UnloadAssetBundle(string assetBundleName)
		{
			LoadedAssetBundle bundle;
			// A null name is ignored. Unload(false) frees the bundle but keeps assets already
			// loaded from it.
			if (assetBundleName != null && m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle))
			{
				bundle.m_AssetBundle.Unload(false);
				m_LoadedAssetBundles.Remove(assetBundleName);
			}
		}

		void Update()
		{
			// Loops over a copy, because finished downloads are removed from the dictionary inside
			// the loop.
			foreach (Download download in new List<Download>(m_Downloads.Values))
			{
				if (!UpdateDownload(download))
				{
					m_Downloads.Remove(download.bundleName);
					m_DownloadingBundles.Remove(download.bundleName);
				}
			}
			// Downloads are advanced before operations, so a download removed this frame lets its
			// operations finish in the same frame. The loop runs over a copy because finished
			// operations are removed inside it.
			foreach (AssetBundleLoadOperation operation in m_InProgressOperations.ToArray())
			{
				if (!operation.Update())
					m_InProgressOperations.Remove(operation);
			}
		}
	}
}
