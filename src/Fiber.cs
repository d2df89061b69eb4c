using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Coroutine runner that does not belong to any scene object, so its coroutines outlive the
/// screens that start them. FrameWork makes the one instance and steps it from LateUpdate.
/// A coroutine may yield null or a number (next frame), another IEnumerator (runs nested, this
/// includes FbEvent and the handle of another Fiber coroutine) or an engine yield instruction
/// (WaitForSeconds, WWW, Coroutine...), which the engine waits for.
/// </summary>
public class Fiber
{
    /// <summary>
    /// Handle of a running coroutine; as an enumerator it lasts until the coroutine ends, so it can
    /// be yielded from a Fiber coroutine or from an engine one.
    /// </summary>
    public class Routine : IEnumerator
    {
        internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal EngineWait wait;
        internal bool done;
        internal int frame = -1;

        public bool IsDone
        {
            get { return done; }
        }

        public bool MoveNext()
        {
            return !done;
        }

        public object Current
        {
            get { return null; }
        }

        public void Reset()
        {
        }
    }

    internal class EngineWait
    {
        public bool over;
    }

    /// <summary>
    /// Scene object that lets the engine wait on its own yield instructions for the Fiber.
    /// </summary>
    private class FiberHost : MonoBehaviour
    {
    }

    public static Fiber Instance { get; private set; }

    private List<Routine> routines = new List<Routine>();
    private FiberHost host;

    public Fiber()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs the coroutine at once up to its first yield, then once a frame from Update; what yields
    /// for the next frame goes on only in a later frame than the one it yielded in.
    /// </summary>
    public Routine StartCoroutine(IEnumerator routine)
    {
        Routine r = new Routine();
        if (routine == null)
        {
            r.done = true;
            return r;
        }
        r.stack.Push(routine);
        routines.Add(r);
        Step(r);
        if (r.done)
        {
            routines.Remove(r);
        }
        return r;
    }

    public void StopAllCoroutines()
    {
        foreach (var r in routines)
        {
            r.done = true;
            r.stack.Clear();
        }
        routines.Clear();
        if (host != null)
        {
            host.StopAllCoroutines();
        }
    }

    public void Update()
    {
        if (routines.Count == 0)
        {
            return;
        }
        Routine[] list = routines.ToArray();
        foreach (var r in list)
        {
            if (!r.done && Time.frameCount > r.frame)
            {
                Step(r);
            }
        }
        routines.RemoveAll(p => p.done);
    }

    private void Step(Routine r)
    {
        while (true)
        {
            if (r.wait != null)
            {
                if (!r.wait.over)
                {
                    return;
                }
                r.wait = null;
            }

            if (r.stack.Count == 0)
            {
                r.done = true;
                return;
            }

            IEnumerator top = r.stack.Peek();
            bool more;
            try
            {
                more = top.MoveNext();
            }
            catch (Exception e)
            {
                Debugger.LogError("Fiber coroutine failed: {0}", e.ToString());
                r.stack.Clear();
                r.done = true;
                return;
            }

            if (r.done)
            {
                return;
            }

            if (!more)
            {
                r.stack.Pop();
                continue;
            }

            object y = top.Current;
            if (y == null || y is ValueType || y is string)
            {
                r.frame = Time.frameCount;
                return;
            }

            IEnumerator nested = y as IEnumerator;
            if (nested != null)
            {
                r.stack.Push(nested);
                continue;
            }

            r.wait = WaitOnEngine(y);
            if (r.wait.over)
            {
                r.wait = null;
            }
            return;
        }
    }

    private EngineWait WaitOnEngine(object instruction)
    {
        EngineWait wait = new EngineWait();
        if (host == null)
        {
            GameObject go = new GameObject("Fiber");
            UnityEngine.Object.DontDestroyOnLoad(go);
            host = go.AddComponent<FiberHost>();
        }
        host.StartCoroutine(Wait(instruction, wait));
        return wait;
    }

    private static IEnumerator Wait(object instruction, EngineWait wait)
    {
        yield return instruction;
        wait.over = true;
    }
}
