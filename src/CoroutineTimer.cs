/*
 * Countdown timer that runs as a coroutine. Run sets an end time from UtcNow, and the coroutine
 * reports the time left about once a second through TimeUpdate. At the end it calls the action
 * passed to Run, then raises TimeComplete. Stop ends the countdown without calling the action or
 * the event.
 */
using System;
using System.Collections;

using UnityEngine;

public sealed class CoroutineTimer : MonoBehaviour
{
    private Action mTimeCompleteAction;

    public event Action<TimeSpan> TimeUpdate;
    public event Action TimeComplete;

    public bool IsRunning { get; private set; }
    public DateTime StartTime { get; private set; }
    public DateTime EndTime { get; private set; }
    public TimeSpan TimeLeft { get; private set; }

    public void Run(double ms, Action action = null)
    {
        StartTime = DateTime.UtcNow;
        EndTime = StartTime.AddMilliseconds(ms);
        IsRunning = true;
        mTimeCompleteAction = action;
        // When ms is zero or negative, the loop is skipped and both completion callbacks run
        // inside this call, before Run returns.
        StartCoroutine("OnCoroutineAction");
    }

    public void Stop ()
    {
        // Stops by name, so no completion callbacks fire and TimeComplete is not raised.
        StopCoroutine ("OnCoroutineAction");
        TimeLeft = TimeSpan.Zero;
        IsRunning = false;
    }

    private IEnumerator OnCoroutineAction()
    {
        TimeLeft = EndTime - DateTime.UtcNow;

        while (TimeLeft > TimeSpan.Zero)
        {
            TimeLeft = EndTime - DateTime.UtcNow;
            // Floored at zero so the last TimeUpdate never reports a negative span.
            if (TimeLeft < TimeSpan.Zero)
            {
                TimeLeft = TimeSpan.Zero;
            }

            if (TimeUpdate != null)
            {
                TimeUpdate(TimeLeft);
            }

            // WaitForSeconds follows scaled time, so ticks pause while Time.timeScale is 0.
            // TimeLeft is measured against the wall clock, so it drops by the paused time once
            // ticks resume.
            yield return new WaitForSeconds(1);
        }

        TimeLeft = TimeSpan.Zero;
        IsRunning = false;

        // The action passed to Run fires before the TimeComplete event subscribers.
        if (mTimeCompleteAction != null)
        {
            mTimeCompleteAction();
        }

        if (TimeComplete != null)
        {
            TimeComplete();
        }
    }
}
