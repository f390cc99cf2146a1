/*
 * Passes tracking found and lost on to karokeObj and turns the animator on and off with them.
 * isPlay records that GazOn has started the particle system once, so it is replayed on each later
 * tracking found; ObjOn and ObjOff show or hide obj.
 */
using UnityEngine;

public class GazController : BaseSceneController
{
    public KaraokeController karokeObj;
    public GameObject obj;
    public Animator anim;
    public ParticleSystem gazObj;

    private bool isPlay;

    public override void OnTrackingFoundAction()
    {
        base.OnTrackingFoundAction();
        karokeObj.OnTrackingFound();

        anim.enabled = true;

        if (isPlay)
        {
            gazObj.Play();
        }
    }

    public override void OnTrackingLostAction()
    {
        base.OnTrackingLostAction();
        karokeObj.OnTrackingLost();

        anim.enabled = false;
    }

    public override void Update()
    {
        base.Update();

    }

    public void ObjOff()
    {
        obj.SetActive(false);
    }

    public void ObjOn()
    {
        obj.SetActive(true);
    }

    public void GazOn()
    {
        gazObj.Play();
        isPlay = true;
    }
}
