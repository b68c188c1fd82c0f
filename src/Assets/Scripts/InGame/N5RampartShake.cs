/*
 * A component whose Start is empty, so attaching it does nothing.
 */
using UnityEngine;

public class N5RampartShake : MonoBehaviour 
{
	void Start() 
	{
	}
}
