/*
 * A target scene that puts one texture on every material in colBockMaterials; Begin and Stop do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class RalsaroTargetScene : AbstractTargetScene
{
	public Material[] colBockMaterials;

	[HideInInspector]
	public Texture currentTexture;

	public override void SetMainTexture(Texture tex)
	{
		currentTexture = tex;
		foreach (var material in colBockMaterials)
		{
			// Sets the texture on the shared material assets, so every renderer that uses them
			// changes too.
			material.mainTexture = currentTexture;
		}
	}

	public override void ClearMainTexture()
	{
		currentTexture = null;
		foreach (var material in colBockMaterials)
		{
			material.mainTexture = null;
		}
		// Lets a texture that nothing else references be unloaded.
		Resources.UnloadUnusedAssets();
	}

	public override void Begin()
	{
	}

    public override void Stop()
    {
    }
}
