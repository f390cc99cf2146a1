using UnityEngine;

public class ArrowController : MonoBehaviour
{
    public float rotateSpeed;
    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
        // PingPong moves between 0 and 180; minus 90 sweeps the arrow from -90 to +90 degrees.
        GetComponent<RectTransform>().transform.eulerAngles = new Vector3(0, 0, Mathf.PingPong(Time.time * rotateSpeed, 180) - 90);
    }
}
