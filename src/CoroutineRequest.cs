/*
 * Sends one HTTP request through WWW in a coroutine, with a 5 second timeout checked once per
 * frame against UtcNow. Uri, Data, Headers and Callback are set before Send. The callback gets the
 * response text on success, or the fixed ERROR JSON on failure or timeout. A failed request goes
 * back through Send only while the attempt count is below MAX_ATTEMPTS.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public sealed class CoroutineRequest : MonoBehaviour
{
    private Dictionary<string, string> mHeaders = new Dictionary<string, string> ();

    private static readonly string ERROR = "{\"results\": \"failure\", \"reason\": \"network\"}";

    private static readonly int TIMEOUT = 5000;
    private static readonly int MAX_ATTEMPTS = 0;

    private int    mAttempts;
    private DateTime mStartTime;
    private DateTime mEndTime;
    private TimeSpan mTimeLeft;

    public Dictionary<string, string> Headers
    {
        get { return mHeaders; }
    }

    public Uri    Uri        { get; set; }
    public byte[] Data       { get; set; }
    public Action<string> Callback   { get; set; }

    public void Send ()
    {
        mStartTime = DateTime.UtcNow;
        mEndTime   = mStartTime.AddMilliseconds (TIMEOUT);
        // The coroutine is started by its method name, so it must match OnCoroutineAction exactly.
        StartCoroutine ("OnCoroutineAction");
    }

    private IEnumerator OnCoroutineAction ()
    {
        // With no Data this is a GET; with Data, WWW posts the bytes together with Headers.
        var www = Data == null ? new WWW (Uri.AbsoluteUri) : new WWW (Uri.AbsoluteUri, Data, Headers);
        mTimeLeft = mEndTime - DateTime.UtcNow;
        // The loop ends when the request finishes or the deadline passes, whichever comes first.
        while (!www.isDone && mTimeLeft > TimeSpan.Zero)
        {
            mTimeLeft = mEndTime - DateTime.UtcNow;
            yield return null;
        }

        mTimeLeft = TimeSpan.Zero;

        // A request that timed out, or finished with an error string, goes to the failure branch.
        if (www.isDone && string.IsNullOrEmpty (www.error))
        {
            mAttempts = 0;
            if (Callback != null)
            {
                Callback (www.text);
            }
            www.Dispose ();
        }
        else
        {
            mAttempts ++;
            // With MAX_ATTEMPTS at 0, the first failure makes mAttempts 1, which is not below it,
            // so the error JSON is delivered at once.
            if (mAttempts < MAX_ATTEMPTS)
            {
                www.Dispose ();
                Send ();
            }
            else
            {
                mAttempts = 0;
                www.Dispose ();
                if (Callback != null)
                {
                    Callback (ERROR);
                }
            }
        }
    }
}
