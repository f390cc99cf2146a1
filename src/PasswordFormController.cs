using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The code form: its field takes as many characters as the book's code has.
/// </summary>
public class PasswordFormController : MonoBehaviour {
	public InputField codeField;

	public void SetCodeLenght(int codeLength){
		codeField.characterLimit = codeLength;
	}
}
