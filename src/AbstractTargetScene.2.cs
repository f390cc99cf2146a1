using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;


using SimpleFrame;
using SimpleFrame.Scene;
using BaseApp;
using BaseApp.BaseAssets;

using DG.Tweening;

abstract public class AbstractTargetScene : MonoBehaviour
{
    /// <summary>
    /// Receives the captured page texture for display in the scene.
    /// </summary>
    abstract public void SetMainTexture(Texture tex);

    abstract public void ClearMainTexture();

    abstract public void Begin();

    abstract public void Stop();
}
