using UnityEngine;

/// <summary>
/// One catalog entry: a book or a page, the length of its code, its download link and the MD5
/// hashes of its valid codes.
/// </summary>
[System.Serializable]
public class CollectionItem {
	public string id;
	public bool isBook = true;
	public int codeCount = 8;
	public string downloadLink;
	public string[] codeHashes = new string[0];
}

/// <summary>
/// The catalog's entries, and which of them are activated (kept through SPlayerPrefs).
/// </summary>
public class BooksCollection : Singleton<BooksCollection> {
	public CollectionItem[] items = new CollectionItem[0];

	private const string activatedKeyPrefix = "activated_";

	public bool IsItemExist(string id, bool isBook){
		return System.Array.Exists(items, item => item.id == id && item.isBook == isBook);
	}

	public CollectionItem GetBookInfo(string id){
		return System.Array.Find(items, item => item.id == id);
	}

	public bool IsItemActivated(string id){
		return SPlayerPrefs.GetString(activatedKeyPrefix + id) == id;
	}

	public void ActivateItem(string id){
		SPlayerPrefs.SetString(activatedKeyPrefix + id, id);
	}

	public int CountActivatedItems(){
		return System.Array.FindAll(items, item => IsItemActivated(item.id)).Length;
	}

	public void OpenDownloadLink(string id){
		CollectionItem item = GetBookInfo(id);
		if(item != null && !string.IsNullOrEmpty(item.downloadLink)){
			Application.OpenURL(item.downloadLink);
		}
	}
}
