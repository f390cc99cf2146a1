/*
 * Switches between two help steps; currentState records which is shown (0 none, 1 first, 2 second)
 * and each show or hide call returns early when that state is already current. Start shows the
 * first step, and ActivateCurrentHelp reapplies the stored state. SetHelpState shows or hides the
 * whole help object apart from the steps.
 */
using UnityEngine;

public class HelpController : Singleton<HelpController> {
	
	public GameObject helpObject;
	public GameObject firstStep;
	public GameObject secondStep;
	
	/// <summary>
	/// Starts at -1, so the first ShowFirstStep call from Start is not skipped.
	/// </summary>
	private int currentState = -1;
	
	// Use this for initialization
	void Start () {
		ShowFirstStep();
	}
	
	public void HideHelp(){
		if(currentState != 0){
			currentState = 0;
			
			if(firstStep){
				firstStep.SetActive (false);
			}
			
			if (secondStep){
				secondStep.SetActive (false);
			}
		}
	}
	
	public void ShowFirstStep(bool isPriority = false){
		if(currentState != 1){
			currentState = 1;
			
			if(firstStep){
				firstStep.SetActive(true);
			}
			
			if (secondStep){
				secondStep.SetActive (false);
			}
		}
	}
	
	public void ShowSecondStep(){
		if(currentState != 2){
			currentState = 2;
			
			if(firstStep){
				firstStep.SetActive(false);
			}
			
			if (secondStep){
				secondStep.SetActive (true);
			}
		}
	}
	
	public void SetHelpState(bool aNewState){
		helpObject.SetActive(aNewState);
	}
	
	public void ActivateCurrentHelp()
	{
		// The state is cleared first, so the step is applied again even though it is current.
		int state = currentState;
		currentState = -1;
		switch (state){
		case 0:
			HideHelp();
			break;
		case 1:
			ShowFirstStep();
			break;
		case 2:
			ShowSecondStep();
			break;
		}
	}
	
}
