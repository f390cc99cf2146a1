/*
 * Sets objScript.isBallEnter to true when an object named "ball" enters this trigger collider.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public class OnTriggerIn : MonoBehaviour
{
	public RaccoonController objScript;
	public void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.name == "ball")
		{
			Debug.Log("boom");
			objScript.isBallEnter = true;
		}
	}
}
