/*
 * Shares PhotoController's screenshot on Facebook through the SPFacebook singleton. PostToFB
 * freezes input for 1.2 seconds, then, given a verified connection, logs in or posts at once;
 * after a successful login, LoginCall posts. Callback turns the posting result into a localized
 * message shown for two seconds. The handlers are subscribed in OnEnable and removed in OnDisable
 * or OnExitFromScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using Vuforia;

public class FBscript : MonoBehaviour {
	protected string lastResponse = string.Empty;
	protected Texture2D lastResponseTexture;
	private bool activeConnection = false;
	/// <summary>
	/// Set to true and never changed here, so every subscribe and unsubscribe path runs.
	/// </summary>
	private bool isNeedUnsubscribeOnExitFromScene = true;

	public GameObject panelMessage;
	public GameObject freezePanel;
	
	void Start () {
		CallFBInit();
		// OnEnable and OnDisable alone subscribe and unsubscribe the handlers.
	}

	public void OnExitFromScene()
	{
		if(isNeedUnsubscribeOnExitFromScene)
		{
			SA_Singleton<SPFacebook>.Instance.OnAuthCompleteAction -= LoginCall;
			SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction -= Callback;
		}
	}

	void OnEnable()
	{
		if(isNeedUnsubscribeOnExitFromScene)
		{
			SA_Singleton<SPFacebook>.Instance.OnAuthCompleteAction += LoginCall;
			SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction += Callback;
		}
	}

	void OnDisable()
	{
		// Skips removal once the singleton is destroyed, so Instance is not reached during
		// teardown.
		if(isNeedUnsubscribeOnExitFromScene && !SA_Singleton<SPFacebook>.IsDestroyed)
		{
			SA_Singleton<SPFacebook>.Instance.OnAuthCompleteAction -= LoginCall;
			SA_Singleton<SPFacebook>.Instance.OnPostingCompleteAction -= Callback;
		}
	}
	
	private void CallFBInit()
	{
		if(!SA_Singleton<SPFacebook>.Instance.IsInited)
		{
			SA_Singleton<SPFacebook>.Instance.Init();
		}
	}
	
	private void OnHideUnity(bool isGameShown)
	{
		Debug.Log("Is game showing? " + isGameShown);
	}
	
	private void CallFBLogin()
	{
		// The outcome arrives in LoginCall through OnAuthCompleteAction.
		SA_Singleton<SPFacebook>.Instance.Login("public_profile,email,publish_actions");
	}
	
	private void LoginCallback(FBResult result)
	{
	}
	
	/// <summary>
	/// A cancelled login shows the failure message. A successful one posts only if the connection
	/// is still verified, otherwise it shows the no-connection message.
	/// </summary>
	private void LoginCall(FB_APIResult result) {
		if (!SA_Singleton<SPFacebook>.Instance.IsLoggedIn) {
			lastResponse = "Login cancelled by Player";
			StartCoroutine(MessagePostBad());
		} else {
			if(InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified)
			{
				lastResponse = "Login was successful!";
				PostScreenshot();
			}
			else
			{
				StartCoroutine(MessageNotConnection());
			}
		}
	}
	
	private void PostScreenshot()
	{
		byte[] screenshot = PhotoController.textureScreenShot.EncodeToPNG();
		SA_Singleton<SPFacebook>.Instance.PostImage(string.Empty, PhotoController.textureScreenShot);
	}
	
	protected void Callback(FBPostResult result)
	{
		lastResponseTexture = null;
		
		// Checked in order: error, then text, then texture. A texture is only stored and shows no
		// message, and an empty result counts as failure.
		if (!string.IsNullOrEmpty(result.Result.Error))
		{
			lastResponse = "Error Response:\n" + result.Result.Error;
			Debug.Log(lastResponse);
			StartCoroutine(MessagePostBad());
		}
		else if (!string.IsNullOrEmpty(result.Result.Text))
		{
			lastResponse = "Success Response:\n" + result.Result.Text;
			StartCoroutine(MessagePostGood());
		}
		else if (result.Result.Texture != null)
		{
			lastResponseTexture = result.Result.Texture;
			lastResponse = "Success Response: texture\n";
		}
		else
		{
			lastResponse = "Empty Response\n";
			StartCoroutine(MessagePostBad());
		}
	}
	
	private void CallFBLogout()
	{
		FB.Logout();
	}
	
    public void PostToFB()
    {
		// The freeze panel is cleared after 1.2 seconds here, and again by any message coroutine
		// when its two seconds end.
		StartCoroutine(BlockInputTemoporary());
		if(HasConnection())
		{
			if(!SA_Singleton<SPFacebook>.Instance.IsLoggedIn)
			{
				CallFBLogin();
			}
			else
			{
				PostScreenshot();
			}
		}
		else
		{
			StartCoroutine(MessageNotConnection());
		}
    }

	public static bool HasConnection()
	{
		return InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
	}

	public IEnumerator BlockInputTemoporary()
	{
		freezePanel.SetActive(true);
		yield return new WaitForSeconds(1.2f);
		freezePanel.SetActive(false);
	}

	/// <summary>
	/// The three message coroutines differ only in the localization term set on the panel.
	/// </summary>
	public IEnumerator MessagePostGood()
	{
		panelMessage.SetActive(true);
		panelMessage.GetComponentInChildren<Localize>().SetTerm("social_postOK");
		yield return new WaitForSeconds(2);
		panelMessage.SetActive(false);
		freezePanel.SetActive(false);
	}

	public IEnumerator MessagePostBad()
	{
		panelMessage.SetActive(true);
		panelMessage.GetComponentInChildren<Localize>().SetTerm("social_postBAD");
		yield return new WaitForSeconds(2);
		panelMessage.SetActive(false);
		freezePanel.SetActive(false);
	}

	public IEnumerator MessageNotConnection()
	{
		panelMessage.SetActive(true);
		panelMessage.GetComponentInChildren<Localize>().SetTerm("social_internetBAD");
		yield return new WaitForSeconds(2);
		panelMessage.SetActive(false);
		freezePanel.SetActive(false);
	}
}
