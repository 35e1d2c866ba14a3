// Stand-in for ExitGames.Client.Photon.Hashtable (Photon's property table) and Photon.PunBehaviour (the callbacks that NMPhoton overrides).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // As Photon's: a missing key reads as null.
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    /// <summary>
    /// PUN's PunBehaviour has more callbacks, such as OnLeftRoom, OnCreatedRoom and
    /// OnMasterClientSwitched; only these exist and are raised here.
    /// </summary>
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnectedFromPhoton() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
        public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
        public virtual void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged) { }
        public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
    }
}
