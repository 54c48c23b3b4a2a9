/*
 * Defines the records exchanged with the web services and how replies are applied to them. Each
 * record class turns its fields into form key-value pairs for a request and reads the JSON reply
 * in ParseResult. On success it copies every field from the parsed copy into itself, raises a
 * named success event and calls its callback with true; on a null parse it raises the matching
 * failure event and calls back with false. The event is raised before the callback, so listeners
 * have already acted on the reply by the time the requester hears of it. WSState and
 * WSResultCallback are the shared status and completion types.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using UnityEngine.Events;

namespace LanriVik { 
/// <summary>
/// Reads a service reply. JsonUtility gives null for empty text and throws on malformed JSON, such
/// as an error page; both come back as null, a failed reply.
/// </summary>
static class wsReply
{
    /// <summary>
    /// JsonUtility builds an object even when no keys match, so text such as {} counts as a success
    /// with every field at its default.
    /// </summary>
    public static T FromJson<T>(string result) where T : class
    {
        try
        {
            return JsonUtility.FromJson<T>(result);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}

[System.Serializable]
public class wsServiceState
{
    public int appid;
    public int state;
    public string msg;
    public string link;

    /// <summary>
    /// The requester sets this before posting; ParseResult skips it when it is null.
    /// </summary>
    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        // Empty text and malformed JSON both give null and take the failure branch.
        wsServiceState wsQuery = wsReply.FromJson<wsServiceState>(result);

        if (wsQuery == null)
        {
            // Sets state to 0 and fills fallback text and link so QuitNow still has a URL to open;
            // the event fires after them, so its handlers read the fallback.
            this.state = 0;
            this.msg = "Webservices at ExampleStudio could not be reached.";
            this.link = "https://www.examplestudio.example/";
            GenericEventManager.TriggerEvent("WSUpdateServiceStateFailed");
            callback?.Invoke(false);
        }
        else
        {
            // Every field is replaced from the reply, including appid, so the appid that was sent
            // is overwritten by the one returned.
            this.appid = wsQuery.appid;
            this.state = wsQuery.state;
            this.msg = wsQuery.msg;
            this.link = wsQuery.link;
            GenericEventManager.TriggerEvent("WSUpdateServiceState");
            callback?.Invoke(true);
        }

        
    }

    /// <summary>
    /// Only the appid is sent when asking for the service state.
    /// </summary>
    public Dictionary<string, string> GetSelectKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("appid", this.appid.ToString());
        return keyValues;
    }

}

[System.Serializable]
public class wsDataPlayer
{
    public int id;
    public string nickname;
    public string country_code;
    public string steamID;
    public int hidden;

    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        wsDataPlayer wsQuery = wsReply.FromJson<wsDataPlayer>(result);

        // On failure the record keeps its previous values, so a failed fetch leaves the earlier id
        // and nickname in place.
        if (wsQuery == null)
        {
            GenericEventManager.TriggerEvent("WSUpdatePlayerFailed");
            callback?.Invoke(false);
        }
        else {
            this.id = wsQuery.id;
            this.nickname = wsQuery.nickname;
            this.country_code = wsQuery.country_code;
            this.steamID = wsQuery.steamID;
            this.hidden = wsQuery.hidden;
            // The handler listens for this event and stores id as the saved PlayerID before the
            // callback below runs.
            GenericEventManager.TriggerEvent("WSUpdatePlayer");
            callback?.Invoke(true);
        }
        
    }

    public Dictionary<string, string> GetSelectKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("id", this.id.ToString());
        return keyValues;
    }

    /// <summary>
    /// Creation sends only the nickname; a country code set alongside it is not part of this
    /// request.
    /// </summary>
    public Dictionary<string, string> GetCreateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("nickname", this.nickname.ToString());
        return keyValues;
    }

    /// <summary>
    /// The update sends the whole record keyed by id. Each string field must be non-null here,
    /// since calling ToString on a null reference throws, and steamID gets a value only from a
    /// player reply.
    /// </summary>
    public Dictionary<string, string> GetUpdateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("id", this.id.ToString());
        keyValues.Add("nickname", this.nickname.ToString());
        keyValues.Add("country_code", this.country_code.ToString());
        keyValues.Add("steamID", this.steamID.ToString());
        return keyValues;
    }
}

[System.Serializable]
public class wsSession
{
    public int id;
    public string tstamp;
    public int playerID;
    public float duration;
    public float airtime;
    public int crashes;

    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        wsSession wsQuery = wsReply.FromJson<wsSession>(result);

        if (wsQuery == null)
        {
            GenericEventManager.TriggerEvent("WSUpdateSessionFailed");
            callback?.Invoke(false);
        }
        else
        {
            this.id = wsQuery.id;
            this.tstamp = wsQuery.tstamp;
            this.playerID = wsQuery.playerID;
            this.duration = wsQuery.duration;
            this.airtime = wsQuery.airtime;
            this.crashes = wsQuery.crashes;
            GenericEventManager.TriggerEvent("WSUpdateSession");
            callback?.Invoke(true);
        }
        

    }

    /// <summary>
    /// id and tstamp are not sent; they are filled in from the reply.
    /// </summary>
    public Dictionary<string, string> GetCreateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("playerID", this.playerID.ToString());
        // Floats are sent with a decimal point whatever the player's locale, for example 12.5.
        keyValues.Add("duration", this.duration.ToString(CultureInfo.InvariantCulture));
        keyValues.Add("airtime", this.airtime.ToString(CultureInfo.InvariantCulture));
        keyValues.Add("crashes", this.crashes.ToString());
        return keyValues;
    }
}

[System.Serializable]
public class wsTrackLAP
{
    public int id;
    public int track_id;
    public int player_id;
    public string tstamp;
    public float lap_time;

    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        wsTrackLAP wsQuery = wsReply.FromJson<wsTrackLAP>(result);

        if (wsQuery == null)
        {
            GenericEventManager.TriggerEvent("WSUpdateTrackLAPFailed");
            callback?.Invoke(false);
        }
        else
        {
            // The returned id is what checkpoint saves send as tracklap_id, so it has to be in
            // place before any lap point is posted.
            this.id = wsQuery.id;
            this.track_id = wsQuery.track_id;
            this.player_id = wsQuery.player_id;
            this.tstamp = wsQuery.tstamp;
            this.lap_time = wsQuery.lap_time;

            GenericEventManager.TriggerEvent("WSUpdateTrackLAP");
            callback?.Invoke(true);
        }


    }

    public Dictionary<string, string> GetCreateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("track_id", this.track_id.ToString());
        keyValues.Add("player_id", this.player_id.ToString());
        // Uses the same invariant format as the session floats, so 83.25 goes out with a point
        // even under a comma locale.
        keyValues.Add("lap_time", this.lap_time.ToString(CultureInfo.InvariantCulture));
        return keyValues;
    }
}

[System.Serializable]
public class wsTrackLAPPoint
{
    public int tracklap_id;
    public int checkpoint_no;
    public float checkpoint_time;

    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        wsTrackLAPPoint wsQuery = wsReply.FromJson<wsTrackLAPPoint>(result);

        if (wsQuery == null)
        {
            GenericEventManager.TriggerEvent("WSUpdateTrackLAPPointFailed");
            callback?.Invoke(false);
        }
        else
        {
            this.tracklap_id = wsQuery.tracklap_id;
            this.checkpoint_no = wsQuery.checkpoint_no;
            this.checkpoint_time = wsQuery.checkpoint_time;

            GenericEventManager.TriggerEvent("WSUpdateTrackLAPPoint");
            callback?.Invoke(true);
        }


    }

    /// <summary>
    /// A point names its lap only by tracklap_id, which the controller copies from the last lap
    /// reply.
    /// </summary>
    public Dictionary<string, string> GetCreateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("tracklap_id", this.tracklap_id.ToString());
        keyValues.Add("checkpoint_no", this.checkpoint_no.ToString());
        keyValues.Add("checkpoint_time", this.checkpoint_time.ToString(CultureInfo.InvariantCulture));
        return keyValues;
    }
}

[System.Serializable]
public class wsOrderJobEntry
{
    public int id;
    public int orderjob_id;
    public int player_id;
    public string tstamp;
    /// <summary>
    /// Completion is an int, 1 or 0, as set by the controller.
    /// </summary>
    public int completed;
    public int items_completed;

    public WSResultCallback callback;

    public void ParseResult(string result)
    {
        wsOrderJobEntry wsQuery = wsReply.FromJson<wsOrderJobEntry>(result);

        if (wsQuery == null)
        {
            GenericEventManager.TriggerEvent("WSUpdateOrderJobEntryFailed");
            callback?.Invoke(false);
        }
        else
        {
            this.id = wsQuery.id;
            this.orderjob_id = wsQuery.orderjob_id;
            this.player_id = wsQuery.player_id;
            this.tstamp = wsQuery.tstamp;
            this.completed = wsQuery.completed;
            this.items_completed = wsQuery.items_completed;

            GenericEventManager.TriggerEvent("WSUpdateOrderJobEntry");
            callback?.Invoke(true);
        }


    }

    public Dictionary<string, string> GetCreateKeyValues()
    {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        keyValues.Add("player_id", this.player_id.ToString());
        keyValues.Add("orderjob_id", this.orderjob_id.ToString());
        keyValues.Add("completed", this.completed.ToString());
        keyValues.Add("items_completed", this.items_completed.ToString());
        return keyValues;
    }
}
}

namespace LanriVik
{
    /// <summary>
    /// Online status of the web services: NONE before the first check, INIT while it runs.
    /// </summary>
    public enum WSState
    {
        NONE,
        INIT,
        /// <summary>
        /// Set when a service-state reply parses, or by the controller after a successful player
        /// setup.
        /// </summary>
        ONLINE,
        /// <summary>
        /// Set when the service-state reply is empty or cannot be read.
        /// </summary>
        OFFLINE,
        /// <summary>
        /// Set by the controller after a failed player create, update or profile fetch.
        /// </summary>
        ERROR
    }

    /// <summary>
    /// Called once a request's reply has been parsed, with whether it held a record.
    /// </summary>
    public delegate void WSResultCallback(bool success);
}
