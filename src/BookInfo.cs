/*
 * Inspector-set data for one catalog book: localization terms, preview, purchase and download
 * URLs, IAP id, bundle parameters and languages, read by BooksManager.LoadBookInfo.
 */
using UnityEngine;
using UnityEngine.UI;

public class BookInfo: MonoBehaviour {
	
	public string bookID;
	public Sprite previewImage = null;
	
	public string productTitleID;
	public string productDescriptionID;
	
	public bool isNeedDownload = false;
	
	public bool isFree = false;
	public bool isPage = false;
	
	public string buyURL;
	public string buyIAPid;
	public string downloadURL;
	
	public BundlesToLoadParametres bundlesToLoadParametres;
	public LanguageSupport supportedLanguages;
}
