/*
 * When a colliding body's z-speed magnitude is below 3.25, or 3.25 × speedIncreaseRatio while the
 * speed-up event is on, one unit is added away from zero, so slow bodies move faster along z.
 */
using UnityEngine;

public class N5CollideWall : MonoBehaviour
{
    private bool speedup = false;
    private float checkValue;
    private float checkValueSpeedup;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_UNIT_SPEEDUP", this);
        checkValue = 3.25f;
        // This reads N5Config.Static in Awake, so the config must be awake first; with ratio 3 the
        // threshold is 9.75.
        checkValueSpeedup = checkValue * N5Config.Static.speedIncreaseRatio;
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    void EVENT_UNIT_SPEEDUP(bool inEnable)
    {
        speedup = inEnable;
    }

    void OnCollisionEnter(Collision inCollider)
	{
        Vector3 velocity = inCollider.rigidbody.velocity;
        if (Mathf.Abs(velocity.z) < (speedup == false ? checkValue : checkValueSpeedup))
        {
            // A z-speed of exactly zero is left unchanged.
            if (velocity.z > 0)
            {
                velocity.z += 1;
            }
            else if (velocity.z < 0)
            {
                velocity.z -= 1;
            }
            inCollider.rigidbody.velocity = velocity;
        }
	}
}
