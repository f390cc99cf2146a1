// Stand-in for the Facebook sign-in and sharing plug-in (SA_Singleton, SPFacebook, FB): keeps its login
// state; Login always succeeds; PostImage "posts" by writing the PNG to persistentDataPath/FacebookPosts.
using System;
using System.IO;
using UnityEngine;

public class SA_Singleton<T> where T : class, new()
{
    static T instance;
    public static T Instance { get { return instance ?? (instance = new T()); } }
    public static bool IsDestroyed { get { return instance == null; } }
}

public class FBResult
{
    public string Error, Text;
    public Texture2D Texture;
}
public class FB_APIResult { public bool IsSucceeded; }
public class FBPostResult { public FBResult Result = new FBResult(); }

public class SPFacebook
{
    public bool IsInited { get; private set; }
    public bool IsLoggedIn { get; internal set; }
    public event Action<FB_APIResult> OnAuthCompleteAction = delegate { };
    public event Action<FBPostResult> OnPostingCompleteAction = delegate { };
    public void Init() { IsInited = true; }
    public void Login(string scopes)
    {
        IsLoggedIn = true;
        OnAuthCompleteAction(new FB_APIResult { IsSucceeded = true });
    }
    /// <summary>
    /// The caption goes unused and nothing is uploaded, while the plug-in posts the caption with
    /// the image; an encoding or write failure comes back in Result.Error.
    /// </summary>
    public void PostImage(string caption, Texture2D image)
    {
        var result = new FBPostResult();
        try
        {
            var dir = Path.Combine(Application.persistentDataPath, "FacebookPosts");
            Directory.CreateDirectory(dir);
            var file = Path.Combine(dir, "post" + DateTime.Now.Ticks + ".png");
            File.WriteAllBytes(file, image.EncodeToPNG());
            result.Result.Text = file;
        }
        catch (Exception e) { result.Result.Error = e.Message; }
        OnPostingCompleteAction(result);
    }
}

public static class FB
{
    public static void Logout() { SA_Singleton<SPFacebook>.Instance.IsLoggedIn = false; }
}
