/*
 * Draws an animated aiming guide of pooled dots plus an end marker, running from a start position
 * along a clamped aim direction. Its two states, DISABLE and AIMMING, are coroutines that run
 * while m_State keeps their value and then call NextState. A caller calls Aiming to capture
 * transformArrow's position and request AIMMING, and calls UpdateAimDirection to steer. Each frame
 * a sphere cast toward wall, wall_far and enemy layers decides whether the dots stop short of a
 * hit or span the full lineLength.
 */
using UnityEngine;
using System.Collections;

public class N5GuideLine : LsState<N5GuideLine.GuideState> {
    public enum GuideState {
        DISABLE = 0,
        AIMMING = 1,
        END = 2,
    }

    public Transform transformArrow;

    private GameObject endObject;

    public GameObject prefabDot;
    public GameObject prefabDotEnd;
    /// <summary>
    /// Read only in Awake to size the pools. Changing it afterward does not resize the arrays.
    /// </summary>
    public int numberOfDot = 10;
    public float lineLength = 20f;
    public float lengthBetweenDot = 1f;
    public float dotSpeedPerSecond = 5f;

    public float maxScale = 1f;
    public float minScale = 0.5f;
    private GameObject[] arrayGameObjectDot;
    private Transform[] arrayTransformDot;
    /// <summary>
    /// Each dot's current distance from startPosition along aimDirection. It grows over time and
    /// wraps back to 0.
    /// </summary>
    private float[] arrayDistanceDot;

    /// <summary>
    /// Initial spacing between dots. With the defaults, 20 / 10 gives 2 units.
    /// </summary>
    private float dotDistanceBetweein;

    private int layerMask;

    private Vector3 startPosition;
    private Vector3 aimDirection;
    public float aimAngle;

    /// <summary>
    /// Creates the dot pool once, parented to this object and hidden. Dots start flattened, but the
    /// aiming loop later overwrites their scale with a uniform size.
    /// </summary>
    void Awake() {
        arrayGameObjectDot = new GameObject[numberOfDot];
        arrayTransformDot = new Transform[numberOfDot];
        arrayDistanceDot = new float[numberOfDot];

        for (int i = 0; i < numberOfDot; i++) {
            GameObject goTemp = Instantiate(prefabDot);
            arrayGameObjectDot[i] = goTemp;
            arrayTransformDot[i] = goTemp.transform;
            arrayTransformDot[i].SetParent(transform);
            goTemp.SetActive(false);
            goTemp.transform.localScale = new Vector3(N5Config.Static.unitRadius * 0.5f, 0.1f, N5Config.Static.unitRadius * 0.5f);
        }

        endObject = Instantiate<GameObject>(prefabDotEnd);
        endObject.transform.SetParent(transform);

        dotDistanceBetweein = lineLength / numberOfDot;

        // Only colliders on these three layers can cut the guide short.
        layerMask = 1 << LayerMask.NameToLayer("wall");
        layerMask |= 1 << LayerMask.NameToLayer("wall_far");
        layerMask |= 1 << LayerMask.NameToLayer("enemy");

        // The end marker is sized to the unit's diameter, two times unitRadius.
        endObject.transform.localScale = Vector3.one * N5Config.Static.unitRadius * 2f;
    }

    /// <summary>
    /// Stops any state coroutine still running from before the object was disabled, then restarts
    /// in DISABLE so every dot is hidden again.
    /// </summary>
    void OnEnable() {
        StopAllCoroutines();

        Goto(GuideState.DISABLE);
    }

	// Update is called once per frame
	void Update () {
        
	}

    /// <summary>
    /// The start point is captured once here. Moving transformArrow later does not move the line
    /// until Aiming is called again.
    /// </summary>
    public void Aiming() {
        startPosition = transformArrow.position;

        SetNextState(GuideState.AIMMING);
    }

    /// <summary>
    /// The angle is clamped to plus or minus maxGuideAngle and measured from +Z toward +X. For
    /// example, 45 degrees gives tan = 1, so (1,0,1) normalizes to about (0.707,0,0.707).
    /// </summary>
    public void UpdateAimDirection(float inDegree) {
        float curAngle = N5Config.Static.maxGuideAngle;
        if (inDegree > curAngle) {
            inDegree = curAngle;
        } else if (inDegree < -curAngle) {
            inDegree = -curAngle;
        }

        float tanVal = Mathf.Tan(Mathf.Deg2Rad * inDegree);
        aimDirection = new Vector3(tanVal, 0, 1);
        aimDirection = aimDirection.normalized;
    }

