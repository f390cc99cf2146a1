using UnityEngine;

/// <summary>
/// Sets up the material that CameraImageAccess's camera draws the page with: the camera image, the
/// page-to-texture matrix and the colour gains.
/// </summary>
public class RTTSetUp : MonoBehaviour {
	public Material material;

	private Texture2D texture;

	public void SetTexture(Texture2D tex){
		texture = tex;
		material.SetTexture("_MainTex", tex);
	}

	public void SetTextureFromRender(RenderTexture tex){
		material.SetTexture("_MainTex", tex);
	}

	public void ResetTextureFromRender(){
		material.SetTexture("_MainTex", texture);
	}

	public void SetMatrix(Matrix4x4 matrix){
		material.SetMatrix("_Matrix", matrix);
	}

	public void SetColorsMod(Vector4 colorsMod){
		material.SetVector("_ColorsMod", colorsMod);
	}
}
