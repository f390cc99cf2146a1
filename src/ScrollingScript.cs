using System.Linq;
using UnityEngine;

/// <summary>
/// Moves this object every frame and, with looping on, moves the leftmost child past the rightmost
/// once it goes off screen.
/// </summary>
public class ScrollingScript : MonoBehaviour
{
    public Vector2 speed = new Vector2(10, 10);
    public Vector2 direction = new Vector2(-1, 0);

    public bool isLinkedToCamera = false;
    public bool isLooping = false;


    
    /// <summary>
    /// Kept sorted left to right; recycling depends on that order.
    /// </summary>
    private System.Collections.Generic.List<Transform> backgroundPart;

    // Use this for initialization
    void Start()
    {
        // For infinite background only
        if (isLooping)
        {
            // Get all the children
            backgroundPart = new System.Collections.Generic.List<Transform>();
            // Children without a Renderer are skipped, since the visibility test and width below
            // need one.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);

                // Add only the visible children
                if (child.GetComponent<Renderer>() != null)
                {
                    backgroundPart.Add(child);
                }
            }
            // Sort by position.
            // Note: Get the children from left to right.
            // We would need to add a few conditions to handle
            // all the possible scrolling directions.
            backgroundPart = backgroundPart.OrderBy(
              t => t.position.x).ToList();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Movement
        Vector3 movement = new Vector3(
          speed.x * direction.x,
          speed.y * direction.y,
          0);

        // Scaling by frame time makes speed units per second, independent of frame rate.
        movement *= Time.deltaTime;
        transform.Translate(movement);

        // Move the camera
        if (isLinkedToCamera)
        {
            // Moving the camera by the same amount keeps this layer fixed on screen while other
            // layers scroll past.
            Camera.main.transform.Translate(movement);
        }

        // Loop
        if (isLooping)
        {
            // Get the first object.
            // The list is ordered from left (x position) to right.
            Transform firstChild = backgroundPart.FirstOrDefault();

            // With no rendered children the list is empty and no recycling happens.
            if (firstChild != null)
            {
                // Check if the child is already (partly) before the camera.
                // We test the position first because the IsVisibleFrom
                // method is a bit heavier to execute.
                if (firstChild.position.x < Camera.main.transform.position.x)
                {
                    // If the child is already on the left of the camera,
                    // we test if it's completely outside and needs to be
                    // recycled.
                    if (!firstChild.GetComponent<Renderer>().isVisible)
                    {
                        // Get the last child position.
                        Transform lastChild = backgroundPart.LastOrDefault();

                        // The new position uses the last child's world-space bounds width; pieces
                        // of unequal width or offset pivots leave gaps or overlaps.
                        Vector3 lastPosition = lastChild.transform.position;
                        Vector3 lastSize = (lastChild.GetComponent<Renderer>().bounds.max - lastChild.GetComponent<Renderer>().bounds.min);

                        // Set the position of the recyled one to be AFTER
                        // the last child.
                        // Note: Only works for horizontal scrolling currently.

                        firstChild.position = new Vector3(lastPosition.x + lastSize.x, firstChild.position.y, firstChild.position.z);

                        // Set the recycled child to the last position
                        // of the backgroundPart list.
                        backgroundPart.Remove(firstChild);
                        // Moving it to the end keeps the list ordered left to right for the next
                        // frame.
                        backgroundPart.Add(firstChild);
                    }
                }
            }
        }
    }
}