    public Vector3 GetCurrentAimDirection() {
        return aimDirection;
    }

    /// <summary>
    /// Hides every dot and the end marker, then idles until the state changes.
    /// </summary>
    private IEnumerator DISABLE_STATE() {
        for (int i = 0; i < arrayTransformDot.Length; i++) {
            arrayGameObjectDot[i].gameObject.SetActive(false);
        }

        endObject.SetActive(false);
        
        while (m_State == GuideState.DISABLE) {
            yield return null;
        }

        NextState();
    }

    /// <summary>
    /// Dots are re-spaced from 0 on every entry, so the animation restarts each time aiming begins.
    /// </summary>
    private IEnumerator AIMMING_STATE() {
        for (int i = 0; i < numberOfDot; i++ ) {
            arrayTransformDot[i].gameObject.SetActive(true);
            arrayDistanceDot[i] = i * dotDistanceBetweein;
        }

        endObject.SetActive(true);

        RaycastHit hit;
        float raySize = N5Config.Static.unitRadius;

        while (m_State == GuideState.AIMMING) { 
            // A sphere of the unit's radius is used instead of a thin ray, so the guide stops
            // where a unit-sized body would touch a collider.
            bool rayCastResult = Physics.SphereCast(startPosition, raySize, aimDirection, out hit, lineLength, layerMask);

            if (rayCastResult) {
                // The marker sits one radius out along the hit normal, roughly where the sphere's
                // center is at contact.
                Vector3 reflectHitPos = hit.point + hit.normal * raySize;

                Vector3 reflectDir = Vector3.Reflect(aimDirection, hit.normal);
                float distFromStartToHit = lineLength - hit.distance;
                // This works out to hit.distance - 1.5 * radius. For example, lineLength 20, hit
                // at 8 and radius 0.5 give 7.25, so only dots closer than 7.25 are drawn.
                float distFromHitToReflectEnd = lineLength - distFromStartToHit - raySize * 1.5f;
                
                for ( int i = 0; i < numberOfDot; i++ ) {
                    GameObject targetObj = arrayTransformDot[i].gameObject;

                    float distance = arrayDistanceDot[i];

                    // Dots under the cutoff stay on the straight line from the start. Dots past it
                    // are hidden rather than moved.
                    if (distance < distFromHitToReflectEnd) {
                        if ( false == targetObj.activeSelf ) {
                            targetObj.SetActive(true);
                        }
                        arrayTransformDot[i].position = startPosition + arrayDistanceDot[i] * aimDirection;
                        continue;
                    } else {
                        if ( targetObj.activeSelf ) {
                            targetObj.SetActive(false);
                        }
                    }
                }

                endObject.transform.position = reflectHitPos;
            } else {
                for ( int i = 0; i < numberOfDot; i++ ) {
                    Vector3 targetPos = startPosition + arrayDistanceDot[i] * aimDirection;

                    arrayTransformDot[i].position = targetPos;

                    if ( false == arrayGameObjectDot[i].activeSelf ) {
                        arrayGameObjectDot[i].SetActive(true);
                    }
                }
                
                endObject.transform.position = startPosition + aimDirection * lineLength;
            }
            
            for (int i = 0; i < numberOfDot; i++) {
                // Dots shrink linearly from maxScale at the start to minScale at lineLength. With
                // the defaults, a dot at distance 10 gets scale 0.75.
                arrayTransformDot[i].localScale = Vector3.one * Mathf.Lerp( maxScale, minScale, arrayDistanceDot[i] / lineLength );

                arrayDistanceDot[i] += dotSpeedPerSecond * Time.deltaTime;

                // A dot moves at dotSpeedPerSecond and wraps to the start once it passes
                // lineLength. At 5 units per second over 20 units, one loop takes 4 seconds.
                if (arrayDistanceDot[i] > lineLength) {
                    arrayDistanceDot[i] = 0;
                }
            }
            
            yield return null;
        }

        NextState();
    }
}
