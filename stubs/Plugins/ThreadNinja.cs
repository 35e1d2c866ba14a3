// Stand-in for Thread Ninja (CielaSpike): StartCoroutineAsync runs the routine as an ordinary coroutine on the main thread;
// the Ninja.JumpToUnity / Ninja.JumpBack markers become a wait of one frame.
using System.Collections;
using UnityEngine;

namespace CielaSpike
{
    public static class Ninja
    {
        public static readonly object JumpToUnity = new object();
        public static readonly object JumpBack = new object();
    }

    public class Task : IEnumerator
    {
        readonly IEnumerator routine;
        bool done;

        public Task(IEnumerator routine)
        {
            this.routine = routine;
        }

        public object Current { get; private set; }

        public bool MoveNext()
        {
            done = !routine.MoveNext();
            object yielded = done ? null : routine.Current;
            Current = yielded == Ninja.JumpToUnity || yielded == Ninja.JumpBack ? null : yielded;
            return !done;
        }

        public void Reset()
        {
        }

        public IEnumerator Wait()
        {
            while (!done)
            {
                yield return null;
            }
        }
    }

    public static class ThreadNinjaMonoBehaviourExtensions
    {
        public static Coroutine StartCoroutineAsync(this MonoBehaviour behaviour, IEnumerator routine, out Task task)
        {
            task = new Task(routine);
            return behaviour.StartCoroutine(task);
        }
    }
}
