using System;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the engine afresh, with its own saved data folder.</summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// A fresh folder per test, so saved data never carries from one test to the next.
    /// </summary>
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "cb-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Debug.Echo = false;
        Application.persistentDataPath = dataPath;
        Engine.Reset();
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en";
        InternetReachabilityVerifier.Instance.status = InternetReachabilityVerifier.Status.NetVerified;
        Vuforia.TrackerManager.Instance.GetTracker<Vuforia.ObjectTracker>().Start();
        FB.Logout();
        // Every static dictionary or list in the bundle manager is emptied, so bundles loaded by
        // an earlier test are not found.
        foreach (var f in typeof(AssetBundleManager).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.GetValue(null) is System.Collections.IDictionary d) d.Clear();
            else if (f.GetValue(null) is System.Collections.IList l) l.Clear();
        // The manifest is neither a dictionary nor a list, so it is cleared on its own.
        AssetBundleManager.AssetBundleManifestObject = null;
    }

    public void Dispose()
    {
        Engine.Reset();
        // The folder exists only if the test saved something.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected static void Click(string name) { Click(GameObject.Find(name)); }
    protected static void Click(GameObject go) { go.GetComponent<Button>().OnPointerClick(new PointerEventData(null)); }
    protected static bool Shown(string name) { return GameObject.Find(name) != null; }
    protected static T Get<T>(string name) where T : Component { return GameObject.Find(name).GetComponent<T>(); }
    /// <summary>
    /// Mono at 1000 Hz, so the sample count is seconds × 1000: the 2 s default gives 2000 samples.
    /// </summary>
    protected static AudioClip Clip(string name, float seconds = 2f) { return AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false); }

    /// <summary>Runs frames until the condition holds (at most the given seconds of game time).</summary>
    protected static void RunUntil(Func<bool> done, float seconds = 10f)
    {
        // Frames of 1/30 s: the default 10 s allows up to 300 frames.
        for (float t = 0; t < seconds && !done(); t += 1f / 30f) Engine.Step();
        Assert.True(done(), "condition not reached in " + seconds + " s");
    }

    /// <summary>An animation event: the animator calls the method by name.</summary>
    protected static void CallEvent(Component c, string method) { c.gameObject.SendMessage(method); }

    protected static bool ThemePlays { get { return ComponentGetter.Instance.bookMainThemeSource.isPlaying; } }

    /// <summary>A physics contact: the object touches a collider of the given name.</summary>
    protected static void Touch(Component c, string colliderName, bool trigger = true)
    {
        var other = Scenes.Obj(colliderName);
        // The other object needs a collider for the contact to have two sides.
        other.AddComponent<BoxCollider>();
        Engine.Contact(c.gameObject, other, trigger);
    }

    /// <summary>Each object gets the texture scroller that the scene gives it.</summary>
    protected static void Scrolling(GameObject[] objects) { foreach (var o in objects) o.AddComponent<MeshRenderer>().gameObject.AddComponent<AnimatedUVs>().enabled = false; }
    /// <summary>
    /// Scrollers start disabled, so this holds only if the page's controller enabled every one.
    /// </summary>
    protected static bool Scrolls(GameObject[] objects) { return objects.All(o => o.GetComponent<AnimatedUVs>().enabled); }

    /// <summary>The camera sees or loses the page, and a frame runs.</summary>
    protected static void See(bool seen)
    {
        // Each test builds one page, so its marker is the one trackable found.
        UnityEngine.Object.FindObjectOfType<Vuforia.TrackableBehaviour>().SetSeen(seen);
        Engine.Step();
    }

    protected static void SpeechBundle(params string[] clips) { PageScene.SpeechBundle(clips); }
}

/// <summary>
/// Builds a page as its AR scene holds it: the scene's shared objects (ComponentGetter, sound,
/// settings, help) and the page object with its controller, whose unset fields get the objects
/// the scene would give them (a child object with the component, a clip, a material...).
/// </summary>
public static class PageScene
{
    /// <summary>
    /// The book's speech bundles (.en and .ru) in memory, as DLCInitialization leaves them: each
    /// clip "name" is "name_en" in the English pack and "name" in the Russian one.
    /// </summary>
    public static void SpeechBundle(params string[] clips)
    {
        // The object stays inactive until its components are set up, so their start-up code sees
        // the finished setup. Initialization is disabled so it does not start loading by itself.
        var dlc = Scenes.Obj("DLC", null, false);
        var init = dlc.AddComponent<DLCInitialization>();
        init.enabled = false;
        init.bundlesVersionController = new BundlesVersions { bundlesInfo = new[] {
            new BundleInfo { bundleName = "book_speech.en", currentVersion = 1 }, new BundleInfo { bundleName = "book_speech.ru", currentVersion = 1 } } };
        dlc.AddComponent<DLCContentManager>();
        dlc.AddComponent<DLCLanguageAnalog>().DLCLanguageAnalogs = new LanguageAnalog[0];
        dlc.SetActive(true);
        DLCContentManager.Instance.CurrentBundlesToLoad = new BundlesToLoadParametres { prefabsBundleName = "book", speechBundleName = "book_speech", isSpeechDifferentBundle = true };
        foreach (var lang in new[] { "en", "ru" })
        {
            // For a clip "hi", the English pack lists "clip hi_en 2" and the Russian one "clip hi
            // 2".
            var text = "AssetBundle\n" + string.Join("\n", clips.Select(c => "clip " + c + (lang == "ru" ? "" : "_en") + " 2"));
            AssetBundleManager.AddBundleToLoaded("book_speech." + lang, new LoadedAssetBundle(AssetBundle.LoadFromMemory(System.Text.Encoding.UTF8.GetBytes(text))));
        }
    }

