/// <summary>
/// Plays a short particle burst: Play activates the object and enters ACTIVE, whose coroutine
/// clears and restarts the particle system, waits duration seconds (0.35 by default), then stops it
/// and deactivates the object again.
/// </summary>
public class N5UnitEletricBolt : N5Unit<N5UnitEletricBolt.STATE> {
    public enum STATE {
        IDLE = 0,
        ACTIVE,
        END,
    }
    //
    public      float                               duration    = 0.35f;
    //
    public  void    Play() {
        base.gameObject.SetActive(true);
        //
        base.SetNextState(STATE.ACTIVE);
        base.NextState();
    }
    //
    protected   System.Collections.IEnumerator      ACTIVE_STATE() {
        //
        UnityEngine.ParticleSystem              particle;
        //
        particle        = base.gameObject.GetComponent<UnityEngine.ParticleSystem>();
        //
        particle.Clear(true);
        particle.Play(true);
        //
        yield return new UnityEngine.WaitForSeconds(duration);
        //
        particle.Stop();
        //
        base.gameObject.SetActive(false);
    }
}
