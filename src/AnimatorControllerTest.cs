/*
 * Fires the CarEnterComplete trigger on the assigned Animator when called.
 */
using UnityEngine;

public class AnimatorControllerTest : MonoBehaviour
{
	public Animator animatorToControl;

	public void OnCarEnterComplete ()
	{
		animatorToControl.SetTrigger ("CarEnterComplete");
	}
}
