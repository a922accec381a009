using System;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UnityEngine;

/// <summary>
/// JSON requests to the game's server. The server's base address comes from the setting
/// GAME_SERVER; with none set every request fails. A request posts its data as JSON and gives the
/// answer's text to its callback. A failure (no answer, an answer that is no JSON object, or one
/// whose "results" is "failure") goes instead to ErrorCallback, with the answer's "reason" ("network" when there is
/// none) and an action that sends the request again.
/// </summary>
public static class Rest
{
    public static Action<string, Action> ErrorCallback;

    /// <param name="path">Under the base address, e.g. "/events/events_all".</param>
    public static void Request(string path, Dictionary<string, object> data, Action<string> callback)
    {
        Action retry = () => Request(path, data, callback);

        string server = StandIn.Settings.Get("GAME_SERVER", string.Empty);
        if (string.IsNullOrEmpty(server))
        {
            Fail("network", retry);
            return;
        }

        GameObject go = new GameObject("Rest " + path);
        CoroutineRequest request = go.AddComponent<CoroutineRequest>();
        request.Uri = new Uri(server.TrimEnd('/') + path);
        request.Data = Encoding.UTF8.GetBytes(JsonMapper.ToJson(data));
        request.Headers["Content-Type"] = "application/json";
        request.Callback = (payload) =>
        {
            UnityEngine.Object.Destroy(go);

            string reason = FailureReason(payload);
            if (reason != null)
            {
                Fail(reason, retry);
            }
            else if (callback != null)
            {
                callback(payload);
            }
        };
        request.Send();
    }

    /// <summary>
    /// The server's clock: the callback gets an answer whose "results" is the time in
    /// milliseconds since 1970 (UTC), as text: Inventory counts energy refills in it, in the
    /// milliseconds of the event's energyRefreshTime.
    /// </summary>
    public static void ServerTime(Action<string> callback)
    {
        Request("/time", new Dictionary<string, object>(), callback);
    }

    /// <returns>Null for an answer that is not a failure.</returns>
    private static string FailureReason(string payload)
    {
        JsonData response;
        try
        {
            response = JsonMapper.ToObject(payload);
        }
        catch (JsonException)
        {
            return "network";
        }

        if (response == null || !response.IsObject)
        {
            return "network";
        }
        if (response.ContainsKey("results") && response["results"].IsString
            && (string)response["results"] == "failure")
        {
            return response.ContainsKey("reason") ? response["reason"].ToString() : "network";
        }
        return null;
    }

    private static void Fail(string reason, Action retry)
    {
        if (ErrorCallback != null)
        {
            ErrorCallback(reason, retry);
        }
    }
}
