// Stand-in for Photon PUN classic's PhotonNetwork: talks over TCP to the stand-in server (stubs/PhotonServer) and raises the callbacks on the main thread.
// Stand-in only, not in PUN: ServerAddress ("host:port" of the server) and SeatBot (Photon has no bots: it seats a bot player in the current room on this client only).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using PhotonWire;

public static class PhotonNetwork
{
    class Link
    {
        public readonly TcpClient Tcp = new TcpClient();
        public Stream Out;

        public void Send(Op op, params object[] args)
        {
            try
            {
                byte[] b = Wire.Pack(op, 0, args);
                lock (this) Out.Write(b, 0, b.Length);
            }
            catch (Exception) { Tcp.Close(); }
        }
    }

    public static string ServerAddress = "127.0.0.1:5055";
    public static AuthenticationValues AuthValues;

    static Link link;
    static bool busy;
    static long offset;
    static readonly Stopwatch clock = Stopwatch.StartNew();
    static readonly ConcurrentQueue<KeyValuePair<Link, object[]>> inbox = new ConcurrentQueue<KeyValuePair<Link, object[]>>();

    static PhotonNetwork()
    {
        player = new PhotonPlayer(true, -1, "");
        UnityEngine.Engine.BeforeUpdate += Dispatch;
    }

