/*
 * Runs the menu against a copied content server to check bundle downloading, the disk-space check,
 * the offline version table, version and cache bookkeeping, speech-bundle choice by language,
 * loading errors and the app update window. The constructor copies the server files into the
 * test's data path, points CONTENT_SERVER at the copy and registers the Menu and free book scenes.
 * Start loads the menu, waits for the version table and then clears the variable, so a test that
 * starts again sets it anew first. Download selects the free book and waits until its bundle can
 * be started.
 */
using System;
using System.IO;
using System.Linq;
using AssetBundles;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>J6 to J10: downloading, caching and opening books from bundles, and the update check.</summary>
public class DlcTests : EngineTest
{
    /// <summary>
    /// The test's own copy of the server, which tests change by deleting or rewriting files.
    /// </summary>
    readonly string server;

    public DlcTests()
    {
        // A copy of the content server stand-in that each test may change.
        server = Path.Combine(dataPath, "server");
        // LocalPath turns the server's file URI into a folder path for copying.
        var source = new Uri(Scenes.ServerURL()).LocalPath;
        foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            var to = Path.Combine(server, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        // The trailing slash keeps the copy's folder as the base of relative requests.
        Environment.SetEnvironmentVariable("CONTENT_SERVER", new Uri(server + "/").AbsoluteUri);
        Engine.RegisterScene("Menu", Scenes.BuildMenu);
        Engine.RegisterScene(Scenes.FreeBookID, () => new GameObject("PandaPage"));
    }

    DLCInitialization Start()
    {
        SceneManager.LoadScene("Menu");
        RunUntil(() => DLCInitialization.Instance && DLCInitialization.Instance.bundlesVersionController != null);
        Environment.SetEnvironmentVariable("CONTENT_SERVER", null);
        return DLCInitialization.Instance;
    }

    void Download()
    {
        Click("FreeBook");
        Click("DownloadBundleButton");
        RunUntil(() => Shown("StartButton"));
    }

    [Fact]
    public void DownloadFillsTheCacheAndShowsTheStartButton()
    {
        var dlc = Start();
        Click("FreeBook");
        Click("DownloadBundleButton");
        // While downloading, the progress view replaces the download icon.
        Assert.True(Shown("DownloadProgress") && !Shown("DownloadIcon"));
        Assert.True(DLCContentManager.Instance.IsOneOfBundlesDownloading(Scenes.FreeBookID));
        RunUntil(() => Get<Text>("ProgressLabel").text == "100%");
        Assert.Equal(1f, Get<Slider>("ProgressSlider").value);
        RunUntil(() => Shown("StartButton"));
        Assert.False(Shown("DownloadBundleButton"));
        Assert.True(File.Exists(Path.Combine(dlc.cacheFolder, "panda")) && File.Exists(Path.Combine(dlc.cacheFolder, "panda_speech.en")));
        // After the download both the hash and the version 1 are kept under the bundle name
        // followed by "hash" and "version".
        Assert.Equal("5f1c0de0a1", SPlayerPrefs.GetString("pandahash"));
        Assert.Equal(1f, SPlayerPrefs.GetFloat("pandaversion", -1));
        Assert.Empty(AssetBundleManager.m_DownloadingBundles);
    }

    [Fact]
    public void ShortDiskShowsTheSpaceErrorForThreeSeconds()
    {
        var dlc = Start();
        // A size of int.MaxValue fails the space check, so nothing starts downloading and a space
        // error event is logged.
        dlc.bundlesVersionController.bundlesInfo[0].size = int.MaxValue;
        Click("FreeBook");
        Click("DownloadBundleButton");
        Assert.True(Shown("SpaceError"));
        Assert.Empty(AssetBundleManager.m_DownloadingBundles);
        Assert.Contains(Analytics.Events, e => e.name == "DLC Space Error");
        // The error stays three seconds from the latest click: clicked 2 s in, still shown 2.9 s
        // later, gone 0.2 s after that.
        Engine.Run(2f);
        Click("DownloadBundleButton");
        Engine.Run(2.9f);
        Assert.True(Shown("SpaceError"));
        Engine.Run(0.2f);
        Assert.False(Shown("SpaceError"));
        // A speech bundle named after the prefabs is counted too.
        dlc.bundlesVersionController.bundlesInfo[0].size = 2;
        dlc.bundlesVersionController.bundlesInfo[1].size = int.MaxValue;
        // The prefabs bundle is small, but the huge speech bundle alone makes the check fail.
        Assert.False(dlc.IsEnoughSpaceForBundle(new BundlesToLoadParametres { prefabsBundleName = "panda", isSpeechDifferentBundle = true }));
    }

    [Fact]
    public void WithoutTheServerTableTheOfflineOneAnswers()
    {
        File.Delete(Path.Combine(server, "Bundles/1/BundlesInfo/bundles_version.json"));
        SceneManager.LoadScene("Menu");
        Engine.Run(1f);
        Environment.SetEnvironmentVariable("CONTENT_SERVER", null);
        Assert.Empty(Debug.Errors);
        // Without the server table the controller stays null with no errors, and the offline table
        // still answers for the speech bundles.
        Assert.Null(DLCInitialization.Instance.bundlesVersionController);
        Assert.True(DLCInitialization.Instance.IsBundleExistOnServer("panda_speech.ru"));
        Download();
        Click("StartButton");
        RunUntil(() => SceneManager.GetActiveScene().name == Scenes.FreeBookID);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void VersionAndCacheRules()
    {
        var dlc = Start();
        // The offline table holds three entries.
        Assert.Equal(3, dlc.bundlesVersionControllerOffline.bundlesInfo.Length);
        Assert.NotNull(AssetBundleManager.AssetBundleManifestObject);
        dlc.bundlesVersionController.bundlesInfo[0].currentVersion = 2.7f;
        // Current 2.7 with a stored 2.1 passes, current 3.0 with 2.9 fails; an unknown bundle
        // passes with 0.5 and fails with -1, and its size is taken as 2.
        Assert.True(dlc.IsVersionCorrected("panda", 2.1f));
        dlc.bundlesVersionController.bundlesInfo[0].currentVersion = 3.0f;
        Assert.False(dlc.IsVersionCorrected("panda", 2.9f));
        Assert.True(dlc.IsVersionCorrected("unknown", 0.5f));
        Assert.False(dlc.IsVersionCorrected("unknown", -1));
        Assert.Equal(2, dlc.GetBundleSize("unknown"));
        // Set back to 1 so that the downloaded version 1 counts as correct.
        dlc.bundlesVersionController.bundlesInfo[0].currentVersion = 1f;

        Download();
        Assert.True(dlc.IsVersionLoadedAndCorrected("panda"));
        // A download under way leaves its progress key, so the file does not count as cached.
        SPlayerPrefs.SetString(dlc.baseURLHTTP + "/Android/pandaDownloadProgress", "0");
        Assert.False(dlc.IsBundleCached("panda"));
        SPlayerPrefs.DeleteKey(dlc.baseURLHTTP + "/Android/pandaDownloadProgress");

        dlc.DeleteAssetBundle("panda");
        // DeleteAssetBundle removes the panda file and its version key but leaves the speech
        // bundle cached.
        Assert.False(dlc.IsVersionLoadedAndCorrected("panda"));
        Assert.False(SPlayerPrefs.HasKey("pandaversion"));
        Assert.True(dlc.IsBundleCached("panda_speech.en"));
        dlc.ClearCache();
        Assert.False(dlc.IsBundleCached("panda_speech.en"));
        // After ClearCache the speech version reads -1 even with a default of 0.
        Assert.Equal(-1f, SPlayerPrefs.GetFloat("panda_speech.enversion", 0));
    }

    [Fact]
    public void OpeningABookPicksItsSpeechBundleAndLoadsTheLevel()
    {
        Start();
        Download();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "ru";
        Engine.Step();
        // With Russian chosen, the download button fetches the Russian speech bundle.
        Click("DownloadBundleButton");
        RunUntil(() => DLCInitialization.Instance.IsBundleCached("panda_speech.ru"));

        // Kazakh has Russian as its speech analog.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "kk";
        Assert.Equal("panda_speech.ru", DLCContentManager.Instance.currentSpeechBundle);
        // No analog and no pack: English.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "tr";
        Assert.Equal("panda_speech.en", DLCContentManager.Instance.currentSpeechBundle);
        // The English speech bundle is removed from the server table and from the cache.
        DLCInitialization.Instance.bundlesVersionController.bundlesInfo = DLCInitialization.Instance.bundlesVersionController.bundlesInfo.Where(b => b.bundleName != "panda_speech.en").ToArray();
        DLCInitialization.Instance.DeleteAssetBundle("panda_speech.en");
        // English neither on the server nor cached: Russian.
        Assert.Equal("panda_speech.ru", DLCContentManager.Instance.currentSpeechBundle);

        I2.Loc.LocalizationManager.CurrentLanguageCode = "kk";
        Engine.Step();
        Click("StartButton");
        RunUntil(() => SceneManager.GetActiveScene().name == Scenes.FreeBookID);
        Assert.True(Shown("PandaPage"));
        Assert.True(DLCContentManager.Instance.IsBundleLoadedInMemory("panda_speech.ru"));
        Assert.True(DLCContentManager.Instance.IsBundleLoadedInMemory("panda"));

        // Without a speech name of its own the book's speech bundle is named after its prefabs.
        AssetBundleManager.UnloadAssetBundle("panda_speech.ru");
        // Only the prefab name and the separate-speech flag are given; the Russian speech bundle
        // is back in memory within 3 s.
        DLCContentManager.Instance.LoadDownloadedScene(new BundlesToLoadParametres { prefabsBundleName = "panda", isSpeechDifferentBundle = true }, Scenes.FreeBookID);
        RunUntil(() => DLCContentManager.Instance.IsBundleLoadedInMemory("panda_speech.ru"), 3f);
    }

    [Fact]
    public void MissingBundleShowsTheFileErrorWindow()
    {
        Start();
        Download();
        // The bundle is gone from both the cache and the server, so Start shows FileError within 3
        // s and stays on Menu.
        DLCInitialization.Instance.DeleteAssetBundle("panda");
        File.Delete(Path.Combine(server, "Bundles/1/Android/panda"));
        Click("StartButton");
        RunUntil(() => Shown("FileError"), 3f);
        Engine.Run(1f);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Click("FileErrorOK");
        Assert.True(Shown("CatalogPanel") && !Shown("LoadingPanel") && !Shown("FileError"));
    }

    [Fact]
    public void AssetsLoadFromMemoryCacheOrDownload()
    {
        Start();
        var manager = DLCContentManager.Instance;
        AudioClip clip = null;
        // Not cached: downloaded, then loaded.
        manager.StartCoroutine(manager.LoadObjectFromBundle<AudioClip>("panda_speech.en", "hi_en", c => clip = c));
        // The clip is still null just after starting, because the bundle must download first; the
        // loaded clip is 2.5 s long.
        Assert.Null(clip);
        RunUntil(() => clip != null);
        Assert.Equal(2.5f, clip.length, 3);
        Assert.True(manager.IsBundleInCache("panda_speech.en"));
        Assert.NotNull(manager.LoadGameObject<AudioClip>("panda_speech.en", "good_en"));

        // From the cache into memory; a corrupt cached file is dropped with its hash.
        AssetBundleManager.UnloadAssetBundle("panda_speech.en");
        Assert.NotNull(manager.LoadGameObject<AudioClip>("panda_speech.en", "tell_en"));
        Assert.True(manager.IsBundleLoadedInMemory("panda_speech.en"));
        AssetBundleManager.UnloadAssetBundle("panda_speech.en");
        var cached = Path.Combine(DLCInitialization.Instance.cacheFolder, "panda_speech.en");
        File.WriteAllText(cached, "not a bundle");
        manager.StartCoroutine(manager.LoadBundleInMemory("panda_speech.en"));
        // The first step of the coroutine already deletes the corrupt file and its hash key, and
        // LoadGameObject does the same, returning null.
        Assert.False(File.Exists(cached) || SPlayerPrefs.HasKey("panda_speech.enhash"));
        File.WriteAllText(cached, "not a bundle");
        Assert.Null(manager.LoadGameObject<AudioClip>("panda_speech.en", "tell_en"));
        Assert.False(File.Exists(cached));

        GameObject prefab = null;
        manager.StartCoroutine(manager.LoadGameObjectAsync("panda", "panda", go => prefab = go));
        RunUntil(() => prefab != null);
        manager.DownloadCustomBundle("panda_speech.ru");
        // DownloadCustomBundle records the requested name as currentPrefabsBundle before the
        // download ends.
        Assert.Equal("panda_speech.ru", manager.currentPrefabsBundle);
        RunUntil(() => manager.IsBundleInCache("panda_speech.ru"));
    }

    void AppInfo(float version)
    {
        // The invariant culture keeps a dot as the decimal mark in the written JSON.
        File.WriteAllText(Path.Combine(server, "AppInfo/Android_appInfo.json"), "{\"applicationVersion\":" + version.ToString(System.Globalization.CultureInfo.InvariantCulture) + ",\"isNeedDebugCamera\":1}");
    }

    [Fact]
    public void UpdateCheckShowsTheForcedOrTheLightWindow()
    {
        AppInfo(2.0f);
        Start();
        Engine.Run(0.5f);
        // Version 2.0 shows the forced view and sets isNeedCheckCodeByCountry; the update button
        // opens one store link.
        Assert.True(Shown("UpdateWindow") && Shown("ForceUpdateView") && !Shown("LightUpdateView"));
        Assert.True(KeysController.Instance.isNeedCheckCodeByCountry);
        Click("UpdateButton");
        Assert.StartsWith("https://play.google.com/", Engine.OpenedURLs.Single());

        AppInfo(1.5f);
        Environment.SetEnvironmentVariable("CONTENT_SERVER", new Uri(server + "/").AbsoluteUri);
        Start();
        Engine.Run(0.5f);
        // Version 1.5 shows the light view, and Later closes the window.
        Assert.True(Shown("LightUpdateView") && !Shown("ForceUpdateView"));
        Click("LaterButton");
        Assert.False(Shown("UpdateWindow"));
        // The light window is offered once for a version.
        SceneManager.LoadScene("Menu");
        Engine.Run(1f);
        Assert.False(Shown("UpdateWindow"));
    }
}
