/*
 * Downloads and loads content bundles and tracks their versions. Start builds the versioned base
 * URL, reads an offline version table bundled in Resources, sets up AssetBundleManager and then
 * tries to fetch the server table, which the lookups prefer once it arrives. Cached files live in
 * a folder under the persistent data path, and per-bundle SPlayerPrefs keys hold the stored
 * version, hash and download progress. InitializeLevelAsync picks the speech bundle for the
 * current language, unloads bundles no longer wanted and waits for DLCContentManager to load the
 * rest. It then loads the level, or shows an error window if a file dropped out of the cache. The
 * space checks compare summed table sizes in megabytes with free device space.
 */
using UnityEngine;
using System.Collections;
using System.IO;

using AssetBundles;
using BestHTTP;

public class DLCInitialization : Singleton<DLCInitialization>
{
	/// <summary>
	/// Stays null until the server request in Start returns a response, so the lookups fall back to
	/// the offline table meanwhile.
	/// </summary>
	public BundlesVersions bundlesVersionController;
	/// <summary>
	/// Read from Resources at startup, so lookups have data before the network answers, and without
	/// it.
	/// </summary>
	public BundlesVersions bundlesVersionControllerOffline;
	public int currentDownloadingSize = 0;

	/// <summary>
	/// Bundle names from the last InitializeLevelAsync call, compared with the next request so only
	/// bundles whose name changed get unloaded.
	/// </summary>
	private BundlesToLoadParametres prevLoadedBundles = new BundlesToLoadParametres();

	public string cacheFolder = string.Empty;

	/// <summary>
	/// Start rewrites this once. IsBundleCached builds its progress key from the result, so that
	/// key differs per systemVersion.
	/// </summary>
	public string baseURLHTTP;
	public string baseURLServer;
	public string systemVersion;
	public string systemTest;
	public bool isTestSystem;

	public GameObject errorFileWindow;

	IEnumerator Start()
	{
		// Example: with systemVersion "5" the base gains "Bundles/5/"; a second run of Start would
		// append the suffix again.
		baseURLHTTP = baseURLHTTP + "Bundles/" + systemVersion + "/";

		cacheFolder = System.IO.Path.Combine(Application.persistentDataPath, "MagicCache");

		// Loaded before any network step so GetBundleVersion and the other lookups can answer at
		// once.
		TextAsset offlineJson = Resources.Load<TextAsset>("Bundles/bundles_version");
		bundlesVersionControllerOffline = JsonUtility.FromJson<BundlesVersions>(offlineJson.text);

		// The bundle manager is ready before the server table is requested, so loading works even
		// when the fetch fails.
		yield return StartCoroutine(Initialize());

		string jsonText = string.Empty;
		HTTPManager.Setup();

		var request = new HTTPRequest(new System.Uri(baseURLHTTP + "BundlesInfo/bundles_version.json"));
		request.Send();

		yield return StartCoroutine(request);

		// Offline or failed: no response, and the lookups go on with the offline table.
		if (request.Response == null)
			yield break;

		jsonText = request.Response.DataAsText;
		bundlesVersionController = JsonUtility.FromJson<BundlesVersions>(jsonText);
	}

	/// <summary>
	/// Prefers the server table when it has entries, otherwise the offline one. With neither, or
	/// when the bundle is not listed, any positive stored version counts as current.
	/// </summary>
	public bool IsVersionCorrected(string bundleName, float bundleVersion)
	{
		BundlesVersions bundlesVC = null;
		if(bundlesVersionController != null && bundlesVersionController.bundlesInfo != null && bundlesVersionController.bundlesInfo.Length > 0)
		{
			bundlesVC = bundlesVersionController;
		}
		else if(bundlesVersionControllerOffline != null && bundlesVersionControllerOffline.bundlesInfo != null && bundlesVersionControllerOffline.bundlesInfo.Length > 0)
		{
			bundlesVC = bundlesVersionControllerOffline;
		}
		if(bundlesVC == null)
		{
			return bundleVersion > 0;
		}

		for(int i = 0; i < bundlesVC.bundlesInfo.Length; i++)
		{
			if(bundlesVC.bundlesInfo[i].bundleName == bundleName)
			{
				// Only integer parts are compared. Table 2.7 against stored 2.1 gives 2 <= 2, so
				// it is current; table 3.0 against stored 2.9 gives 3 <= 2, so it is outdated. The
				// default -1 fails against any non-negative table version.
				return (Mathf.FloorToInt(bundlesVC.bundlesInfo[i].currentVersion) <= Mathf.FloorToInt(bundleVersion));//Не делай так-называемый RoundToInt - именно FloorToInt
			}
		}
		return bundleVersion > 0;
	}

