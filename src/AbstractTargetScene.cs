using UnityEngine;

/// <summary>
/// Contract for a recognised target's scene: colouring texture control and start/stop hooks.
/// </summary>
public abstract class AbstractTargetScene : MonoBehaviour
{
	public abstract void SetMainTexture(Texture tex);
    public abstract void ClearMainTexture();
    public abstract void Begin();
    public abstract void Stop();
}
