/*
 * Keeps the attached particle system animating in real time while the game's time scale is near
 * zero, by stepping it manually each frame.
 */
using UnityEngine;

public class LsUnscaledParticle : MonoBehaviour {
    ParticleSystem particleSystemCache;

    void Awake() {
        this.particleSystemCache = this.gameObject.GetComponent<ParticleSystem>();
    }

    void Update(){
        if(this.particleSystemCache && Time.timeScale < 0.01f){
            // Advances by real frame time, including child systems, without restarting.
            this.particleSystemCache.Simulate(Time.unscaledDeltaTime, true, false);
        }
    }
}
