// Stand-in for Photon's cloud (the Photon server): keeps rooms and relays their changes for the PUN classic stand-in in stubs/Photon.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using PhotonWire;

public class PhotonServer
{
    class Conn { public TcpClient Tcp; public string UserId, Nick; public Room Room; public Player Player; public int No; }
    class Player { public int Id; public string Nick, UserId; public bool Inactive; public long Dropped; public Conn Conn; public Dictionary<object, object> Props; }
    class Room
    {
        public string Name; public int Max, Ttl, Master, NextId = 1; public bool Open, Visible;
        public Dictionary<object, object> Props = new Dictionary<object, object>();
        public List<Player> Players = new List<Player>();
    }

    readonly object gate = new object();
    readonly List<Conn> conns = new List<Conn>();
    readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    readonly Stopwatch clock = new Stopwatch();
    TcpListener listener;
    Timer timer;
    int connNo, ticks;

    public int Port { get; private set; }

    int Now { get { return (int)clock.ElapsedMilliseconds; } }

    // dotnet run --project stubs/PhotonServer -- [--port 5055] [--host 127.0.0.1]
    public static void Main(string[] args)
    {
        int port = 5055;
        string host = "127.0.0.1";
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--host") host = args[i + 1];
        }
        new PhotonServer().Start(port, host);
        Thread.Sleep(Timeout.Infinite);
    }

    // Port 0 picks a free port; returns the port listened on.
    public int Start(int port = 5055, string host = "127.0.0.1")
    {
        IPAddress ip;
        if (!IPAddress.TryParse(host, out ip)) ip = Dns.GetHostAddresses(host)[0];
        listener = new TcpListener(ip, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        clock.Start();
        timer = new Timer(_ => Tick(), null, 250, 250);
        new Thread(Accept) { IsBackground = true }.Start();
        Log("listening on " + host + ":" + Port);
        return Port;
    }

    public void Stop()
    {
        timer.Dispose();
        listener.Stop();
        lock (gate)
        {
            foreach (Conn c in conns) c.Tcp.Close();
            rooms.Clear();
        }
        Log("stopped");
    }

    void Accept()
    {
        try
        {
            while (true)
            {
                var c = new Conn { Tcp = listener.AcceptTcpClient() };
                c.Tcp.NoDelay = true;
                new Thread(() => Serve(c)) { IsBackground = true }.Start();
            }
        }
        catch (Exception) { }
    }

    void Serve(Conn c)
    {
        try
        {
            var r = new BinaryReader(new BufferedStream(c.Tcp.GetStream()));
            while (true)
            {
                var m = (object[])Wire.Read(r);
                lock (gate) Handle(c, (Op)(int)m[0], m);
            }
        }
        catch (Exception) { }
        lock (gate)
        {
            if (conns.Remove(c))
            {
                Log("disconnect #" + c.No + " " + c.Nick);
                if (c.Room != null) Exit(c, true);
                Counts();
            }
            c.Tcp.Close();
        }
    }

    void Handle(Conn c, Op op, object[] m)
    {
        Room room = c.Room;
        switch (op)
        {
            // Any Hello is accepted: no app id, app version or authentication is checked, whereas
            // the Photon cloud refuses a client without a valid app id.
            case Op.Hello:
                c.UserId = (string)m[2];
                c.Nick = (string)m[3];
                c.No = ++connNo;
                conns.Add(c);
                Log("connect #" + c.No + " " + c.Nick + " (" + c.UserId + ")");
                Send(c, Op.Welcome, conns.Count);
                Counts();
                break;
            case Op.JoinRandom:
            case Op.Create:
            case Op.Join:
            case Op.Rejoin:
                c.Nick = (string)m[2];
                string name = op == Op.JoinRandom ? null : (string)m[4], err = null;
                int code = 0;
                Room r = null;
                if (room != null) { code = 32767; err = "Already in a room"; }
                else if (op == Op.JoinRandom)
                {
                    // Random matchmaking takes the first open, visible room that is not full and
                    // applies no filter on room properties, unlike Photon's random join, which can
                    // require expected custom room properties.
                    r = rooms.Values.FirstOrDefault(x => x.Open && x.Visible && !Full(x));
                    if (r == null) { code = 32760; err = "No match found"; }
                }
                else if (op == Op.Create)
                {
                    if (string.IsNullOrEmpty(name)) name = Guid.NewGuid().ToString("N");
                    if (rooms.ContainsKey(name)) { code = 32766; err = "A game with the specified id already exist."; }
                    else
                    {
                        r = rooms[name] = new Room { Name = name, Max = (int)m[5], Open = (bool)m[6], Visible = (bool)m[7], Ttl = (int)m[8] };
                        Wire.Merge(r.Props, (Dictionary<object, object>)m[9]);
                        Log("room " + name + " created by " + c.Nick);
                    }
                }
                else if (!rooms.TryGetValue(name, out r)) { code = 32758; err = "Game does not exist"; }
                else if (r.Players.Exists(p => p.UserId == c.UserId)) { }
                else if (op == Op.Rejoin) { code = 32748; err = "Not in this room"; r = null; }
                else if (!r.Open) { code = 32764; err = "Game closed"; r = null; }
                else if (Full(r)) { code = 32765; err = "Game full"; r = null; }
                if (r == null) Send(c, Op.Failed, (int)op, code, err);
                else Enter(c, r, (Dictionary<object, object>)m[3]);
                break;
            case Op.Leave:
                if (room != null) Exit(c, (bool)m[2]);
                Send(c, Op.Left);
                break;
            case Op.RoomProps:
                if (room == null) break;
                Wire.Merge(room.Props, (Dictionary<object, object>)m[2]);
                Others(room, c, Op.RoomProps, m[2]);
                break;
            case Op.PlayerProps:
                Player pl = room == null ? null : room.Players.Find(p => p.Id == (int)m[2]);
                if (pl == null) break;
                Wire.Merge(pl.Props, (Dictionary<object, object>)m[3]);
                Others(room, c, Op.PlayerProps, m[2], m[3]);
                break;
            case Op.RoomFlags:
                if (room == null) break;
                room.Open = (bool)m[2];
                room.Visible = (bool)m[3];
                Log("room " + room.Name + (room.Open ? " open" : " closed") + (room.Visible ? ", visible" : ", hidden"));
                Others(room, c, Op.RoomFlags, m[2], m[3]);
                break;
        }
    }

    static bool Full(Room r)
    {
        return r.Max > 0 && r.Players.Count >= r.Max;
    }

    // Joins c to r, or brings its user's player back (rejoin, or a new connection of the same user).
    void Enter(Conn c, Room r, Dictionary<object, object> props)
    {
        Player p = r.Players.Find(x => x.UserId == c.UserId);
        if (p != null)
        {
            if (p.Conn != null && p.Conn != c) p.Conn.Room = null;
            p.Inactive = false;
            Log(c.Nick + " rejoined " + r.Name + " as " + p.Id);
            Others(r, c, Op.PlayerActive, p.Id, false);
        }
        else
        {
            p = new Player { Id = r.NextId++, UserId = c.UserId, Nick = c.Nick, Props = new Dictionary<object, object>() };
            Wire.Merge(p.Props, props);
            r.Players.Add(p);
            Log(c.Nick + " joined " + r.Name + " as " + p.Id);
            Others(r, c, Op.PlayerIn, (object)Snap(p));
        }
        p.Conn = c;
        c.Room = r;
        c.Player = p;
        UpdateMaster(r);
        Send(c, Op.Joined, r.Name, r.Max, r.Open, r.Visible, r.Ttl, r.Props, r.Master, p.Id,
            r.Players.Select(x => (object)Snap(x)).ToArray());
    }

    static object[] Snap(Player p)
    {
        return new object[] { p.Id, p.Nick, p.UserId, p.Inactive, p.Props };
    }

    // Leaves for good, or stays inactive for the room's player ttl.
    void Exit(Conn c, bool becomeInactive)
    {
        Room r = c.Room;
        Player p = c.Player;
        c.Room = null;
        p.Conn = null;
        // Only a positive player ttl keeps a leaving player as inactive; a negative ttl, which
        // Photon treats as keeping inactive players without limit, removes the player here at
        // once.
        if (becomeInactive && r.Ttl > 0)
        {
            p.Inactive = true;
            p.Dropped = Now;
            Log(p.Nick + " inactive in " + r.Name);
            Others(r, null, Op.PlayerActive, p.Id, true);
        }
        else Remove(r, p, " left ");
        UpdateMaster(r);
    }

    void Remove(Room r, Player p, string why)
    {
        r.Players.Remove(p);
        Log(p.Nick + why + r.Name);
        Others(r, null, Op.PlayerOut, p.Id);
        // A room is dropped as soon as its last player is removed; there is no counterpart of
        // Photon's empty room ttl, which can keep an empty room alive for a while, and inactive
        // players still count as present.
        if (r.Players.Count == 0 && rooms.Remove(r.Name)) Log("room " + r.Name + " removed");
    }

    // The master client is the lowest active ID; it moves only when the master leaves or drops.
    void UpdateMaster(Room r)
    {
        Player m = r.Players.Find(x => x.Id == r.Master);
        if (m != null && !m.Inactive) return;
        Player a = r.Players.Find(x => !x.Inactive);
        if (a == null) return;
        r.Master = a.Id;
        Others(r, null, Op.Master, a.Id);
    }

    void Tick()
    {
        lock (gate)
        {
            foreach (Room r in rooms.Values.ToList())
            {
                foreach (Player p in r.Players.Where(x => x.Inactive && Now - x.Dropped >= r.Ttl).ToList()) Remove(r, p, " timed out of ");
            }
            if (++ticks % 4 == 0) Counts();
        }
    }

    void Counts()
    {
        foreach (Conn c in conns) Send(c, Op.Count, conns.Count);
    }

    void Others(Room r, Conn except, Op op, params object[] args)
    {
        foreach (Player p in r.Players)
        {
            if (p.Conn != null && p.Conn != except) Send(p.Conn, op, args);
        }
    }

    void Send(Conn c, Op op, params object[] args)
    {
        try
        {
            byte[] b = Wire.Pack(op, Now, args);
            c.Tcp.GetStream().Write(b, 0, b.Length);
        }
        catch (Exception) { }
    }

    static void Log(string line)
    {
        Console.WriteLine("[photon] " + line);
    }
}
