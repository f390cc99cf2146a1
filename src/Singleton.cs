using UnityEngine;
/// <summary>
/// Keeps the first instance of T. Any later copy destroys its own GameObject in Awake.
/// </summary>
public abstract class Singleton<T>: MonoBehaviour where T: MonoBehaviour
{
	protected Singleton() { }
		
	public static T Instance {
		get;
		private set;
	}
	
	// Awake is called when the script instance is being loaded.
	private void Awake() {
		if(Instance != null){
			GameObject.DestroyImmediate( this.gameObject );
		}else{
			// Set in Awake so other scripts can read Instance from their Start.
			Singleton<T>.Instance = this.GetComponent<T>();
		}
	}
}
