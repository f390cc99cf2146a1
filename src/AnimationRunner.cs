/*
 * Fires a random trigger from toogleNames on the animator after a 1 or 2 second delay, but only
 * when names exist and layer 0 is in Idle.
 */
using UnityEngine;

public class AnimationRunner : MonoBehaviour {
	public Animator animator;
	
	public string[] toogleNames;
	
	private bool isAnimationStarted = true;
	
	public void RunAnimation(){
		Invoke("StartRandomAnimation",Random.Range(1,3));
	}
	
	private void StartRandomAnimation(){
		if (toogleNames.Length == 0 || 
		   !animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
			return;
		
		int index = Random.Range(0, toogleNames.Length);
		animator.SetTrigger(toogleNames[index]);
		isAnimationStarted = true;
	}
}