    public static ComponentGetter Shared()
    {
        // A test that already called SpeechBundle keeps its own clips.
        if (!DLCContentManager.Instance) SpeechBundle();
        var cam = Scenes.Add<Camera>("ARCamera");
        cam.tag = "MainCamera";
        Scenes.Add<CustomPlayerSettings>("PlayerSettings");
        var help = Scenes.Add<HelpController>("HelpController");
        help.helpObject = Scenes.Obj("Help");
        help.firstStep = Scenes.Obj("HelpFirst", help.helpObject.transform);
        help.secondStep = Scenes.Obj("HelpSecond", help.helpObject.transform);
        var sound = Scenes.Obj("SoundController", null, false);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<SoundController>().speechButton = Scenes.Obj("SpeechButton");
        sound.SetActive(true);
        // Filled while inactive, so the getter's start-up code sees the fields already set.
        var getter = Scenes.Obj("ComponentGetter", null, false).AddComponent<ComponentGetter>();
        Fill(getter);
        getter.ARCamera = cam.gameObject;
        // 60000 samples at 1000 Hz is 60 s of theme, longer than any test runs.
        getter.bookMainThemeSource.clip = AudioClip.Create("theme", 60000, 1, 1000, false);
        getter.newyearSource.clip = AudioClip.Create("newYear", 60000, 1, 1000, false);
        getter.gameObject.SetActive(true);
        Scenes.Add<ARController>("ARController").trackingActivator = Scenes.Add<TrackingActivator>("Tracking");
        return getter;
    }

    /// <summary>The page under its printed-page marker, whose handler (TargetBehaviour) joins them.</summary>
    public static T Build<T>(Action<T> configure = null, params Type[] alsoOnObject) where T : MonoBehaviour
    {
        if (!ComponentGetter.Instance) Shared();
        var marker = Scenes.Obj("Page");
        marker.AddComponent<Vuforia.ImageTargetBehaviour>();
        marker.AddComponent<TargetBehaviour>();
        // Inactive until configure has run. Extra components are added before T, so T can find
        // them when it starts.
        var go = Scenes.Obj(typeof(T).Name, marker.transform, false);
        foreach (var t in alsoOnObject) go.AddComponent(t);
        var page = go.AddComponent<T>();
        Fill(page);
        configure?.Invoke(page);
        go.SetActive(true);
        return page;
    }

    public static void Fill(object target) { Fill(target, 0); }

    static void Fill(object target, int depth)
    {
        var owner = (target as Component).transform;
        // Fields are walked down to MonoBehaviour one declaring type at a time, so private fields
        // of base classes are reached and none is visited twice.
        for (var type = target.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only the fields the engine would serialize: public ones or those marked
                // SerializeField.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                var value = f.GetValue(target);
                // A missing or empty array gets two elements named after the field ("name0",
                // "name1"). It is kept only if the element type can be made.
                if (f.FieldType.IsArray && (value == null || ((Array)value).Length == 0))
                {
                    var et = f.FieldType.GetElementType();
                    var arr = Array.CreateInstance(et, 2);
                    for (int i = 0; i < 2; i++) arr.SetValue(Make(et, f.Name + i, owner, depth), i);
                    if (arr.GetValue(0) != null) f.SetValue(target, arr);
                }
                else if (value == null || (value is UnityEngine.Object o && !o))
                {
                    var made = Make(f.FieldType, f.Name, owner, depth);
                    if (made != null) f.SetValue(target, made);
                }
            }
    }

    static object Make(Type t, string name, Transform owner, int depth)
    {
        if (t == typeof(GameObject)) return Scenes.Obj(name, owner);
        if (t == typeof(AudioClip)) return AudioClip.Create(name, 2000, 1, 1000, false);
        // The shader is looked up by the field's name.
        if (t == typeof(Material)) return new Material(Shader.Find(name));
        if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(4, 4);
        if (t == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        if (t == typeof(Transform)) return Scenes.Obj(name, owner).transform;
        if (t == typeof(RectTransform)) return Scenes.Obj(name, owner).AddComponent<RectTransform>();
        if (t == typeof(Renderer)) return Scenes.Obj(name, owner).AddComponent<MeshRenderer>();
        if (t == typeof(Collider)) return Scenes.Obj(name, owner).AddComponent<BoxCollider>();
        if (t == typeof(AudioSource)) { var a = Scenes.Obj(name, owner).AddComponent<AudioSource>(); a.playOnAwake = false; return a; }
        // Any concrete built-in engine component gets its own child object.
        if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(GameObject).Assembly)
            return Scenes.Obj(name, owner).AddComponent(t);
        if (t == typeof(StringParametres)) return new StringParametres();
        // The project's own components on their own objects, filled in turn.
        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && depth < 1 && !typeof(BaseSceneController).IsAssignableFrom(t) && t.Assembly == typeof(BaseSceneController).Assembly)
        {
            var c = Scenes.Obj(name, owner).AddComponent(t);
            Fill(c, depth + 1);
            return c;
        }
        // Null leaves the field as it was.
        return null;
    }
}
