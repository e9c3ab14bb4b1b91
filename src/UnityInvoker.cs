/*
 * getInvoker must run on the Unity thread, since it builds a hidden GameObject that holds the
 * component. invoke can then queue work under a lock from any thread, and Update empties the queue
 * in FIFO order each frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs callbacks handed in from any thread on the Unity thread, in its next Update.
/// </summary>
public class UnityInvoker : MonoBehaviour
{
    class Invocation
    {
        public Action<object> callback;
        public object state;
    }

    /// <summary>
    /// Shared between threads; every read and write happens under a lock on this queue.
    /// </summary>
    Queue<Invocation> invocations = new Queue<Invocation>();

    /**
     * 在Unity线程上创建invoker, 用完后调用destroy
     */
    public static UnityInvoker getInvoker()
    {
        GameObject gameObject = new GameObject("UnityInvoker");
        gameObject.hideFlags = HideFlags.HideInHierarchy;
        return gameObject.AddComponent<UnityInvoker>();
    }

    /**
     * 可在任意线程调用, callback在Unity线程上执行
     */
    public void invoke(Action<object> callback, object state)
    {
        lock (invocations)
        {
            invocations.Enqueue(new Invocation { callback = callback, state = state });
        }
    }

    public void destroy()
    {
        Destroy(gameObject);
    }

    void Update()
    {
        while (true)
        {
            Invocation invocation;
            lock (invocations)
            {
                if (invocations.Count == 0)
                {
                    return;
                }
                invocation = invocations.Dequeue();
            }
            // The callback runs outside the lock, so it can call invoke without blocking other
            // threads; anything it queues runs in this same Update, because the loop checks the
            // queue again.
            invocation.callback(invocation.state);
        }
    }
}
