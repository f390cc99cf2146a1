using UnityEngine;

/// <summary>
/// Has no behaviour. BooksManager.Update handles Escape.
/// </summary>
public class BackButtonController: MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
