using UnityEngine;

/// <summary>
/// Plays a running sound on request and stops it.
/// </summary>
public class runScript : MonoBehaviour
{
    private AudioSource audioSource;
    public AudioClip audioClip;
    // Use this for initialization
    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Run()
    {
        audioSource.PlayOneShot(audioClip);
    }

    public void StopRun()
    {
        // Stop also cuts off one-shot clips already playing on this source.
        audioSource.Stop();
    }

}
