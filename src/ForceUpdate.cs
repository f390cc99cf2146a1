/*
 * Once the connection is verified, compares the build's appVersion with a per-platform info file
 * on the server. A higher integer version opens the forced update window. A higher minor version
 * opens the optional one, once per server version, remembered under UserKnownVersion. A positive
 * isNeedDebugCamera sets KeysController's isNeedCheckCodeByCountry.
 */
using UnityEngine;
using System.Collections;
using BestHTTP;
using AssetBundles;

public class ApplicationInfo
{
	public float applicationVersion;
	public int isNeedDebugCamera;
	public string secretKey;
	public int size;
}

public class ApplicationInfoFromServer
{
	public ApplicationInfo applicationInfo;
	
	public static ApplicationInfoFromServer CreateFromJSON(string jsonString)
	{
		return JsonUtility.FromJson<ApplicationInfoFromServer> (jsonString);
	}
}

public class ForceUpdate : UnityEngine.MonoBehaviour {
	private const string googlePlayLink = "https://play.google.com/store/apps/details?id=com.examplestudio.MagicBook";
	private const string appStoreLink = "https://itunes.apple.com/app/magic-book/id0000000000";

	private ApplicationInfo applicationInfo;

	public GameObject updateWindow;
	public GameObject forceUpdate;
	public GameObject lightUpdate;

	public float appVersion = 1;

	IEnumerator Start () {
		while(InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified)
		{
			yield return 0.5f;
		}

		string jsonText = string.Empty;
		HTTPManager.Logger.Level = BestHTTP.Logger.Loglevels.All;
		HTTPManager.Setup();

		var request = new HTTPRequest(new System.Uri(DLCInitialization.Instance.baseURLServer + "AppInfo/" + Utility.GetPlatformName() + "_appInfo.json"));
		request.Send();

		yield return StartCoroutine(request);
		if(request.Response != null)
		{
			jsonText = request.Response.DataAsText;
			
			applicationInfo = JsonUtility.FromJson<ApplicationInfo> (jsonText);
			// A negative appVersion clears the remembered version, so knownVersion falls back to
			// appVersion below.
			if(appVersion < 0)
			{
				SPlayerPrefs.DeleteKey("UserKnownVersion");
			}
			if(applicationInfo.isNeedDebugCamera > 0)
			{
				KeysController.Instance.isNeedCheckCodeByCountry = true;
			}
			float knownVersion = SPlayerPrefs.GetFloat("UserKnownVersion", appVersion);
			if(applicationInfo.applicationVersion != appVersion)
			{
				// Example: build 1.4 and server 2.0 give 2 > 1, a forced update. Server 1.6 with
				// nothing remembered gives 1.4 < 1.6, an optional update, and storing 1.6 keeps
				// the next launch quiet.
				if(Mathf.FloorToInt(applicationInfo.applicationVersion) > Mathf.FloorToInt(appVersion))
				{
					forceUpdate.SetActive(true);
					updateWindow.SetActive(true);
				}
				else if(knownVersion < applicationInfo.applicationVersion && appVersion < applicationInfo.applicationVersion)
				{
					updateWindow.SetActive(true);
					lightUpdate.SetActive(true);
					SPlayerPrefs.SetFloat("UserKnownVersion", applicationInfo.applicationVersion);
				}
			}
		}
	}

	/// <summary>
	/// Closes the window and the optional panel, leaving forceUpdate's state unchanged.
	/// </summary>
	public void Later()
	{
		updateWindow.SetActive(false);
		lightUpdate.SetActive(false);
	}

	public void UpdateApplication()
	{
		Application.OpenURL(googlePlayLink);
	}
}
