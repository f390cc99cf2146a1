/// <summary>
/// Three choices: universal, male, female; eUniversal is zero, so it is the default.
/// </summary>
public enum GenderType {
	eUniversal,
	eMale,
	eFemale
}
