/*
 * Abstract base for game states: subclasses implement Init and Exit, SetExtra stores two untyped
 * arguments and the previous state type, and Initialize records the start time.
 */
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

    public void SetExtra(System.Object _extra, System.Object _extra2, Type _previousState)
    {
        extra = _extra;
        extra2 = _extra2;
        previousState = _previousState;
    }

    public void Initialize()
    {
        startTime = Time.time;
    }
}
