// Stand-in for Photon PUN classic's Room, RoomOptions, TypedLobby and AuthenticationValues.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using PhotonWire;

public class Room
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int masterId;
    bool open, visible;

    // From the server's Joined message: name, max, open, visible, ttl, props, master, my ID, players.
    internal Room(object[] m)
    {
        Name = (string)m[2];
        MaxPlayers = (int)m[3];
        open = (bool)m[4];
        visible = (bool)m[5];
        CustomProperties = PhotonNetwork.ToHashtable(m[7]);
        masterId = (int)m[8];
        foreach (object[] s in (object[])m[10])
        {
            if ((int)s[0] != (int)m[9]) Add(new PhotonPlayer(s));
            else
            {
                PhotonPlayer me = PhotonNetwork.player;
                me.ID = (int)m[9];
                me.IsInactive = false;
                me.CustomProperties = PhotonNetwork.ToHashtable(s[4]);
                Add(me);
            }
        }
    }

    public string Name { get; private set; }
    public int MaxPlayers { get; private set; }
    public int PlayerCount { get { return players.Count; } }
    public Hashtable CustomProperties { get; private set; }
    /// <summary>
    /// The setter calls PhotonNetwork.Send on every set, even one that leaves the value unchanged,
    /// unlike PUN classic, which sends IsOpen only when it changes.
    /// </summary>
    public bool IsOpen { get { return open; } set { open = value; PhotonNetwork.Send(Op.RoomFlags, open, visible); } }

    // As PUN classic: sent, applied here, and this client's callback raised at once; a key set to null is removed.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        PhotonNetwork.Send(Op.RoomProps, propertiesToSet);
        Wire.Merge(CustomProperties, propertiesToSet);
        PhotonNetwork.Call(b => b.OnPhotonCustomRoomPropertiesChanged(propertiesToSet));
    }

    internal void SetFlags(bool isOpen, bool isVisible)
    {
        open = isOpen;
        visible = isVisible;
    }

    internal void Add(PhotonPlayer p)
    {
        players.Add(p);
        players.Sort((a, b) => a.ID.CompareTo(b.ID));
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool IsOpen = true;
    public bool IsVisible = true;
    public int PlayerTtl;
    public Hashtable CustomRoomProperties;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class AuthenticationValues
{
    public AuthenticationValues(string userId)
    {
        UserId = userId;
    }

    public string UserId { get; set; }
}
