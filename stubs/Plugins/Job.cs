// Stand-in for prime31's Job (coroutines that can be paused and killed), written from its callers in src/; none of
// the original library is here. A job runs as a coroutine on the engine's frames on a host object of its own (made on
// first use and again after a new scene), so it keeps running when its caller is deactivated; while paused it does
// not advance. jobComplete tells whether it ended by kill() (true) or by finishing (false).
using System;
using System.Collections;
using UnityEngine;

public class Job
{
    static JobRunner runner;
    readonly IEnumerator routine;

    public event Action<bool> jobComplete;
    // True from its start until it finishes or is killed, paused or not.
    public bool running { get; private set; }
    public bool paused { get; private set; }

    Job(IEnumerator coroutine) { routine = coroutine; }

    public static Job make(IEnumerator coroutine, bool shouldStart)
    {
        var job = new Job(coroutine);
        if (shouldStart) job.Begin();
        return job;
    }

    void Begin()
    {
        if (!runner)
        {
            var host = new GameObject("Jobs");
            runner = host.AddComponent<JobRunner>();
        }
        running = true;
        runner.StartCoroutine(Run());
    }

    public void pause() { if (running) paused = true; }
    public void unPause() { paused = false; }

    public void kill()
    {
        if (!running) return;
        running = paused = false;
        // jobComplete(true) fires at once inside kill here. In prime31's Job it fires from the
        // job's coroutine on its next step.
        jobComplete?.Invoke(true);
    }

    IEnumerator Run()
    {
        while (running)
        {
            if (paused) { yield return null; continue; }
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!running) yield break;
            if (!more)
            {
                running = false;
                jobComplete?.Invoke(false);
                yield break;
            }
            yield return routine.Current;
        }
    }
}

// The host object's behaviour: it only carries the jobs' coroutines.
internal sealed class JobRunner : MonoBehaviour { }
