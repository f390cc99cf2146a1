/*
 * Tracks which prefab, scene and speech asset bundles the current content needs, and sends the
 * loading of those bundles and their assets through memory, the on-disk cache or an async
 * download. The singleton keeps one shared BundlesToLoadParametres instance: the
 * CurrentBundlesToLoad setter copies values into it, and the read-only current* properties derive
 * bundle names from it, with the speech name resolved per language on every read. Download starts
 * and scene loads are handed to DLCInitialization as coroutines, while status checks query
 * AssetBundleManager. While a book is selected and one of its bundles is downloading, Update
 * averages their progress into a slider and a percentage label. BundleInfo and BundlesVersions
 * hold bundle version data parsed from JSON.
 */
using UnityEngine;
using System.Collections;
using AssetBundles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using I2.Loc;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
/// Manages Downloadable content
/// </summary>
public class DLCContentManager : Singleton<DLCContentManager>
{
    /// <summary>
    /// Overwritten on every read of currentSpeechBundle with the language suffix that the resolved
    /// speech bundle name ends with.
    /// </summary>
    public string currentLanguagePostfix = string.Empty;
    /// <summary>
    /// If left null, Update fetches this and the slider below from DLCComponentGetter the first
    /// time progress is shown.
    /// </summary>
    public Text labelForSceneLoadingProgress;
    public Slider sliderForSceneLoadingProgress;

    /// <summary>
    /// The only instance CurrentBundlesToLoad returns; the setter copies into it instead of
    /// replacing it, so references taken earlier see later changes.
    /// </summary>
    BundlesToLoadParametres currentBundlesToLoadInstance = new BundlesToLoadParametres();
    /// <summary>
    /// Book ID last read in Update, used there as the loader ID when checking downloads.
    /// </summary>
    string currentBookId = string.Empty;

    public BundlesToLoadParametres CurrentBundlesToLoad
    {
        get
        {
            return currentBundlesToLoadInstance;
        }
        // Copies field by field and derives the speech name. Example: prefabsBundleName "book1",
        // isSpeechDifferentBundle true and an empty speechBundleName give "book1_speech". With the
        // flag false the speech name is cleared, so currentSpeechBundle returns empty and every
        // check below skips speech.
        set
        {
            currentBundlesToLoadInstance.prefabsBundleName = value.prefabsBundleName;
            currentBundlesToLoadInstance.sceneBundleName = value.sceneBundleName;

            if (value.isSpeechDifferentBundle)
            {
                if (value.speechBundleName.Length > 0)
                {
                    currentBundlesToLoadInstance.speechBundleName = value.speechBundleName;
                }
                else
                {
                    //In case speechBundleName is empty
                    currentBundlesToLoadInstance.speechBundleName = value.prefabsBundleName + "_speech";
                }
            }
            else
            {
                currentBundlesToLoadInstance.speechBundleName = string.Empty;
            }
            
            currentBundlesToLoadInstance.isSpeechDifferentBundle = value.isSpeechDifferentBundle;
        }
    }

    [HideInInspector]
    public string currentPrefabsBundle
    {
        get
        {
            return CurrentBundlesToLoad.prefabsBundleName;
        }
    }