	/// <summary>
	/// An empty but non-null server table is used as is here, unlike in IsVersionCorrected.
	/// </summary>
	public float GetBundleVersion(string bundleName)
	{
		// Until the server table has arrived, or when it could not be fetched, the offline one answers.
		BundlesVersions bundlesVC = bundlesVersionController ?? bundlesVersionControllerOffline;
		for(int i = 0; i < bundlesVC.bundlesInfo.Length; i++)
		{
			if(bundlesVC.bundlesInfo[i].bundleName == bundleName)
			{
				return bundlesVC.bundlesInfo[i].currentVersion;
			}
		}
		Debug.LogWarning("[GetBundleVersion] Bundle dont exist in JSON: " + bundleName);
		return 1;
	}

	public bool IsBundleExistOnServer(string bundleName)
	{
		BundlesVersions bundlesVC = bundlesVersionController ?? bundlesVersionControllerOffline;
		for(int i = 0; i < bundlesVC.bundlesInfo.Length; i++)
		{
			if(bundlesVC.bundlesInfo[i].bundleName == bundleName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The space checks divide free bytes by 1048576 before comparing, so they treat these sizes as
	/// megabytes.
	/// </summary>
	public int GetBundleSize(string bundleName)
	{
		BundlesVersions bundlesVC = bundlesVersionController ?? bundlesVersionControllerOffline;
		for(int i = 0; i < bundlesVC.bundlesInfo.Length; i++)
		{
			if(bundlesVC.bundlesInfo[i].bundleName == bundleName)
			{
				return bundlesVC.bundlesInfo[i].size;
			}
		}
		Debug.LogWarning("[GetBundleSize] Bundle dont exist in JSON: " + bundleName);
		return 2;
	}

	/// <summary>
	/// Ready means fully cached with a stored version, kept under the name plus "version" with a
	/// default of -1, that passes IsVersionCorrected.
	/// </summary>
	public bool IsVersionLoadedAndCorrected(string bundleName)
	{
		bool isBundleLoaded = IsBundleCached(bundleName);

		if(!isBundleLoaded)
		{
			// Dropping the stored version when the file is gone keeps a stale value from being
			// read once a new file appears.
			SPlayerPrefs.DeleteKey(bundleName + "version");
			return false;
		}

		float bundleVersion = SPlayerPrefs.GetFloat(bundleName + "version", -1);
		bool isBundleCorrect = IsVersionCorrected(bundleName, bundleVersion);
		return isBundleLoaded && isBundleCorrect;
	}

	/// <summary>
	/// The file must exist in the cache folder and no download-progress key, named from base URL,
	/// platform and bundle, may be stored.
	/// </summary>
	public bool IsBundleCached(string bundleName)
	{
		return File.Exists(Path.Combine(cacheFolder, bundleName)) &&
			!SPlayerPrefs.HasKey(baseURLHTTP + "/" + Utility.GetPlatformName() + "/" + bundleName + "DownloadProgress");
	}

	// Initialize the downloading url and AssetBundleManifest object.
	private IEnumerator Initialize()
	{
		// Don't destroy this gameObject as we depend on it to run the loading script.
		DontDestroyOnLoad(gameObject);

		InitializeDownloadPaths();

		// AssetBundleManager runs as a component on its own persistent GameObject, created before
		// Initialize is called.
		var go = new GameObject("AssetBundleManager", typeof(AssetBundleManager));
		DontDestroyOnLoad(go);

		// A null request leaves nothing to wait for, and the coroutine ends at once.
		var request = AssetBundleManager.Initialize();
		if (request != null)
			yield return StartCoroutine(request);
	}

	private void InitializeDownloadPaths()
	{
		AssetBundleManager.SetSourceAssetBundleURL(baseURLHTTP);
	}

	public IEnumerator InitializeLevelAsync(string sceneAssetBundle, string levelName, bool isAdditive, string loaderID = "")
	{
		float startTime = Time.realtimeSinceStartup;

		// The bundle is unloaded before the level load is requested; a null request ends the
		// coroutine without the timing log.
		AssetBundleManager.UnloadAssetBundle(sceneAssetBundle);
		AssetBundleLoadOperation loadRequest = AssetBundleManager.LoadLevelAsync(sceneAssetBundle, levelName, isAdditive, loaderID, true);
		if (loadRequest == null)
			yield break;

		yield return StartCoroutine(loadRequest);

		// This is simply to get the elapsed time for this phase of AssetLoading.
		float elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
	}


	public IEnumerator InitializeLevelAsync(BundlesToLoadParametres bundlesParametres, string levelName, bool isAdditive, string loaderID = "")
	{
		bool isSomeOfBundlesCorrupted = false;
		float startTime = Time.realtimeSinceStartup;

		// Suffixes are tried in order: the current language, then its speech substitute when that
		// bundle is not on the server. Next comes en, then ru, each taken when the candidate is
		// neither on the server nor cached at a current version. Example: de with no server
		// bundle, no substitute and no current en ends as base.ru.
		string localizationBundleName = bundlesParametres.speechBundleName + "." + I2.Loc.LocalizationManager.CurrentLanguageCode;
		Debug.Log("[InitializeLevelAsync] Try to load language bundle: " + localizationBundleName);
		if(!IsBundleExistOnServer(localizationBundleName) && !string.IsNullOrEmpty(DLCLanguageAnalog.Instance.GetAnalogForSpeech(I2.Loc.LocalizationManager.CurrentLanguageCode)))
		{
			localizationBundleName = bundlesParametres.speechBundleName + "." + DLCLanguageAnalog.Instance.GetAnalogForSpeech(I2.Loc.LocalizationManager.CurrentLanguageCode);
		}
		if(!IsBundleExistOnServer(localizationBundleName) && !IsVersionLoadedAndCorrected(localizationBundleName))
		{
			localizationBundleName = bundlesParametres.speechBundleName + ".en";
		}
		if(!IsBundleExistOnServer(localizationBundleName) && !IsVersionLoadedAndCorrected(localizationBundleName))
		{
			localizationBundleName = bundlesParametres.speechBundleName + ".ru";
		}
		// Without a scene bundle name, the prefabs bundle doubles as the scene bundle.
		string sceneAssetBundle = bundlesParametres.sceneBundleName.Length > 0 ? bundlesParametres.sceneBundleName : bundlesParametres.prefabsBundleName;
		Debug.Log("[InitializeLevelAsync] BundlesToLoadParametres: prefabs - " + bundlesParametres.prefabsBundleName +
			"; scene - " + sceneAssetBundle + "; speech - " + localizationBundleName);
		// Bundles requested again stay in memory; only renamed slots are unloaded before unused
		// assets are released.
		if(prevLoadedBundles.sceneBundleName != sceneAssetBundle)
			AssetBundleManager.UnloadAssetBundle(prevLoadedBundles.sceneBundleName);
		if(prevLoadedBundles.prefabsBundleName != bundlesParametres.prefabsBundleName)
			AssetBundleManager.UnloadAssetBundle(prevLoadedBundles.prefabsBundleName);
		if(prevLoadedBundles.speechBundleName != localizationBundleName)
			AssetBundleManager.UnloadAssetBundle(prevLoadedBundles.speechBundleName);

		Resources.UnloadUnusedAssets();
	
		if(bundlesParametres.prefabsBundleName.Length > 0)
		{
			if(!DLCContentManager.Instance.IsBundleLoadedInMemory(bundlesParametres.prefabsBundleName))
			{
				StartCoroutine(DLCContentManager.Instance.LoadBundleInMemory(bundlesParametres.prefabsBundleName));
				// Polls every half second while the file still counts as cached. If it leaves the
				// cache, the wait stops and the load is flagged corrupted; the speech and scene
				// bundles repeat this pattern.
				while (!DLCContentManager.Instance.IsBundleLoadedInMemory(bundlesParametres.prefabsBundleName))
				{
					if(IsBundleCached(bundlesParametres.prefabsBundleName))
					{
						yield return new WaitForSeconds(0.5f);
					}
					else
					{
						isSomeOfBundlesCorrupted = true;
						break;
					}
				}
			}
			// Recorded even when flagged corrupted, so the next call unloads it if a different
			// bundle is asked for.
			this.prevLoadedBundles.prefabsBundleName = bundlesParametres.prefabsBundleName;
		}
		if(localizationBundleName.Length > 0)
		{
			if(!DLCContentManager.Instance.IsBundleLoadedInMemory(localizationBundleName))
			{
				StartCoroutine(DLCContentManager.Instance.LoadBundleInMemory(localizationBundleName));
				while (!DLCContentManager.Instance.IsBundleLoadedInMemory(localizationBundleName))
				{
					if(IsBundleCached(localizationBundleName))
					{
						yield return new WaitForSeconds(0.5f);
					}
					else
					{
						isSomeOfBundlesCorrupted = true;
						break;
					}
				}
			}
			this.prevLoadedBundles.speechBundleName = localizationBundleName;
		}
		// The scene name is recorded before its load starts, unlike the other two.
		this.prevLoadedBundles.sceneBundleName = sceneAssetBundle;
		if(sceneAssetBundle.Length > 0 && !DLCContentManager.Instance.IsBundleLoadedInMemory(sceneAssetBundle))
		{
			StartCoroutine(DLCContentManager.Instance.LoadBundleInMemory(sceneAssetBundle));
			while (!DLCContentManager.Instance.IsBundleLoadedInMemory(sceneAssetBundle))
			{
				if(IsBundleCached(sceneAssetBundle))
				{
					yield return new WaitForSeconds(0.5f);
				}
				else
				{
					isSomeOfBundlesCorrupted = true;
					break;
				}
			}
		}

		Debug.Log("End + " + isSomeOfBundlesCorrupted);
		// With no window assigned, the one held by DLCComponentGetter is used.
		if(!errorFileWindow)
		{
			errorFileWindow = DLCComponentGetter.Instance.fileErrorObject;
		}

		// A corrupted bundle stops the level load and brings the window to the front; with no
		// window at all, the level load still goes ahead.
		if(isSomeOfBundlesCorrupted && errorFileWindow)
		{
			Debug.Log("Show error");
			errorFileWindow.SetActive(true);
			errorFileWindow.transform.SetAsLastSibling();
			yield break;
		}

		// Uses the hash stored under the scene bundle name plus "hash", which ClearCache resets to
		// empty.
		AssetBundleLoadOperation loadRequest = AssetBundleManager.LoadLevelAsync(sceneAssetBundle, levelName, isAdditive, 
			SPlayerPrefs.GetString(sceneAssetBundle + "hash"), true);
		if(loadRequest == null)
			yield break;

		yield return StartCoroutine(loadRequest);

		// This is simply to get the elapsed time for this phase of AssetLoading.
		float elapsedTime = Time.realtimeSinceStartup - startTime;
		Debug.Log("Finished loading scene " + levelName + " in " + elapsedTime + " seconds");
	}

	public IEnumerator LoadBundleOnly(string sceneAssetBundle, string loaderID = "")
	{
		float startTime = Time.realtimeSinceStartup;

		// Loads the bundle without opening a level, passing false where the level loads pass true.
		AssetBundleLoadOperation loadRequest = AssetBundleManager.LoadBundle(sceneAssetBundle, loaderID, false);
		if(loadRequest == null)
			yield break;

		yield return StartCoroutine(loadRequest);

		// This is simply to get the elapsed time for this phase of AssetLoading.
		float elapsedTime = Time.realtimeSinceStartup - startTime;
	}

	/// <summary>
	/// Deletes every file directly in the cache folder, then resets each listed bundle's version to
	/// -1 and hash to empty.
	/// </summary>
	public void ClearCache()
	{
		if(Directory.Exists(cacheFolder))
		{
			DirectoryInfo dir = new DirectoryInfo(cacheFolder);
			FileInfo[] allFiles = dir.GetFiles("*");
			foreach (FileInfo file in allFiles)
			{
				file.Delete();
			}
		}

		BundlesVersions bundlesVC = bundlesVersionController ?? bundlesVersionControllerOffline;
		for(int i = 0; i < bundlesVC.bundlesInfo.Length; i++)
		{
			SPlayerPrefs.SetFloat(bundlesVC.bundlesInfo[i].bundleName + "version", -1);
			SPlayerPrefs.SetString(bundlesVC.bundlesInfo[i].bundleName + "hash", string.Empty);
		}
	}

	/// <summary>
	/// Removes only exact name matches and leaves the stored version; IsVersionLoadedAndCorrected
	/// drops it later on finding the file gone.
	/// </summary>
	public void DeleteAssetBundle(string bundleNameToDelete)
	{
		if(Directory.Exists(cacheFolder))
		{
			DirectoryInfo dir = new DirectoryInfo(cacheFolder);
			FileInfo[] allFiles = dir.GetFiles("*");
			foreach (FileInfo file in allFiles)
			{
				if(file.Name == bundleNameToDelete)
				{
					file.Delete();
				}
			}
		}
	}

	public bool IsEnoughSpaceForBundle(string aBundleName, string aSpeechBunlde = "")
	{
		//Work only for android
		float freeSpace = Mathf.Abs(DiskSpace.GetFreeDeviceSpace / 1048576.0f);
		float downloadingBundlesSize = 0;
		// Downloads already running are counted first, since they will take space too.
		foreach(string bundleName in AssetBundleManager.m_DownloadingBundles)
		{
			downloadingBundlesSize += GetBundleSize(bundleName);
		}
		Debug.Log(string.Format("SpaceFree = {0:0.0 MB}. Downloading = {1:0.0 MB}", freeSpace, downloadingBundlesSize));

		// With a speech bundle given, each of the pair counts only when not cached at a current
		// version; without one, the main bundle always counts.
		if(!string.IsNullOrEmpty(aSpeechBunlde))
		{
			if(!IsVersionLoadedAndCorrected(aBundleName))
			{
				downloadingBundlesSize += GetBundleSize(aBundleName);
			}
			if(!IsVersionLoadedAndCorrected(aSpeechBunlde))
			{
				downloadingBundlesSize += GetBundleSize(aSpeechBunlde);
			}
		}
		else
		{
			downloadingBundlesSize += GetBundleSize(aBundleName);
		}

		// Needs over 10 MB to spare. Example: 500 MB free, 300 downloading and 150 requested gives
		// 460, which is enough; 195 requested gives 505, which is not.
		if(freeSpace > downloadingBundlesSize + 10.0f)
			return true;

		return false;
	}

	public bool IsEnoughSpaceForBundle(BundlesToLoadParametres bundlesToLoad)
	{
		//Work only for android
		float freeSpace = Mathf.Abs(DiskSpace.GetFreeDeviceSpace / 1048576.0f);
		float downloadingBundlesSize = 0;
		foreach(string bundleName in AssetBundleManager.m_DownloadingBundles)
		{
			downloadingBundlesSize += GetBundleSize(bundleName);
		}
		Debug.Log(string.Format("SpaceFree = {0:0.0 MB}. Downloading = {1:0.0 MB}", freeSpace, downloadingBundlesSize));

		// Without a separate speech bundle the base name is empty, and no speech bundle is counted.
		string speechBaseName = string.Empty;
		if(bundlesToLoad.isSpeechDifferentBundle)
		{
			if(bundlesToLoad.speechBundleName.Length > 0)
			{
				speechBaseName = bundlesToLoad.speechBundleName;
			}
			else
			{
				speechBaseName = bundlesToLoad.prefabsBundleName + "_speech";
			}
		}
		// The fallback here checks only the server table, not the cache: the current language,
		// then en, then ru.
		string localizationBundleName = speechBaseName + "." + I2.Loc.LocalizationManager.CurrentLanguageCode;
		if(!IsBundleExistOnServer(localizationBundleName))
		{
			localizationBundleName = speechBaseName + ".en";
		}
		if(!IsBundleExistOnServer(localizationBundleName))
		{
			localizationBundleName = speechBaseName + ".ru";
		}
		// Bundles reported as downloading or downloaded add nothing, since running downloads were
		// summed above.
		if(!string.IsNullOrEmpty(speechBaseName) && 
			!AssetBundleManager.IsBundleDownloading(localizationBundleName, string.Empty) && !AssetBundleManager.IsAssetBundleDownloaded(localizationBundleName))
		{
			downloadingBundlesSize += GetBundleSize(localizationBundleName);
		}
		if(!string.IsNullOrEmpty(bundlesToLoad.prefabsBundleName) && 
			!AssetBundleManager.IsBundleDownloading(bundlesToLoad.prefabsBundleName, string.Empty) && !AssetBundleManager.IsAssetBundleDownloaded(bundlesToLoad.prefabsBundleName))
		{
			downloadingBundlesSize += GetBundleSize(bundlesToLoad.prefabsBundleName);
		}
		if(!string.IsNullOrEmpty(bundlesToLoad.sceneBundleName) && 
			!AssetBundleManager.IsBundleDownloading(bundlesToLoad.sceneBundleName, string.Empty) && !AssetBundleManager.IsAssetBundleDownloaded(bundlesToLoad.sceneBundleName))
		{
			downloadingBundlesSize += GetBundleSize(bundlesToLoad.sceneBundleName);
		}

		if(freeSpace > downloadingBundlesSize + 10.0f)
			return true;

		return false;
	}
}
