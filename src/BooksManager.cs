/*
 * Drives the catalog's book detail view: LoadBookInfo fills title, description and preview from a
 * BookInfo and picks which of the start, download, buy, restore and print buttons show, using
 * state from BooksCollection, KeysController and DLCContentManager. currentBookInfo is the shared
 * state the other methods dereference, so LoadBookInfo must run before StartBook, LoadCurrentBook,
 * DownloadSceneBundle, BuyBook or OpenURL. Update re-syncs the bundle download buttons each frame
 * while a bundle-based book is selected. Locked books go through the password panel, where
 * UnblockBook freezes input until KeysController calls CheckActivationAfterQuery; purchases first
 * pass a birth-year check in BuyBook.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;

public class BooksManager :Singleton<BooksManager>  {
	public Image frameImage = null;
	public Image placeToSetPages = null;
	
	public Text placeToSetDescription = null;
	public Text placeToSetTitle = null;
	
	public GameObject startButton = null;
	public Animator passwordAnimator = null;
	public Animator loadingAnimator = null;
	public Animator kidsCheckAnimator = null;
	public Animator catalogAnimator = null;
	
	private ScreenManager screenManagerScr;
	
	public I2.Loc.Localize passwordTitle = null;
	public I2.Loc.Localize errorLabel = null;
	public InputField inputLabel = null;
	public InputField inputYearLabel = null;
	public Text yearLabel = null;
	
	public GraphicRaycaster passwordRaycaster = null;
	
	public EventSystem menuEventSystem = null;
	
	public GameObject checkObject = null;
	public GameObject resultObject = null;
	
	public GameObject buyButton = null;
	public GameObject restoreButton = null;
	public GameObject downloadSceneBundleButton = null;
	public GameObject downloadIconOfButton = null;
	public GameObject downloadProgressOfButton = null;
	
	public GameObject downloadButton = null;
	public GameObject printButton = null;
	public GameObject errorDownloadBook = null;
	
	[HideInInspector]
	public BookInfo currentBookInfo = null;
	
	/// <summary>
	/// Copy of the loaded book's isFree, read by StartBook and UpdateControlState and cleared by
	/// ResetBookInfo.
	/// </summary>
	private bool isFreeCurrentBook = false;
	/// <summary>
	/// Handle of the running ShowFreeSpaceError, kept so a new error can stop the old routine
	/// first.
	/// </summary>
	private Coroutine freeSpaceErrorRoutine;
	
	public AppPurchaser m_Purchaser = null;
	public KeysController m_KeysController = null;
	public PasswordFormController passwordForm = null;
	
	public Text bookTitleInPasswordWindow = null;
	public GameObject errorFreeSpace = null;
	
	private DLCContentManager dlcContentManagerInstance;
	
	private const string passwordTitleMsgID = "cmn_EnterCode";
	
	// Use this for initialization
	void Start () {
		// Fixed analytics profile values sent on every start; BuyBook later overwrites the birth
		// year with the entered value.
		Gender userGender = Gender.Female;
		Analytics.SetUserGender(userGender);
		
		int realBirthYear = 2014;
		Analytics.SetUserBirthYear(realBirthYear);
		
		downloadButton.SetActive(false);
		buyButton.SetActive(false);
		printButton.SetActive(false);
		startButton.SetActive(false);
		downloadSceneBundleButton.SetActive(false);
		
		frameImage.enabled = false;
		placeToSetPages.enabled = false;
		
		// ScreenManager must sit on the same GameObject, since every OpenPanel call in this class
		// goes through this reference.
		screenManagerScr = GetComponent<ScreenManager>();
		menuEventSystem.enabled = true;
		
		dlcContentManagerInstance = DLCContentManager.Instance;
	}
	
	/// <summary>
	/// Clears the selection and hides all action buttons, including restore, and puts the download
	/// indicator back to its icon state; unlike ResetBookInfo it leaves the frame object active and
	/// the preview sprite assigned.
	/// </summary>
	public void ResetCatalogContent(){
		currentBookInfo = null;
		downloadButton.SetActive(false);
		buyButton.SetActive(false);
		restoreButton.SetActive(false);
		printButton.SetActive(false);
		downloadSceneBundleButton.SetActive(false);
		startButton.SetActive(false);
		
		frameImage.enabled = false;
		placeToSetPages.enabled = false;
		
		downloadProgressOfButton.SetActive(false);
		downloadIconOfButton.SetActive(true);
		
		placeToSetTitle.text = string.Empty;
		placeToSetDescription.text = string.Empty;
	}
	
	public void LoadBookInfo(BookInfo infoObject){
		currentBookInfo = infoObject;
		
		// Moves the highlight frame under the selected item; passing false keeps its local
		// offsets, so it lands on the item instead of keeping its world position.
		frameImage.gameObject.transform.SetParent(infoObject.transform, false);
		frameImage.enabled = true;
		frameImage.gameObject.SetActive(true);
		
		// The existence check only logs; loading continues either way.
		if( !infoObject.isFree && !Singleton<BooksCollection>.Instance.IsItemExist(currentBookInfo.bookID, !infoObject.isPage))
		{
			Debug.Log("Error: Item does not exist");
		}
		
		placeToSetTitle.GetComponent<I2.Loc.Localize>().SetTerm(infoObject.productTitleID);
		placeToSetDescription.GetComponent<I2.Loc.Localize>().SetTerm(infoObject.productDescriptionID);
		bookTitleInPasswordWindow.GetComponent<I2.Loc.Localize>().SetTerm(infoObject.productTitleID);
		
		if(infoObject.previewImage){
			placeToSetPages.sprite = infoObject.previewImage;
			// The preview is sized to the sprite's rect in pixels, e.g. a 300x400 sprite gives a
			// 300x400 sizeDelta.
			placeToSetPages.rectTransform.sizeDelta = 
				new Vector2(placeToSetPages.sprite.rect.width, placeToSetPages.sprite.rect.height);
			placeToSetPages.enabled = true;
		}else{
			placeToSetPages.enabled = false;
		}
		
		isFreeCurrentBook = infoObject.isFree;
		
		// Button priority: an activated book shows only print; otherwise a free book shows
		// download; otherwise buy and restore appear only if KeysController asks for them, and the
		// price is fetched.
		if(Singleton<BooksCollection>.Instance.IsItemActivated(currentBookInfo.bookID)){
			downloadButton.SetActive(false);
			buyButton.SetActive(false);
			printButton.SetActive(true);
			
		}else if(isFreeCurrentBook){
			downloadButton.SetActive(true);
			buyButton.SetActive(false);
			printButton.SetActive(false);
		}else{
			downloadButton.SetActive(false);
			
			if(Singleton<KeysController>.Instance.IsNeedBuyButton()){
				restoreButton.SetActive(true);
				buyButton.SetActive(true);
			}
			printButton.SetActive(false);
			
			m_Purchaser.LoadPrice(currentBookInfo.buyIAPid);
		}
		
		// These checks run after the choice above and override it: an empty downloadURL or buyURL
		// hides that button even if it was just shown.
		if(currentBookInfo.downloadURL.Length == 0)
		{
			downloadButton.SetActive(false);
		}
		if(currentBookInfo.buyURL.Length == 0)
		{
			buyButton.SetActive(false);
		}
		
		if(infoObject.isNeedDownload)
		{
			// Points DLCContentManager at this book's bundles before the download queries below,
			// the same order Update and DownloadSceneBundle follow.
			dlcContentManagerInstance.CurrentBundlesToLoad = currentBookInfo.bundlesToLoadParametres;
			if(dlcContentManagerInstance.IsAllBundlesDownloaded())
			{
				startButton.SetActive(true);
				downloadSceneBundleButton.SetActive(false);
			}
			else
			{
				startButton.SetActive(false);
				downloadSceneBundleButton.SetActive(true);
				
				// A download running for this book, or the foreign-bundle case, shows progress in
				// place of the download icon.
				if(dlcContentManagerInstance.IsOneOfBundlesDownloading(currentBookInfo.bookID) ||
				   dlcContentManagerInstance.IsDownloadingOnlyForeignBundle(currentBookInfo.bookID))
				{
					downloadProgressOfButton.SetActive(true);
					downloadIconOfButton.SetActive(false);
					errorDownloadBook.SetActive(false);
				}
				else
				{
					downloadProgressOfButton.SetActive(false);
					downloadIconOfButton.SetActive(true);
					
					// Without a loaded asset bundle manifest the download button is disabled and
					// the error shown.
					if(AssetBundleManager.AssetBundleManifestObject == null)
					{
						downloadSceneBundleButton.GetComponent<Button>().interactable = false;
						errorDownloadBook.SetActive(true);
					}
					else
					{
						downloadSceneBundleButton.GetComponent<Button>().interactable = true;
						errorDownloadBook.SetActive(false);
					}
				}
			}
		}
		else
		{
			// Books that need no download can start at once.
			startButton.SetActive(true);
			downloadSceneBundleButton.SetActive(false);
		}
	}
	
	public void DownloadSceneBundle()
	{
		dlcContentManagerInstance.CurrentBundlesToLoad = currentBookInfo.bundlesToLoadParametres;
		
		// Nothing happens if every bundle is already downloading, so repeated taps start no second
		// download.
		if(!dlcContentManagerInstance.IsAllBundlesDownloading())
		{
			bool isEnough = Singleton<DLCInitialization>.Instance.IsEnoughSpaceForBundle(currentBookInfo.bundlesToLoadParametres);
			
			if(isEnough == false)
			{
				//Error message "Not enough Space"
				string eventType = "DLC Space Error";
				Dictionary<string, object> eventValuesDict = new Dictionary<string, object>();
				eventValuesDict.Add("Book ID", currentBookInfo.bookID);
				Analytics.CustomEvent(eventType, eventValuesDict);
				
				// Stopping the previous routine restarts the full 3-second message instead of
				// letting an older routine hide it early.
				if(freeSpaceErrorRoutine != null)
					StopCoroutine(freeSpaceErrorRoutine);
				freeSpaceErrorRoutine = StartCoroutine(ShowFreeSpaceError());
				return;
			}
			
			dlcContentManagerInstance.DownloadNewBundles(currentBookInfo.bookID);
			
			// The progress indicator switches on at once; Update keeps it in sync after that.
			downloadProgressOfButton.SetActive(true);
			downloadIconOfButton.SetActive(false);
		}
	}
	
	private IEnumerator ShowFreeSpaceError()
	{
		errorFreeSpace.SetActive(true);
		yield return new WaitForSeconds(3f);
		errorFreeSpace.SetActive(false);
	}
	
	/// <summary>
	/// Clears selection, frame, texts and preview and hides start; download, buy and print buttons
	/// keep their current state.
	/// </summary>
	public void ResetBookInfo(){		
		currentBookInfo = null;
		
		frameImage.enabled = false;
		frameImage.gameObject.SetActive(false);
		
		placeToSetTitle.text = string.Empty;
		placeToSetDescription.text = string.Empty;
		
		placeToSetPages.sprite = null;
		placeToSetPages.enabled = false;
		
		startButton.SetActive(false);

		
		isFreeCurrentBook = false;
	}
	
	public void StartBook(){
		// Unlocked when the book is activated, free, or KeysController needs no code; otherwise
		// the password panel opens. If passwordAnimator or screenManagerScr is missing, a locked
		// book does nothing.
		if(Singleton<BooksCollection>.Instance.IsItemActivated(currentBookInfo.bookID) || 
		   isFreeCurrentBook || !Singleton<KeysController>.Instance.IsNeedAskCode()){
			//UN LOCKED
			screenManagerScr.OpenPanel(loadingAnimator);
		}else{
			//LOCKED
			if(passwordAnimator && screenManagerScr){
				passwordTitle.SetTerm(string.Empty);
				errorLabel.SetTerm(string.Empty);
				
				inputLabel.text = string.Empty;
				
				// The form's code length comes from the collection's codeCount for this book.
				passwordForm.SetCodeLenght(Singleton<BooksCollection>.Instance.GetBookInfo(currentBookInfo.bookID).codeCount);
				
				screenManagerScr.OpenPanel(passwordAnimator);
			}
		}
	}
	
	public void LoadCurrentBook(){
		string eventType = "Start Book";
		Dictionary<string, object> eventValuesDict = new Dictionary<string, object>();
		eventValuesDict.Add("Book Name", currentBookInfo.bookID);
		Analytics.CustomEvent(eventType, eventValuesDict);
		
		// A non-empty prefabsBundleName means the book is loaded from downloaded bundles by
		// DLCContentManager; otherwise bookID is used as a scene name and loaded asynchronously.
		if(currentBookInfo.bundlesToLoadParametres.prefabsBundleName.Length > 0)
		{
			dlcContentManagerInstance.LoadDownloadedScene(
				currentBookInfo.bundlesToLoadParametres, 
				currentBookInfo.bookID);
		}
		else
		{
			// This extra event fires only when that free page starts while no items in the
			// collection are activated.
			if(currentBookInfo.bookID == "mb_coloring_FreePage" &&
			   Singleton<BooksCollection>.Instance.CountActivatedItems() == 0)
			{
				string firstStartEventType = "First Start Free";
				
				eventValuesDict = new Dictionary<string, object>();
				eventValuesDict.Add("Book Name", currentBookInfo.bookID);
				Analytics.CustomEvent(firstStartEventType, eventValuesDict);
			}
			
			
			Application.LoadLevelAsync(currentBookInfo.bookID);

		}
	}
	
	//button callback function!
	public void UnblockBook(){
		// Input is frozen while the key check runs; CheckActivationAfterQuery, passed as the
		// callback, enables it again.
		passwordTitle.SetTerm("cmn_CheckProgress");
		errorLabel.SetTerm(string.Empty);
		
		if(menuEventSystem){
			menuEventSystem.enabled = false;
		}
		
		Singleton<KeysController>.Instance.CheckMD5InputKey(currentBookInfo.bookID,CheckActivationAfterQuery);
	}
	
	public void OpenURL(bool aIsFree){
		
		string eventType = "Download book";
		Dictionary<string, object> eventValuesDict = new Dictionary<string, object>();
		eventValuesDict.Add("Book ID", currentBookInfo.bookID);
		Analytics.CustomEvent(eventType, eventValuesDict);
		
		// Free books open downloadURL; paid books get a link only when activated, otherwise only
		// the analytics event is sent.
		if(aIsFree){
			Application.OpenURL(currentBookInfo.downloadURL);
			
		}else if(Singleton<BooksCollection>.Instance.IsItemActivated(currentBookInfo.bookID)){
			Singleton<BooksCollection>.Instance.OpenDownloadLink(currentBookInfo.bookID);
		}
	}
	
	public void CheckKids(){
		// Resets the year form to its question state before the check panel opens.
		inputYearLabel.text = string.Empty;
		checkObject.SetActive(true);
		resultObject.SetActive(false);
		
		screenManagerScr.OpenPanel(kidsCheckAnimator);
	}
	
	public void BuyBook(){
		int answerValue = 0;
		// Parses yearLabel's text; on failure answerValue stays 0 and takes the wrong-answer
		// branch. Only 1917 to 2000 inclusive pass, e.g. 1990 goes on to purchase while 2005 shows
		// the result object.
		int.TryParse(yearLabel.text, out answerValue);
		Analytics.SetUserBirthYear(answerValue);
		
		if(answerValue < 2001 && answerValue > 1916){
			//secondPart
			screenManagerScr.OpenPanel(catalogAnimator);
			
			// bookIDToBuy is set before BuyProductID starts the purchase.
			m_Purchaser.bookIDToBuy = currentBookInfo.bookID;
			m_Purchaser.BuyProductID(currentBookInfo.buyIAPid);
			
		}else{
			//wrongAnswer
			checkObject.SetActive(false);
			resultObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Runs after the key check: the title is reset and input re-enabled in every case, and the
	/// loading panel opens only if the book is now activated.
	/// </summary>
	public void CheckActivationAfterQuery(){
		passwordTitle.SetTerm(passwordTitleMsgID);
		
		if(menuEventSystem){
			menuEventSystem.enabled = true;
		}
		
		if(Singleton<BooksCollection>.Instance.IsItemActivated(currentBookInfo.bookID))
		{
			passwordTitle.SetTerm("cmn_LoadingProgress");
			screenManagerScr.OpenPanel(loadingAnimator);
		}
		
		Debug.Log("CallBack");
	}
	
	public void DownloadBook(){
	}
	
	void Update(){
		// Escape quits the application on any frame, whatever panel is open.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		
		// The Unity object check is false for a missing or destroyed BookInfo. While a
		// bundle-based book is selected, each frame re-points the DLC manager and syncs the
		// buttons; the activeSelf guards skip SetActive calls when the state already matches.
		if(currentBookInfo && currentBookInfo.bundlesToLoadParametres.prefabsBundleName.Length > 0)
		{
			dlcContentManagerInstance.CurrentBundlesToLoad = currentBookInfo.bundlesToLoadParametres;
			if(dlcContentManagerInstance.IsAllBundlesDownloaded())
			{
				// Once everything is downloaded, start replaces the download button.
				if(!startButton.activeSelf)
				{
					startButton.SetActive(true);
					downloadSceneBundleButton.SetActive(false);
					
					downloadProgressOfButton.SetActive(false);

					errorDownloadBook.SetActive(false);
				}
			}
			else
			{
				if(dlcContentManagerInstance.IsOneOfBundlesDownloading(currentBookInfo.bookID) ||
				   dlcContentManagerInstance.IsDownloadingOnlyForeignBundle(currentBookInfo.bookID))
				{
					// Download running: progress shown, icon and error hidden.
					if(!downloadProgressOfButton.activeSelf || 
					   downloadIconOfButton.activeSelf || errorDownloadBook.activeSelf)
					{
						downloadProgressOfButton.SetActive(true);
						downloadIconOfButton.SetActive(false);
						downloadSceneBundleButton.GetComponent<Button>().interactable = true;
						errorDownloadBook.SetActive(false);
					}
				}
				else if(!dlcContentManagerInstance.IsAllBundlesDownloaded())
				{
					// Neither downloading nor downloaded: the download button returns to its idle
					// icon state.
					startButton.SetActive(false);
					downloadSceneBundleButton.SetActive(true);
					downloadProgressOfButton.SetActive(false);
					downloadIconOfButton.SetActive(true);
					downloadSceneBundleButton.GetComponent<Button>().interactable = true;
				}
				
				// Manifest availability then sets the button's interactable flag and the error
				// label, changing them only when they differ from the wanted state.
				if(AssetBundleManager.AssetBundleManifestObject != null)
				{
					if((!downloadSceneBundleButton.GetComponent<Button>().interactable &&
					    !downloadProgressOfButton.activeSelf) ||
					   errorDownloadBook.activeSelf)
					{
						downloadSceneBundleButton.GetComponent<Button>().interactable = true;
						errorDownloadBook.SetActive(false);
					}
				}
				else
				{
					if((downloadSceneBundleButton.GetComponent<Button>().interactable &&
					    !downloadProgressOfButton.activeSelf) ||
					   !errorDownloadBook.activeSelf)
					{
						downloadSceneBundleButton.GetComponent<Button>().interactable = false;
						errorDownloadBook.SetActive(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Recomputes the purchase buttons only for a non-empty bookID; unlike LoadBookInfo, the paid
	/// case shows buy without consulting KeysController or buyURL and leaves restore unchanged.
	/// </summary>
	public void UpdateControlState(){
		if(currentBookInfo.bookID.Length > 0){
			if(Singleton<BooksCollection>.Instance.IsItemActivated(currentBookInfo.bookID)){
				downloadButton.SetActive(false);
				buyButton.SetActive(false);
				printButton.SetActive(true);
				
			}else if(isFreeCurrentBook){
				downloadButton.SetActive(true);
				buyButton.SetActive(false);
				printButton.SetActive(false);
				
			}else{
				downloadButton.SetActive(false);
				buyButton.SetActive(true);
				printButton.SetActive(false);
			}
		}
	}
}
