/*
 * Runs an enumerator as a Unity coroutine that can be paused and resumed. Run steps the shared
 * enumerator, so after Pause stops it, Resume (which is just Start again) continues with the next
 * step. Whatever the paused step was waiting on is dropped.
 */
using UnityEngine;
using System.Collections;

public enum CoroutineState
{
    Running,
    Paused,
    Finished
}

public class CoroutineController
{
    readonly MonoBehaviour _owner;
    readonly IEnumerator _routine;
    Coroutine _coroutine;

    public CoroutineState state { get; private set; }

    public CoroutineController(MonoBehaviour owner, IEnumerator routine)
    {
        _owner = owner;
        _routine = routine;
    }

    public void Start()
    {
        state = CoroutineState.Running;
        _coroutine = _owner.StartCoroutine(Run());
    }

    public void Pause()
    {
        state = CoroutineState.Paused;
        _owner.StopCoroutine(_coroutine);
    }

    public void Resume()
    {
        Start();
    }

    IEnumerator Run()
    {
        while (_routine.MoveNext())
        {
            yield return _routine.Current;
        }
        state = CoroutineState.Finished;
    }
}
