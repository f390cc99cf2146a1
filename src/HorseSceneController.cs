using UnityEngine;

/// <summary>
/// Plays this object's own AudioSource when the page is found and pauses it when the page is lost.
/// </summary>
public class HorseSceneController : BaseSceneController
{
    private AudioSource audioSource;

    [SerializeField]
    public Renderer roadRenderer;

    [SerializeField]
    public Animator horseAnimator;


    public override void OnTrackingFoundAction()
    {
        Debug.Log("OnTrackingFoundAction");
        base.OnTrackingFoundAction();
        if (!audioSource)
        {
            audioSource = GetComponent<AudioSource>();
        }
        audioSource.Play();
    }
    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        Debug.Log("OnTrackingLostAction");
        audioSource.Pause();
    }

    void Start()
    {

    }

}
