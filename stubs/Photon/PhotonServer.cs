// Stand-in for the Photon server, as the host sees it: the other players of a room act through
// these calls, and the events the local client raised are kept here to be read.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PhotonServer
{
    public class Event { public byte code; public object content; public int senderId; }

    internal static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    /// <summary>Events raised by the local client, in order.</summary>
    public static readonly List<Event> sent = new List<Event>();
    /// <summary>The last values serialized for each view ID.</summary>
    public static readonly Dictionary<int, object[]> views = new Dictionary<int, object[]>();
    /// <summary>The network-instantiated objects that every client of the room still holds: those not removed by PhotonNetwork.Destroy.</summary>
    public static readonly HashSet<GameObject> instantiated = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

    /// <summary>
    /// A remote player creates the room (when the server holds none of that name) for four players,
    /// as the game's lobby does, or joins it; a full room refuses the join (null).
    /// </summary>
    public static PhotonPlayer Join(string nickName, string roomName)
    {
        if (!rooms.TryGetValue(roomName, out Room room)) rooms[roomName] = room = new Room(roomName, 4);
        if (room.IsFull)
        {
            Debug.Log("[server] room '" + roomName + "' is full: " + nickName + " can't join");
            return null;
        }
        PhotonPlayer remote = new PhotonPlayer(++room.lastActor, nickName);
        room.Add(remote);
        Debug.Log("[server] " + remote + " joined room '" + roomName + "'");
        return remote;
    }

    /// <summary>A remote player by nickname, in any room.</summary>
    public static PhotonPlayer Player(string nickName)
    {
        return rooms.Values.SelectMany(r => r.players).FirstOrDefault(p => p.NickName == nickName && p != PhotonNetwork.player);
    }

    public static void Leave(string nickName)
    {
        PhotonPlayer remote = Player(nickName);
        rooms.Values.First(r => r.players.Contains(remote)).Remove(remote);
        Debug.Log("[server] " + remote + " left");
    }

    /// <summary>A remote player raises an event; the local client gets it on the next frame.</summary>
    public static void RaiseEvent(string nickName, byte eventCode, object content)
    {
        PhotonPlayer remote = Player(nickName);
        if (PhotonNetwork.room == null || !PhotonNetwork.room.players.Contains(remote)) return;
        Engine.NextFrame(() => PhotonNetwork.OnEventCall?.Invoke(eventCode, content, remote.ID));
    }

    /// <summary>A remote player instantiates a prefab; its view sends the pose at once, as the owner's client does on its first update.</summary>
    public static GameObject Instantiate(string nickName, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject copy = PhotonNetwork.InstantiateFor(Player(nickName), prefabName, position, rotation);
        PhotonView view = copy == null ? null : copy.GetComponentInChildren<PhotonView>();
        if (view != null && view.observed != null) SendView(view.viewID, PhotonNetwork.Write(view));
        return copy;
    }

    /// <summary>A remote owner sends its view's values, read by the local copy on the next serialization.</summary>
    public static void SendView(int viewID, params object[] values) { views[viewID] = values; }

    /// <summary>The remote master closes the local player's connection (a kick).</summary>
    public static bool Kick(string masterNickName)
    {
        Room room = PhotonNetwork.room;
        if (room == null || Player(masterNickName)?.ID != room.masterId) return false;
        PhotonNetwork.LeaveRoom();
        Debug.Log("[server] " + masterNickName + " closed the local player's connection");
        return true;
    }
}
