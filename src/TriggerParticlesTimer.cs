using UnityEngine;

/// <summary>
/// While shot is set, fires its particle systems every interval seconds; clearing it stops them.
/// </summary>
public class TriggerParticlesTimer : MonoBehaviour {
	public bool shot = false;
	public float interval = 1f;
	public ParticleSystem[] particles;

	private float timer = 0f;
	private bool wasShot = false;

	void Update () {
		if(shot){
			timer -= Time.deltaTime;
			if(timer <= 0f){
				timer = interval;
				foreach(ParticleSystem p in particles){
					p.Play();
				}
			}
		}else if(wasShot){
			timer = 0f;
			foreach(ParticleSystem p in particles){
				p.Stop();
			}
		}
		wasShot = shot;
	}
}
