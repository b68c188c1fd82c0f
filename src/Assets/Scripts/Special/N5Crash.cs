/*
 * Awake saves each piece's local pose. Crash restores those poses and flings every piece with
 * random upward speed and spin plus the impact vector. Update returns the object to the pool after
 * a second.
 */
using UnityEngine;

public class N5Crash : MonoBehaviour
{
	public Rigidbody[] arrayRigidBody;
    private Quaternion[] arrayOriginLocalRotate;
    private Vector3[] arrayOriginLocalPosition;
    private float elapsedTime;

    void Awake()
    {
        arrayOriginLocalPosition = new Vector3[arrayRigidBody.Length];
        arrayOriginLocalRotate = new Quaternion[arrayRigidBody.Length];

        for (int i = 0; i < arrayRigidBody.Length; i++)
        {
            arrayOriginLocalPosition[i] = arrayRigidBody[i].transform.localPosition;
            arrayOriginLocalRotate[i] = arrayRigidBody[i].transform.localRotation;
        }
    }

    void OnEnable()
    {
    }

    void Update()
    {
        elapsedTime += Time.deltaTime;
        if (elapsedTime > 1.0f)
        {
            LsObjectPool.Static.Return(gameObject);
        }
    }

    public void Crash(Vector3 inImpactVector)
    {
        float scatterPower = 5;
        float angularPower = 640;

        elapsedTime = 0;
        for (int i = 0; i < arrayRigidBody.Length; i++)
        {
            // Restoring the pose saved in Awake undoes the last scatter before a pooled object is
            // reused.
            arrayRigidBody[i].transform.localPosition = arrayOriginLocalPosition[i];
            arrayRigidBody[i].transform.localRotation = arrayOriginLocalRotate[i];

            // With scatterPower 5, x and z fall in ±5 and y in 10–35. An impact vector of (1,0,0)
            // then adds 5 to x.
            arrayRigidBody[i].velocity = new Vector3(Random.Range(-scatterPower, scatterPower), Random.Range(10f, 35f), Random.Range(-scatterPower, scatterPower))
                + (inImpactVector * scatterPower * 1);

            arrayRigidBody[i].angularVelocity = new Vector3(Random.Range(-angularPower, angularPower), Random.Range(-angularPower, angularPower), Random.Range(-angularPower, angularPower));
        }
    }
}