    public static PhotonPlayer player { get; private set; }
    public static Room room { get; private set; }
    public static bool connected { get; private set; }
    public static bool connectedAndReady { get { return connected && !busy; } }
    public static bool inRoom { get { return room != null; } }
    public static int countOfPlayers { get; private set; }
    public static string playerName { get { return player.NickName; } set { player.NickName = value; } }
    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }
    public static PhotonPlayer masterClient { get { return room == null ? null : PhotonPlayer.Find(room.masterId); } }
    public static bool isMasterClient { get { return room != null && room.masterId == player.ID; } }
    // The server's clock in ms, the same on every client: each server message resets the offset.
    public static int ServerTimestamp { get { return (int)(clock.ElapsedMilliseconds + Interlocked.Read(ref offset)); } }

    /// <summary>
    /// gameVersion is ignored here, so clients of any version meet; PUN keeps players of different
    /// game versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (link != null) return false;
        Link l = link = new Link();
        player.UserId = AuthValues != null && AuthValues.UserId != null ? AuthValues.UserId : Guid.NewGuid().ToString();
        string[] hp = ServerAddress.Split(':');
        new Thread(() =>
        {
            try
            {
                l.Tcp.Connect(hp[0], int.Parse(hp[1]));
                l.Tcp.NoDelay = true;
                l.Out = l.Tcp.GetStream();
                l.Send(Op.Hello, player.UserId, player.NickName);
                var r = new BinaryReader(new BufferedStream(l.Out));
                while (true)
                {
                    var m = (object[])Wire.Read(r);
                    Interlocked.Exchange(ref offset, (int)m[1] - clock.ElapsedMilliseconds);
                    inbox.Enqueue(new KeyValuePair<Link, object[]>(l, m));
                }
            }
            catch (Exception) { }
            l.Tcp.Close();
            inbox.Enqueue(new KeyValuePair<Link, object[]>(l, null));
        }) { IsBackground = true }.Start();
        return true;
    }

    public static void Disconnect()
    {
        if (link != null) link.Tcp.Close();
    }

    public static bool JoinRandomRoom()
    {
        return Request(Op.JoinRandom, null);
    }

    /// <summary>
    /// typedLobby is ignored here; PUN creates the room in that lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        RoomOptions o = roomOptions ?? new RoomOptions();
        return Request(Op.Create, roomName, (int)o.MaxPlayers, o.IsOpen, o.IsVisible, o.PlayerTtl, o.CustomRoomProperties);
    }

    public static bool JoinRoom(string roomName)
    {
        return Request(Op.Join, roomName);
    }

    public static bool ReJoinRoom(string roomName)
    {
        return Request(Op.Rejoin, roomName);
    }

    /// <summary>
    /// The room is dropped at once and no OnLeftRoom is raised, unlike PUN, which raises OnLeftRoom
    /// once the leave is done.
    /// </summary>
    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null) return false;
        room = null;
        busy = true;
        link.Send(Op.Leave, becomeInactive);
        return true;
    }

    // Seats a bot as the next player ID of the current room, on this client only; the server never hears of it.
    public static PhotonPlayer SeatBot(string nickName)
    {
        if (room == null) return null;
        var bot = new PhotonPlayer(false, room.players.Max(p => p.ID) + 1, nickName) { isBot = true };
        room.Add(bot);
        Call(b => b.OnPhotonPlayerConnected(bot));
        return bot;
    }

    static bool Request(Op op, string roomName, params object[] more)
    {
        // Sent even while a leave is on its way: the server takes a connection's requests in order.
        if (!connected || room != null) return false;
        busy = true;
        link.Send(op, new object[] { player.NickName, player.CustomProperties, roomName }.Concat(more).ToArray());
        return true;
    }

    internal static void Send(Op op, params object[] args)
    {
        if (room != null && connected) link.Send(op, args);
    }

    /// <summary>
    /// Only PunBehaviour objects are called here; PUN also calls a callback by name on any other
    /// MonoBehaviour that defines it.
    /// </summary>
    internal static void Call(Action<Photon.PunBehaviour> callback)
    {
        foreach (Photon.PunBehaviour b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            UnityEngine.Engine.Guard(() => callback(b));
    }

    internal static Hashtable ToHashtable(object table)
    {
        var h = new Hashtable();
        foreach (var e in (Dictionary<object, object>)table) h.Add(e.Key, e.Value);
        return h;
    }

    // Runs in Engine.BeforeUpdate: applies what the server sent, in order, and raises the callbacks.
    static void Dispatch()
    {
        KeyValuePair<Link, object[]> e;
        while (inbox.TryDequeue(out e))
        {
            if (e.Key != link) continue;
            if (e.Value == null)
            {
                link = null;
                connected = busy = false;
                room = null;
                Call(b => b.OnDisconnectedFromPhoton());
            }
            else Handle(e.Value);
        }
    }

    static void Handle(object[] m)
    {
        PhotonPlayer p = room != null && m.Length > 2 && m[2] is int ? PhotonPlayer.Find((int)m[2]) : null;
        switch ((Op)(int)m[0])
        {
            case Op.Welcome:
                connected = true;
                countOfPlayers = (int)m[2];
                Call(b => b.OnConnectedToMaster());
                break;
            case Op.Count:
                countOfPlayers = (int)m[2];
                break;
            case Op.Left:
                busy = false;
                break;
            case Op.Joined:
                busy = false;
                room = new Room(m);
                Call(b => b.OnJoinedRoom());
                break;
            case Op.Failed:
                busy = false;
                var codeAndMsg = new object[] { m[3], m[4] };
                Op failed = (Op)(int)m[2];
                if (failed == Op.Create) Call(b => b.OnPhotonCreateRoomFailed(codeAndMsg));
                else if (failed == Op.JoinRandom) Call(b => b.OnPhotonRandomJoinFailed(codeAndMsg));
                else Call(b => b.OnPhotonJoinRoomFailed(codeAndMsg));
                break;
            case Op.PlayerIn:
                if (room == null) break;
                var np = new PhotonPlayer((object[])m[2]);
                room.Add(np);
                Call(b => b.OnPhotonPlayerConnected(np));
                break;
            case Op.PlayerActive:
                if (p != null) p.IsInactive = (bool)m[3];
                break;
            case Op.PlayerOut:
                if (p == null) break;
                room.players.Remove(p);
                Call(b => b.OnPhotonPlayerDisconnected(p));
                break;
            // The master changes with no callback here; PUN raises OnMasterClientSwitched.
            case Op.Master:
                if (room != null) room.masterId = (int)m[2];
                break;
            case Op.RoomFlags:
                if (room != null) room.SetFlags((bool)m[2], (bool)m[3]);
                break;
            case Op.RoomProps:
                if (room == null) break;
                Hashtable h = ToHashtable(m[2]);
                Wire.Merge(room.CustomProperties, h);
                Call(b => b.OnPhotonCustomRoomPropertiesChanged(h));
                break;
            case Op.PlayerProps:
                if (p == null) break;
                Hashtable ph = ToHashtable(m[3]);
                Wire.Merge(p.CustomProperties, ph);
                Call(b => b.OnPhotonPlayerPropertiesChanged(new object[] { p, ph }));
                break;
        }
    }
}
