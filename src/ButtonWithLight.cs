/*
 * A Button that shows objectToShow while pressed or hovered, but only when interactable; leaving
 * the button hides it regardless.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[System.Serializable]
public class ButtonWithLight : UnityEngine.UI.Button {
	
	public GameObject objectToShow;

	public override void OnPointerDown (PointerEventData eventData){
		base.OnPointerDown (eventData);
		if(interactable){
			objectToShow.SetActive(true);
		}
	}

	public override void OnPointerEnter (PointerEventData eventData){
		base.OnPointerEnter (eventData);
		if(interactable){
			objectToShow.SetActive(true);
		}
	}
	
	public override void OnPointerExit (PointerEventData eventData){
		base.OnPointerExit (eventData);
		// Unconditional, so a highlight shown before interactable turned off is still cleared.
		objectToShow.SetActive(false);
	}
}
