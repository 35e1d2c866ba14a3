// Stand-in for Photon PUN classic's PhotonPlayer: one object per player of the current room (the local one is PhotonNetwork.player).
using ExitGames.Client.Photon;
using PhotonWire;

public class PhotonPlayer
{
    internal bool isBot;

    public PhotonPlayer(bool isLocal, int actorID, string name)
    {
        IsLocal = isLocal;
        ID = actorID;
        NickName = name;
        CustomProperties = new Hashtable();
    }

    // From the server's snapshot: ID, nick, user id, inactive, props.
    internal PhotonPlayer(object[] s) : this(false, (int)s[0], (string)s[1])
    {
        UserId = (string)s[2];
        IsInactive = (bool)s[3];
        CustomProperties = PhotonNetwork.ToHashtable(s[4]);
    }

    public int ID { get; internal set; }
    public string NickName { get; set; }
    public string UserId { get; internal set; }
    public bool IsLocal { get; private set; }
    public bool IsInactive { get; internal set; }
    public Hashtable CustomProperties { get; internal set; }

    // As PUN classic: sent (not for the bot), applied here, and this client's callback raised at once.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (!isBot) PhotonNetwork.Send(Op.PlayerProps, ID, propertiesToSet);
        Wire.Merge(CustomProperties, propertiesToSet);
        PhotonNetwork.Call(b => b.OnPhotonPlayerPropertiesChanged(new object[] { this, propertiesToSet }));
    }

    // The player with the next higher ID in the room, else the lowest (inactive ones count); null when alone.
    public PhotonPlayer GetNext()
    {
        Room r = PhotonNetwork.room;
        if (r == null || r.players.Count < 2) return null;
        PhotonPlayer next = r.players.Find(p => p.ID > ID);
        return next ?? r.players[0];
    }

    public static PhotonPlayer Find(int ID)
    {
        return PhotonNetwork.room == null ? null : PhotonNetwork.room.players.Find(p => p.ID == ID);
    }
}
