// Stand-in for Photon Unity Networking (PUN classic API) and its server: one local client and the
// other players in process. Rooms, players, events, network instantiation, scores and view
// serialization, with the server side that the host uses to act for the other players.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Reading a missing key through the indexer throws here, as Dictionary does, while Photon's
    /// Hashtable gives null.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

public class PhotonPlayer
{
    public readonly int ID;
    public string NickName;
    public readonly Hashtable CustomProperties = new Hashtable();

    public PhotonPlayer(int id, string nickName) { ID = id; NickName = nickName; }

    public bool IsMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.masterId == ID; } }
    public static PhotonPlayer Find(int ID) { return PhotonNetwork.playerList.FirstOrDefault(p => p.ID == ID); }
    public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

public class Room
{
    public readonly string Name;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId, lastActor, lastView;
    /// <summary>0 for no limit, as the server reads it.</summary>
    internal byte maxPlayers;

    internal Room(string name, byte maxPlayers) { Name = name; this.maxPlayers = maxPlayers; }

    internal bool IsFull { get { return maxPlayers > 0 && players.Count >= maxPlayers; } }

    internal void Add(PhotonPlayer p)
    {
        players.Add(p);
        if (players.Count == 1) masterId = p.ID;
    }

    internal void Remove(PhotonPlayer p)
    {
        players.Remove(p);
        if (p.ID == masterId && players.Count > 0) masterId = players.Min(o => o.ID);
        if (players.Count == 0) PhotonServer.rooms.Remove(Name);
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
}

public class TypedLobby
{
}

public class RaiseEventOptions
{
    public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public struct PhotonMessageInfo
{
}

public class PhotonStream
{
    readonly Queue<object> values;
    internal readonly List<object> written = new List<object>();
    public readonly bool isWriting;

    internal PhotonStream(bool write, IEnumerable<object> received)
    {
        isWriting = write;
        values = new Queue<object>(received ?? new object[0]);
    }

    public void SendNext(object obj) { written.Add(obj); }
    public object ReceiveNext() { return values.Dequeue(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public Component observed;

    /// <summary>
    /// Only the owner's ID counts here; PUN also gives the view to the master client when its owner
    /// is 0 or has left the room.
    /// </summary>
    public bool isMine { get { return ownerId == PhotonNetwork.player.ID; } }
}

public static class ScoreExtensions
{
    /// <summary>
    /// Writes the local table directly, where PUN goes through SetCustomProperties and a
    /// property-change callback.
    /// </summary>
    public static void SetScore(this PhotonPlayer player, int newScore) { player.CustomProperties["score"] = newScore; }
    public static int GetScore(this PhotonPlayer player) { return player.CustomProperties.TryGetValue("score", out object s) ? (int)s : 0; }
}

public static class PhotonNetwork
{
    public delegate void EventCallback(byte eventCode, object content, int senderId);
    public static EventCallback OnEventCall;
    /// <summary>The prefabs that Instantiate finds by name (the project's Resources).</summary>
    public static readonly Dictionary<string, GameObject> PrefabCache = new Dictionary<string, GameObject>();

    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, string.Empty);
    public static Room room { get; internal set; }
    static bool connected;

    public static bool inRoom { get { return room != null; } }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.OrderBy(p => p.ID).ToArray(); } }

    internal static void Reset()
    {
        OnEventCall = null; PrefabCache.Clear(); PhotonServer.rooms.Clear(); PhotonServer.sent.Clear(); PhotonServer.views.Clear(); PhotonServer.instantiated.Clear();
        player = new PhotonPlayer(-1, string.Empty); room = null; connected = false;
    }

    /// <summary>
    /// Connects at once with no OnConnectedToMaster callback, where PUN connects asynchronously.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        connected = true;
        Debug.Log("Connected to the Photon server, game version " + gameVersion);
        return true;
    }

