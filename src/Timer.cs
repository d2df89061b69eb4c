/*
 * Runs millisecond countdown callbacks from a priority queue ordered by deadline, driven by
 * Timer.Update once per frame. New and repeating TimerProcs wait in addList and enter the heap at
 * the start of the next Update, when Push turns each duration into a deadline on a shared
 * timeline. Only the top entry's remain is kept current. When it fires, the next top's remain
 * comes from the gap between their deadlines. Remove only flags a proc, and it is dropped without
 * being called once it reaches the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class TimerProc
{
    public TimerProc()
    {

    }

    public void DebugInfo()
    {
    }

    public void ResetTime()
    {
        remain = ticks = time;
    }

    public void Call()
    {
        call(obj);
    }

    public TimerProc(int time, TimerFunc call, bool loop)
        : this(time, call, loop, null)
    {
    }

    public TimerProc(int time, TimerFunc call, bool loop, object obj)
    {
        Set(time, call, loop, obj);
    }

    public void Set(int time, TimerFunc call, bool loop, object obj)
    {
        this.time = time;
        this.call = call;
        this.loop = loop;
        this.obj = obj;
        remain = ticks = time;
        discard = false;
    }

    public event TimerFunc call;

    public object obj = null;
    public int ticks = 0;
    public int remain = 0;

    public int time = 0;
    public bool loop = false;
    public bool discard = false;
}

public class Timer
{

    public Timer()
    {
        Timer.Instance = this;
        heap = new PriorityQueue<TimerProc>(32, Compare);
        addList = new List<TimerProc>();

    }

    public static Timer Instance { get; private set; }

    public int Count { get { return heap.Count; } }

    public void Clear()
    {
        heap.Clear();
    }


    #region Debuginfo
    void AddTimer(params string[] args)
    {
        if (args.Length != 3)
            return;
        int time = int.Parse(args[1]);
        string name = args[2];

        TimerFunc call = delegate(object obj)
        {
            Debugger.Log("timer {0} is over {1}", name, Time.realtimeSinceStartup);
        };

        Debugger.Log("add timer {0} is time {1}", name, Time.realtimeSinceStartup);
        TimerProc proc = new TimerProc(time, call, true);
        Add(proc);
    }

    public void PrintInfo()
    {
        Debugger.Log("Timer count: " + heap.Count);
        for (int i = 0; i < heap.Count; ++i)
        {
            heap.GetAt(i).DebugInfo();
        }
    }
    #endregion

    /// <summary>
    /// 由小向大排序
    /// </summary>
    /// <returns> 小于0前一个数更小， 
    /// 等于0两个数相等，大于0前一个数比后一个数大</returns>
    static int Compare(TimerProc a, TimerProc b)
    {
        // Sorts by deadline in ascending order; ties return 1, so equal ticks are placed as if a
        // were later.
        return a.ticks < b.ticks ? -1 : 1;
    }

    public void Add(TimerProc proc)
    {
        addList.Add(proc);
    }


    void Push(TimerProc proc)
    {
        if (proc.discard)
            return;

        if (heap.Count == 0)
        {
            heap.Push(proc);
            return;
        }

        TimerProc curTopproc = heap.Top;
        // top.ticks minus top.remain is the current point on the timeline, so adding the duration
        // gives a deadline: ticks 1000, remain 300 and a duration of 500 give 1200.
        int ticks = proc.ticks - curTopproc.remain + curTopproc.ticks;
        proc.ticks = ticks;
        heap.Push(proc);
    }

    public void Remove(TimerProc proc)
    {
        proc.discard = true;
        proc.loop = false;
    }

    public void Update()
    {
        DelayAddTimer();



        if (heap.Count <= 0)
            return;

        time += Time.deltaTime;
        // Milliseconds since the last consumed point; lastTicks advances only by time actually
        // spent on timers, so any leftover delta is picked up next frame.
        delta = (int)(time * 1000 - lastTicks);
        TimerProc top = heap.Top;

        //最小差值小于top，减去差值
        if (top.remain > delta)
        {
            lastTicks += delta;
            top.remain -= delta;
            delta = 0;
        }
        //小于顶部的计时器
        else
        {
            while (top.remain <= delta)
            {
                lastTicks += top.remain;
                delta -= top.remain;
                heap.Pop();
                int topTicks = top.ticks;


                if (!top.discard)
                {
                    top.Call();
					if(top.loop){
                        top.ResetTime();
                        // Re-queued through addList, so a looping timer fires at most once per
                        // Update.
                        addList.Add(top);
                    }
                }

                if (heap.Count <= 0)
                {
                    if (addList.Count <= 0)
                        time = lastTicks = delta = 0;
                    break;
                }

                top = heap.Top;
                // Deadlines are absolute on the timeline, so the new top's remain is the gap after
                // the one that fired: 1200 minus 1000 leaves 200.
                top.remain = top.ticks - topTicks;
            }
        }
    }

    void DelayAddTimer()
    {
        if (addList.Count > 0)
        {
            foreach (TimerProc proc in addList)
            {
                Push(proc);
            }
            addList.Clear();
        }
    }

    private PriorityQueue<TimerProc> heap;

    int lastTicks;
    float time;
    int delta;
    List<TimerProc> addList;
}
