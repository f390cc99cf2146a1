/*
 * Flags a goal on the linked HockeyController when an object named "ball" enters this trigger.
 */
using UnityEngine;

public class TriggerGoal : MonoBehaviour
{

    public HockeyController bearScript;

    public void OnTriggerEnter(Collider col)
    {
        if(col.gameObject.name == "ball")
        {
            bearScript.isGoal = true;
        }
    }

}