    /// <summary>
    /// The lobby is ignored, and no OnCreatedRoom or failure callback is sent, unlike PUN.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || inRoom || string.IsNullOrEmpty(roomName) || PhotonServer.rooms.ContainsKey(roomName))
        {
            Debug.LogWarning("CreateRoom failed: a room named '" + roomName + "' can't be created");
            return false;
        }
        PhotonServer.rooms[roomName] = new Room(roomName, roomOptions == null ? (byte)0 : roomOptions.MaxPlayers);
        return JoinRoom(roomName);
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || inRoom || roomName == null || !PhotonServer.rooms.TryGetValue(roomName, out Room joined))
        {
            Debug.LogWarning("JoinRoom failed: the server holds no room named '" + roomName + "'");
            return false;
        }
        if (joined.IsFull)
        {
            Debug.LogWarning("JoinRoom failed: room '" + roomName + "' is full");
            return false;
        }
        player = new PhotonPlayer(++joined.lastActor, player.NickName);
        joined.Add(player);
        room = joined;
        Engine.NextFrame(() => Engine.Broadcast("OnJoinedRoom"));
        return true;
    }

    /// <summary>
    /// No OnLeftRoom is sent, and this client's network-instantiated objects stay in the scene; PUN
    /// cleans them up.
    /// </summary>
    public static bool LeaveRoom()
    {
        if (room == null) return false;
        room.Remove(player);
        room = null;
        return true;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!player.IsMasterClient || !room.players.Contains(masterClientPlayer)) return false;
        room.masterId = masterClientPlayer.ID;
        return true;
    }

    public static bool CloseConnection(PhotonPlayer kickPlayer)
    {
        if (!player.IsMasterClient || kickPlayer == player) return false;
        room.Remove(kickPlayer);
        Debug.Log("Closed the connection of player " + kickPlayer);
        return true;
    }

    /// <summary>
    /// Reliability and options are ignored, and codes of 200 or more pass, which PUN refuses as
    /// reserved.
    /// </summary>
    public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
    {
        if (room == null) return false;
        PhotonServer.sent.Add(new PhotonServer.Event { code = eventCode, content = eventContent, senderId = player.ID });
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return InstantiateFor(player, prefabName, position, rotation);
    }

    internal static GameObject InstantiateFor(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        if (room == null || !PrefabCache.TryGetValue(prefabName, out GameObject prefab))
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Not in a room, or no such prefab.");
            return null;
        }
        GameObject copy = Object.Instantiate(prefab, position, rotation);
        PhotonView view = copy.GetComponentInChildren<PhotonView>();
        // Only the first view found gets an ID, where PUN numbers each PhotonView of the object;
        // the group argument is ignored.
        if (view != null) { view.ownerId = owner.ID; view.viewID = owner.ID * 1000 + ++room.lastView; }
        PhotonServer.instantiated.Add(copy);
        return copy;
    }

    /// <summary>
    /// No ownership check: PUN destroys only objects this client controls.
    /// </summary>
    public static void Destroy(GameObject targetGo) { PhotonServer.instantiated.Remove(targetGo); Object.Destroy(targetGo); }

    /// <summary>Each frame: owned views write their observed component, the others read what their owner sent.</summary>
    internal static void Tick()
    {
        if (room == null) return;
        foreach (PhotonView view in Object.FindObjectsOfType<PhotonView>().Where(v => v.observed != null && v.enabled))
        {
            if (view.isMine) { PhotonServer.views[view.viewID] = Write(view); continue; }
            if (!PhotonServer.views.TryGetValue(view.viewID, out object[] received)) continue;
            Engine.Send((UnityEngine.MonoBehaviour)view.observed, "OnPhotonSerializeView", new PhotonStream(false, received), new PhotonMessageInfo());
        }
    }

    /// <summary>What the view's observed component writes, as its owner's client sends it.</summary>
    internal static object[] Write(PhotonView view)
    {
        PhotonStream stream = new PhotonStream(true, null);
        Engine.Send((UnityEngine.MonoBehaviour)view.observed, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
        return stream.written.ToArray();
    }
}
