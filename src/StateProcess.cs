using UnityEngine;
using System;

public abstract class StateProcess : MonoBehaviour
{
    protected object extra;
    protected object extra2;
    protected float startTime;
    public Type previousState;
    public abstract void Init();
    public abstract void Exit();

    public void SetExtra(System.Object obj, System.Object obj2, Type _previousState)
    {
        extra = obj;
        extra2 = obj2;
        previousState = _previousState;
    }

    public void Initialize()
    {
        startTime = Time.time;
    }
}