    [HideInInspector]
    public string currentSpeechBundle
    {
        // Resolves the speech bundle for the current language and records the chosen suffix in
        // currentLanguagePostfix. Example: base "book1_speech" with language "de" tries
        // "book1_speech.de"; if that is not on the server and an analog exists, the analog is
        // used; if the candidate is neither on the server nor cached with a correct version, it
        // falls to ".en", then to ".ru". The analog step checks only the server, while the later
        // steps also accept a cached bundle. The ".ru" name is returned even if it fails both
        // checks.
        get
        {
            if (CurrentBundlesToLoad.speechBundleName.Length > 0)
            {
                string currentBundleName = currentBundlesToLoadInstance.speechBundleName + "." + LocalizationManager.CurrentLanguageCode;

                currentLanguagePostfix = LocalizationManager.CurrentLanguageCode;


                //for the language analogs
                if (!Singleton<DLCInitialization>.Instance.IsBundleExistOnServer(currentBundleName) && !string.IsNullOrEmpty(Singleton<DLCLanguageAnalog>.Instance.GetAnalogForSpeech(currentLanguagePostfix)))
                {
                    currentBundleName = currentBundlesToLoadInstance.speechBundleName + "." + Singleton<DLCLanguageAnalog>.Instance.GetAnalogForSpeech(currentLanguagePostfix);
                    currentLanguagePostfix = Singleton<DLCLanguageAnalog>.Instance.GetAnalogForSpeech(currentLanguagePostfix);
                }

                if (!Singleton<DLCInitialization>.Instance.IsBundleExistOnServer(currentBundleName) && !Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentBundleName))
                {
                    currentBundleName = currentBundlesToLoadInstance.speechBundleName + ".en";
                    currentLanguagePostfix = "en";
                }

                if (!Singleton<DLCInitialization>.Instance.IsBundleExistOnServer(currentBundleName) && !Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentBundleName))
                {
                    currentBundleName = currentBundlesToLoadInstance.speechBundleName + ".ru";
                    currentLanguagePostfix = "ru";
                }

                return currentBundleName;
            }
            return string.Empty;
        }
    }

    [HideInInspector]
    public string currentSceneBundle
    {
        get
        {
            return CurrentBundlesToLoad.sceneBundleName;
        }
    }

    /// <summary>
	/// Sets the bundle as the current prefabs bundle and starts loading it.
	/// </summary>
	/// <param name="bundleName">Bundle name.</param>
	/// <param name="loaderID">Loader id.</param>
	public void DownloadCustomBundle(string bundleName, string loaderID = "")
    {
        // Writes straight into the shared instance and bypasses the setter, so the speech name and
        // flag keep their earlier values.
        CurrentBundlesToLoad.prefabsBundleName = bundleName;
        StartCoroutine(Singleton<DLCInitialization>.Instance.LoadBundleOnly(bundleName, loaderID));
    }

    public void DownloadBundleOnly(string bundleName, string loaderID = "")
    {
        StartCoroutine(Singleton<DLCInitialization>.Instance.LoadBundleOnly(bundleName, loaderID));
    }
    /// <summary>
    /// Passes the hash stored in SPlayerPrefs under the bundle name plus "hash".
    /// </summary>
    public void LoadDownloadedScene(string bundleName, string currentBookID)
    {
        StartCoroutine(Singleton<DLCInitialization>.Instance.InitializeLevelAsync(bundleName, currentBookID, false, SPlayerPrefs.GetString(bundleName + "hash")));
    }

    /// <summary>
    /// After storing the parameters, a level with no scene and no speech bundle is loaded from the
    /// prefab bundle alone with its stored hash; otherwise all parameters go to DLCInitialization
    /// with an empty hash.
    /// </summary>
    public void LoadDownloadedScene(BundlesToLoadParametres bundlesParametres, string currentBookID)
    {
        CurrentBundlesToLoad = bundlesParametres;

        // The speech test reads the stored instance, so a speech name that the setter derived from
        // the prefab name counts as present even when the passed speechBundleName is empty.
        if (string.IsNullOrEmpty(bundlesParametres.sceneBundleName) && string.IsNullOrEmpty(CurrentBundlesToLoad.speechBundleName))
        {
            StartCoroutine(Singleton<DLCInitialization>.Instance.InitializeLevelAsync(CurrentBundlesToLoad.prefabsBundleName, currentBookID, false, SPlayerPrefs.GetString(bundlesParametres.prefabsBundleName + "hash")));
        }
        else
        {
            StartCoroutine(Singleton<DLCInitialization>.Instance.InitializeLevelAsync(CurrentBundlesToLoad, currentBookID, false, string.Empty));
        }
    }

    /// <summary>
    /// True only when AssetBundleManager reports the bundle both as downloaded and as loaded; a
    /// lookup error is logged, not thrown.
    /// </summary>
    public bool IsBundleLoadedInMemory(string bundleName)
    {
        bool isBundle = AssetBundleManager.IsAssetBundleDownloaded(bundleName);

        string error = string.Empty;
        bool isLoaded = AssetBundleManager.GetLoadedAssetBundle(bundleName, out error) != null;

        if (!String.IsNullOrEmpty(error))
            Debug.Log("[IsBundleLoadedInMemory]: Error = " + error);

        return isBundle && isLoaded;
    }

    public bool IsBundleInCache(string bundleName)
    {
        return Singleton<DLCInitialization>.Instance.IsBundleCached(bundleName);
    }

    /// <summary>
    /// Synchronous lookup: memory first, then the cache. Returns null when neither applies and does
    /// not start a download.
    /// </summary>
    public T LoadGameObject<T>(string assetBundleName, string objectName) where T : UnityEngine.Object
    {
        if (IsBundleLoadedInMemory(assetBundleName))
        {
            return LoadGameObjectFromMemory<T>(assetBundleName, objectName);
        }
        else if (Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(assetBundleName))
        {
            return LoadGameObjectFromCache<T>(assetBundleName, objectName);
        }

        return null;
    }

    /// <summary>
    /// Calls the callback with null first, so callers see a reset before the real result arrives.
    /// The callback can therefore fire twice: null, then the loaded object, which comes from
    /// memory, the cache, or, after an async download, from LoadGameObjectAsync.
    /// </summary>
    public IEnumerator LoadObjectFromBundle<T>(string assetBundleName, string objectName, Action<T> objectToLoad) where T : UnityEngine.Object
    {
        objectToLoad.Invoke(null);

        if (IsBundleLoadedInMemory(assetBundleName))
        {
            objectToLoad.Invoke(LoadGameObjectFromMemory<T>(assetBundleName, objectName));
        }
        else if (Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(assetBundleName))
        {
            objectToLoad.Invoke(LoadGameObjectFromCache<T>(assetBundleName, objectName));
        }
        else
        {
            yield return StartCoroutine(LoadGameObjectAsync<T>(assetBundleName, objectName, objectToLoad));
        }
    }

    /// <summary>
    /// Does not check the lookup error; callers are expected to confirm with IsBundleLoadedInMemory
    /// first.
    /// </summary>
    public T LoadGameObjectFromMemory<T>(string assetBundleName, string objectName) where T : UnityEngine.Object
    {
        string error = string.Empty;
        LoadedAssetBundle loadedBundle = AssetBundleManager.GetLoadedAssetBundle(assetBundleName, out error);

        return loadedBundle.m_AssetBundle.LoadAsset<T>(objectName);
    }

    /// <summary>
    /// Reads the whole cached file from cacheFolder into memory before loading it as a bundle.
    /// </summary>
    public T LoadGameObjectFromCache<T>(string assetBundleName, string objectName) where T : UnityEngine.Object
    {
        byte[] myFileByteArray = File.ReadAllBytes(Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, assetBundleName));
        AssetBundle bundle = AssetBundle.LoadFromMemory(myFileByteArray);

        // A cached file that does not load is dropped with its hash, as LoadBundleInMemory does.
        if (bundle == null)
        {
            SPlayerPrefs.DeleteKey(assetBundleName + "hash");
            File.Delete(Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, assetBundleName));
            return null;
        }

        // Registers the bundle with AssetBundleManager under its name so GetLoadedAssetBundle can
        // return it later.
        LoadedAssetBundle loadedBundle = new LoadedAssetBundle(bundle);
        AssetBundleManager.AddBundleToLoaded(assetBundleName, loadedBundle);

        return loadedBundle.m_AssetBundle.LoadAsset<T>(objectName);
    }

    /// <summary>
    /// Loads only the bundle, not an asset. A cached, version-corrected bundle loads from disk the
    /// same way LoadGameObjectFromCache does; otherwise AssetBundleManager loads it and the
    /// coroutine waits for that request.
    /// </summary>
    public IEnumerator LoadBundleInMemory(string assetBundleName)
    {
        if (Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(assetBundleName))
        {
            byte[] myFileByteArray = File.ReadAllBytes(Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, assetBundleName));
            AssetBundle bundle = AssetBundle.LoadFromMemory(myFileByteArray);

            // An unreadable cache file is deleted together with its stored hash, and the coroutine
            // ends without registering anything.
            if (bundle == null)
            {
                SPlayerPrefs.DeleteKey(assetBundleName + "hash");
                File.Delete(Path.Combine(Singleton<DLCInitialization>.Instance.cacheFolder, assetBundleName));

                yield break;
            }

            LoadedAssetBundle loadedBundle = new LoadedAssetBundle(bundle);
            AssetBundleManager.AddBundleToLoaded(assetBundleName, loadedBundle);
        }
        else
        {
            AssetBundleLoadOperation loadRequest = AssetBundleManager.LoadBundle(assetBundleName, "loadFromScene", true);
            // A null request leaves nothing to wait for, so the coroutine ends quietly.
            if (loadRequest == null)
                yield break;

            yield return StartCoroutine(loadRequest);
        }
    }

    /// <summary>
    /// On a null request the error is logged and the callback is never called, so a caller coming
    /// from LoadObjectFromBundle is left with the null it already received.
    /// </summary>
    public IEnumerator LoadGameObjectAsync<T>(string assetBundleName, string assetName, Action<T> objectFromBundle) where T : UnityEngine.Object
    {
        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Start loading " + assetName + " from the AssetBundle " + assetBundleName + ".");

        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(T));
        if (request == null)
        {
            UnityEngine.Debug.LogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");

            yield break;
        }

        yield return StartCoroutine(request);

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        // Elapsed time is measured with realtimeSinceStartup, so it counts wall-clock time across
        // the frames the request spans.
        Debug.Log(assetName + (request.GetAsset<T>() == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");

        objectFromBundle(request.GetAsset<T>());
    }

    /// <summary>
    /// Same flow as the generic version above, fixed to GameObject.
    /// </summary>
    public IEnumerator LoadGameObjectAsync(string assetBundleName, string assetName, Action<GameObject> objectFromBundle)
    {
        float startTime = Time.realtimeSinceStartup;
        Debug.Log("Start loading " + assetName + " from the AssetBundle " + assetBundleName + ".");

        AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync(assetBundleName, assetName, typeof(GameObject));
        if (request == null)
        {
            UnityEngine.Debug.LogError("Failed AssetBundleLoadAssetOperation on " + assetName + " from the AssetBundle " + assetBundleName + ".");

            yield break;
        }

        yield return StartCoroutine(request);

        float elapsedTime = Time.realtimeSinceStartup - startTime;
        Debug.Log(assetName + (request.GetAsset<GameObject>() == null ? " was not" : " was") + " loaded successfully in " + elapsedTime + " seconds");

        objectFromBundle(request.GetAsset<GameObject>());
    }

    /// <summary>
    /// Checks speech, prefab and scene in that order and returns true at the first bundle
    /// downloading under loaderID. Each read of currentSpeechBundle reruns the language resolution.
    /// </summary>
    public bool IsOneOfBundlesDownloading(string loaderID = "")
    {
        if (!string.IsNullOrEmpty(currentSpeechBundle))
        {
            if (AssetBundleManager.IsBundleDownloading(currentSpeechBundle, loaderID))
                return true;
        }

        if (!String.IsNullOrEmpty(currentPrefabsBundle))
        {
            if (AssetBundleManager.IsBundleDownloading(currentPrefabsBundle, loaderID))
                return true;
        }

        if (!String.IsNullOrEmpty(currentSceneBundle))
        {
            if (AssetBundleManager.IsBundleDownloading(currentSceneBundle, loaderID))
                return true;
        }

        return false;
    }


    /// <summary>
    /// Empty names are skipped, so with no bundles set this returns true. Downloads are checked
    /// with an empty loader ID.
    /// </summary>
    public bool IsAllBundlesDownloading()
    {
        if (!String.IsNullOrEmpty(currentSpeechBundle))
        {
            if (!AssetBundleManager.IsBundleDownloading(currentSpeechBundle, string.Empty))
                return false;
        }

        if (!String.IsNullOrEmpty(currentPrefabsBundle))
        {
            if (!AssetBundleManager.IsBundleDownloading(currentPrefabsBundle, string.Empty))
                return false;
        }

        if (!String.IsNullOrEmpty(currentSceneBundle))
        {
            if (!AssetBundleManager.IsBundleDownloading(currentSceneBundle, string.Empty))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Same skipping rule as above: true when every non-empty current bundle is cached with a
    /// correct version, including when none is set.
    /// </summary>
    public bool IsAllBundlesDownloaded()
    {
        if (!String.IsNullOrEmpty(currentSpeechBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSpeechBundle))
                return false;
        }

        if (!String.IsNullOrEmpty(currentPrefabsBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentPrefabsBundle))
                return false;
        }

        if (!String.IsNullOrEmpty(currentSceneBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSceneBundle))
                return false;
        }

        return true;
    }

    /// <summary>
    /// Starts a download only for bundles that are neither cached with a correct version nor
    /// already downloading, so repeated calls do not start duplicates. bookID is passed on as the
    /// loader ID.
    /// </summary>
    public void DownloadNewBundles(string bookID = "")
    {
        if (!String.IsNullOrEmpty(currentSpeechBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSpeechBundle) && !AssetBundleManager.IsBundleDownloading(currentSpeechBundle, string.Empty))
                DownloadBundleOnly(currentSpeechBundle, bookID);
        }

        if (!String.IsNullOrEmpty(currentPrefabsBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentPrefabsBundle) && !AssetBundleManager.IsBundleDownloading(currentPrefabsBundle, string.Empty))
                DownloadBundleOnly(currentPrefabsBundle, bookID);
        }

        if (!String.IsNullOrEmpty(currentSceneBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSceneBundle) && !AssetBundleManager.IsBundleDownloading(currentSceneBundle, string.Empty))
                DownloadBundleOnly(currentSceneBundle, bookID);
        }
    }

    /// <summary>
    /// Returns false as soon as a bundle that is not yet cached is reported as downloading under
    /// loaderID; otherwise true, including when all bundles are cached or none is set.
    /// </summary>
    public bool IsDownloadingOnlyForeignBundle(string loaderID)
    {
        if (!string.IsNullOrEmpty(currentSpeechBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSpeechBundle))
            {
                if (AssetBundleManager.GetDownloadingBundleLoader(currentSpeechBundle, loaderID) == loaderID)
                    return false;
            }
        }

        if (!String.IsNullOrEmpty(currentPrefabsBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentPrefabsBundle))
            {
                if (AssetBundleManager.GetDownloadingBundleLoader(currentPrefabsBundle, loaderID) == loaderID)
                    return false;
            }
        }

        if (!String.IsNullOrEmpty(currentSceneBundle))
        {
            if (!Singleton<DLCInitialization>.Instance.IsVersionLoadedAndCorrected(currentSceneBundle))
            {
                if (AssetBundleManager.GetDownloadingBundleLoader(currentSceneBundle, loaderID) == loaderID)
                    return false;
            }
        }

        return true;
    }

    void Update()
    {
        // Runs only when BooksManager has a current book and a prefab bundle is set.
        if (Singleton<BooksManager>.Instance && Singleton<BooksManager>.Instance.currentBookInfo && currentPrefabsBundle.Length > 0)
        {
            currentBookId = Singleton<BooksManager>.Instance.currentBookInfo.bookID;
            bool myLoader = IsOneOfBundlesDownloading(currentBookId);
            // Progress is shown when any current bundle downloads, either under this book's loader
            // or under an empty loader ID.
            if (myLoader || (!myLoader && IsOneOfBundlesDownloading(string.Empty)))
            {
                float progress = 0f;
                // Starts at 1 for the prefab bundle, which the guard above makes non-empty.
                // Example: prefab 0.5 and speech 1.0 with no scene give 1.5 / 2 = 0.75.
                float numOfBundles = 1f;

                if (!string.IsNullOrEmpty(currentPrefabsBundle))
                    progress += AssetBundleManager.GetDownloadProgressInfo(currentPrefabsBundle);

                if (!string.IsNullOrEmpty(currentSpeechBundle))
                {
                    progress += AssetBundleManager.GetDownloadProgressInfo(currentSpeechBundle);
                    numOfBundles += 1f;
                }

                if (!string.IsNullOrEmpty(currentSceneBundle))
                {
                    progress += AssetBundleManager.GetDownloadProgressInfo(currentSceneBundle);
                    numOfBundles += 1f;
                }

                progress = progress / numOfBundles;

                if (sliderForSceneLoadingProgress == null)
                {
                    sliderForSceneLoadingProgress = Singleton<DLCComponentGetter>.Instance.sliderForSceneLoadingProgress;
                }

                if (labelForSceneLoadingProgress == null)
                {
                    labelForSceneLoadingProgress = Singleton<DLCComponentGetter>.Instance.labelForSceneLoadingProgress;
                }

                sliderForSceneLoadingProgress.value = progress;
                // The int cast truncates, so 0.999 shows "99%" and 0.75 shows "75%".
                labelForSceneLoadingProgress.text = ((int)(progress * 100)).ToString() + "%";
            }
        }
    }
}


/// <summary>
/// Serializable so JsonUtility can fill it as an element of BundlesVersions.bundlesInfo.
/// </summary>
[System.Serializable]
public class BundleInfo
{
    /// <summary>
    /// Bundle name as given in the versions JSON.
    /// </summary>
    public string bundleName;
    public float currentVersion; //compare to version to mark update
    public int size;
}

[System.Serializable]
/// <summary>
/// Class that stores values from json about versions.
/// </summary>
public class BundlesVersions
{
    /// <summary>
    /// JsonUtility needs an object at the top level, so the list sits in this field:
    /// {"bundlesInfo":[{"bundleName":...,"currentVersion":...,"size":...}]}.
    /// </summary>
    public BundleInfo[] bundlesInfo;

    /// <summary>
    /// Load info from parsed JSON.
    /// </summary>
    /// <param name="jsonString">JSON string.</param>
    public static BundlesVersions CreateFromJSON(string jsonString)
    {
        // JsonUtility fills public fields whose names match the JSON keys; keys that are missing
        // leave their fields at default values.
        return JsonUtility.FromJson<BundlesVersions>(jsonString);
    }
}
