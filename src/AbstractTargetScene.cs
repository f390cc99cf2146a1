/*
 * Base contract for a scene that takes or clears a main texture and can begin or stop.
 */
using UnityEngine;

public abstract class AbstractTargetScene : MonoBehaviour
{
	public abstract void SetMainTexture(Texture tex);
    public abstract void ClearMainTexture();
    public abstract void Begin();
    public abstract void Stop();
}
