/*
 * Forwards Unity's Awake and OnEnable calls to N5UnitMyBase, adding nothing.
 */
using UnityEngine;

public class N5UnitMyFoot : N5UnitMyBase
{
    public N5UnitMyFoot()
    {

    }

    private void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        base.OnEnable();
    }

}
