using UnityEngine;

/// <summary>
/// Keeps one menu panel open at a time: opening a panel closes the one that was open.
/// </summary>
public class ScreenManager : MonoBehaviour {
	public Animator initiallyOpen;

	private Animator openPanel;

	void Start(){
		if(initiallyOpen){
			OpenPanel(initiallyOpen);
		}
	}

	public void OpenPanel(Animator panel){
		if(openPanel == panel){
			return;
		}
		if(openPanel){
			openPanel.SetBool("Open", false);
			openPanel.gameObject.SetActive(false);
		}
		openPanel = panel;
		openPanel.gameObject.SetActive(true);
		openPanel.SetBool("Open", true);
	}
}
