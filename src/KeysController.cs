using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Checks a book's unlock code: the MD5 of the typed code must match one of the entry's code hashes.
/// </summary>
public class KeysController : Singleton<KeysController> {
	/// <summary>
	/// Set by ForceUpdate from the server's app info; where codes are checked, the buy buttons are
	/// not offered.
	/// </summary>
	public bool isNeedCheckCodeByCountry = false;

	private const string wrongCodeMsgID = "cmn_WrongCode";

	public void CheckMD5InputKey(string bookID, Action done){
		string code = Singleton<BooksManager>.Instance.inputLabel.text.Trim();
		CollectionItem item = Singleton<BooksCollection>.Instance.GetBookInfo(bookID);

		if(item != null && code.Length > 0 && Array.IndexOf(item.codeHashes, GetMD5(code)) >= 0){
			Singleton<BooksCollection>.Instance.ActivateItem(bookID);
		}else{
			Singleton<BooksManager>.Instance.errorLabel.SetTerm(wrongCodeMsgID);
		}
		done();
	}

	private static string GetMD5(string text){
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
	}

	/// <summary>
	/// A paid book always asks for its code until it is activated.
	/// </summary>
	public bool IsNeedAskCode(){
		return true;
	}

	public bool IsNeedBuyButton(){
		return !isNeedCheckCodeByCountry;
	}
}
