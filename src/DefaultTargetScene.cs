/*
 * Target scene that shows a texture by assigning it as its Renderer's material main texture;
 * clearing, beginning and stopping do nothing here.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;



using DG.Tweening;

public class DefaultTargetScene : AbstractTargetScene
{
    public override void SetMainTexture(Texture tex)
    {
        Renderer ren = GetComponent<Renderer>();
        if (ren != null)
        {
            ren.material.mainTexture = tex;
        }
        else {
            Debug.LogError("Can not find Renderer component");
        }
    }

    public override void ClearMainTexture() {
    }

    public override void Begin() {
        
    }

    public override void Stop()
    {

    }
}
