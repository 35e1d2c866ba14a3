/*
 * Keeps a match's shared state in the Photon room's custom properties and exposes it as typed
 * properties, plus one ready flag on the local player's own properties. Getters read the room
 * hashtable directly, and most fall back to a default when their key is absent. Setters build a
 * one-key hashtable and pass it to NMPhoton.Instance. myLocalPlayer must be assigned before the
 * turn, sign and win-count members are read, since they compare against it or build keys from its
 * ID.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using ExitGames.Client.Photon;
using DG.Tweening;
using GameSparks.Api;
using GameSparks.Core;
using GameSparks.Api.Requests;
using UnityEngine.SceneManagement;

public class PhotonPlayerExtension : MonoBehaviour {

	private PhotonPlayer _myLocalPlayer;
	protected PhotonPlayer myLocalPlayer{get{ return _myLocalPlayer;}set{_myLocalPlayer=value;}}



	public bool isMyTurn{ get{ return _myLocalPlayer == pnCurrentTurnPlayer; } }
	/// <summary>
	/// The winner is stored by player ID under "WP"; null is written as 0 rather than removing the
	/// key, so afterwards the getter still finds the key and calls Find with 0.
	/// </summary>
	protected PhotonPlayer pnWinPlayer{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("WP")) {
				var value = (int)PhotonNetwork.room.CustomProperties ["WP"];
				return PhotonPlayer.Find (value);
			}
			return null;
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("WP", value==null?0:value.ID);
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}
	/// <summary>
	/// Write-only; the flag goes to the local player's properties, not the room's.
	/// </summary>
	protected bool pnReadyToRematch{
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("PR", value);
			NMPhoton.Instance.SetPlayerCustomProperty (hash);
		}
	}
	/// <summary>
	/// Until "TP" is written the master client holds the turn, and the setter ignores null, so the
	/// key can change but never be cleared.
	/// </summary>
	protected PhotonPlayer pnCurrentTurnPlayer{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("TP")) {
				var value = (int)PhotonNetwork.room.CustomProperties ["TP"];
				return PhotonPlayer.Find (value) ;
			}
			return PhotonNetwork.masterClient;

		}
		set{
			if (value == null)
				return;
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("TP", value.ID);
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}

	/// <summary>
	/// Each player's count lives under "GW" plus its ID, so player 2 uses "GW2"; a missing key
	/// reads as zero wins.
	/// </summary>
	protected int pnLocalWinCount{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("GW" + myLocalPlayer.ID)) {
				return (int)PhotonNetwork.room.CustomProperties ["GW" + myLocalPlayer.ID];
			}
			return 0;
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("GW" + myLocalPlayer.ID, value );

			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}
	protected int pnOpponentWinCount{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("GW" + opponentPlayer.ID)) {
				return (int)PhotonNetwork.room.CustomProperties ["GW" + opponentPlayer.ID];
			}
			return 0;
		}

	}
	/// <summary>
	/// Uses the player after the local one, falling back to NMPhoton.Instance.GetOpponentPlayer()
	/// when GetNext returns null.
	/// </summary>
	protected PhotonPlayer opponentPlayer{
		get{ 
			return _myLocalPlayer.GetNext () == null ? NMPhoton.Instance.GetOpponentPlayer() : _myLocalPlayer.GetNext ();
		}
	}

	public SquareState localPlayerSign{ get{ return _myLocalPlayer == firstPlayerTurn ?  SquareState.circle : SquareState.cross;} }
	/// <summary>
	/// Reading this can write: when "CS" is absent the getter stores the master client's ID and
	/// returns the master client, who then plays circle.
	/// </summary>
	protected PhotonPlayer firstPlayerTurn{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("CS")) {
				var value = (int)PhotonNetwork.room.CustomProperties ["CS"];
				return PhotonPlayer.Find (value) ;
			}
			
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("CS", PhotonNetwork.masterClient.ID );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
			return PhotonNetwork.masterClient;

		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("CS", value==null?0:value.ID );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}
	public SquareState oppositePlayerSign{ get{ return localPlayerSign == SquareState.cross ? SquareState.circle : SquareState.cross;} }

	/// <summary>
	/// The "as" cast gives null rather than an exception when the stored value is not a byte array.
	/// </summary>
	protected byte[] pnGridData{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("GD")) {
				return PhotonNetwork.room.CustomProperties ["GD"] as byte[];

			}
			return null;
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("GD",value );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}

	protected byte[] pnWinGridData{
		get{ 
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("WG")) {
				return PhotonNetwork.room.CustomProperties ["WG"] as byte[] ;
			}
			return null;
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("WG",value );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}

	// Turn Variable

	protected float elapsedTimeInTurn{
		get{
			// Converts milliseconds to seconds: a start of 10000 and a current time of 12500 give
			// 2.5.
			return (PhotonNetwork.ServerTimestamp - pnTurnStartTime) / 1000f;

		}
	}

	public float RemainingSecondsInTurn{
		get{
			// With a 15 s turn, 2.5 s elapsed leaves 12.5, and 20 s elapsed clamps to 0.
			return Mathf.Max (0, pnTurnDuration - Mathf.Abs (elapsedTimeInTurn));
		}
	}

	protected bool isTurnTimeOut{ get{ return RemainingSecondsInTurn <= 0f; } }


	protected float pnTurnStartTime{ 
		get{
			// Without "ST" the start counts as now, so the whole duration remains; a stored value
			// must be a boxed float for this cast.
			if (PhotonNetwork.room.CustomProperties.ContainsKey ("ST")) {
				return (float)PhotonNetwork.room.CustomProperties ["ST"];
			}

			return PhotonNetwork.ServerTimestamp ;
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("ST", value );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}


	public float pnTurnDuration
	{ 
		get{
			// Unlike the other getters there is no key check, so "TD" must already hold a float.
			return (float)PhotonNetwork.room.CustomProperties ["TD"];
		}
	}

	public int GameCount{
		get{
			return (int) PhotonNetwork.room.CustomProperties ["GT"];
		}
		set{
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable ();
			hash.Add ("GT", value );
			NMPhoton.Instance.SetRoomCustomProperty(hash);
		}
	}
}
