/*
 * Plays a one-shot particle and sound effect each time the object is enabled, then after
 * effectLength seconds either hands it back to ObjectPool.instance or destroys it.
 */
using UnityEngine;
using System.Collections;

public class PooledEffect : MonoBehaviour {
	public ParticleEmitter[] emitters;
	public AudioSource audioSource;
	public float effectLength = 1.5f;
	
	public bool poolAfterComplete = true;
	
	void OnEnable(){
		StartEffect();
		if(audioSource != null)	audioSource.Play();
		
	}
	
	public virtual void StartEffect(){
		foreach(ParticleEmitter emitter in emitters)
			emitter.Emit();
		
		// Stopping the coroutine by name before starting it restarts the timer, so a repeated
		// start leaves only one completion pending.
		StopCoroutine("WaitForCompletion");
		StartCoroutine("WaitForCompletion");
		
	}
	
	public IEnumerator WaitForCompletion(){
		yield return new WaitForSeconds(effectLength);
		ResetEffect();
	}
	
	public virtual void ResetEffect(){
		if (poolAfterComplete)
		{
			// Particles are cleared before pooling so none are still showing when the object is
			// reused.
			foreach(ParticleEmitter emitter in emitters)
				emitter.ClearParticles();
			
			ObjectPool.instance.PoolObject(gameObject);
		}
		else
		{
			GameObject.Destroy(gameObject);
		}
	}
	
	
	
}
