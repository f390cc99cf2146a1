/*
 * While isGo is set, swings the arrow between -60 and 60 degrees about z.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {

	void Start () {
	
	}

	public float rotateSpeed;
	public bool isGo;

	void Update () 
	{
		if (isGo) {
			GetComponent<RectTransform> ().eulerAngles = new Vector3 (0, 0, Mathf.PingPong (Time.time * rotateSpeed, 120) - 60); 
		}
	}
}
