// Stand-in for Photon PUN: an in-process cloud, not a server. The local client plays through it; the other player of a match is played by the host through the Other* calls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum PhotonTargets { All, Others, MasterClient }

public enum PhotonLogLevel { ErrorsOnly, Informational, Full }

public class PhotonPlayer
{
	public string name = string.Empty;
	public bool isMasterClient;
	public override string ToString() { return name; }
}

public class RoomInfo
{
	public string name;
	public int maxPlayers;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	public int playerCount { get { return players.Count; } }
}

public class Room : RoomInfo { }

public class PhotonMessageInfo
{
	public PhotonPlayer sender;
}

public class PhotonView : MonoBehaviour
{
	public PhotonPlayer owner;
	public bool isMine { get { return owner == PhotonNetwork.player; } }

	// With All the method runs on this client at once; nobody else runs in this process.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		// In this stub, MasterClient also runs the method locally even when this client is not the
		// master, whereas PUN delivers it only to the master client.
		if (target != PhotonTargets.Others) Run(methodName, PhotonNetwork.player, parameters);
	}

	internal void Run(string methodName, PhotonPlayer sender, object[] parameters)
	{
		foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToList())
			foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (m.Name == methodName && m.IsDefined(typeof(RPC)))
				{
					object[] args = m.GetParameters().Length > parameters.Length ? parameters.Append(new PhotonMessageInfo { sender = sender }).ToArray() : parameters;
					Engine.Invoke(b, m, args);
				}
	}
}

public static class PhotonNetwork
{
	public static PhotonLogLevel logLevel;
	public static bool connected, isMessageQueueRunning = true;
	public static Room room;
	public static readonly PhotonPlayer player = new PhotonPlayer();
	public static PhotonPlayer other;
	static readonly List<Room> rooms = new List<Room>();
	static string otherPrefab;

	public static string playerName { get { return player.name; } set { player.name = value; } }
	public static bool isMasterClient { get { return player.isMasterClient; } }
	public static int countOfRooms { get { return rooms.Count; } }
	public static RoomInfo[] GetRoomList() { return rooms.ToArray(); }
	// Nothing travels: there is no delay to measure.
	public static int GetPing() { return 0; }

	static void Send(string callback, params object[] args) { Engine.Later(() => Engine.Broadcast(callback, args)); }

	public static void ConnectUsingSettings(string gameVersion)
	{
		connected = true;
		Send("OnConnectedToPhoton");
		Send("OnReceivedRoomListUpdate");
	}

	/// <summary>
	/// In this stub, isVisible and isOpen are ignored and the new room is not added to the room
	/// list, unlike PUN, where a visible room is listed in the lobby.
	/// </summary>
	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		room = new Room { name = roomName, maxPlayers = maxPlayers };
		room.players.Add(player);
		player.isMasterClient = true;
		Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	public static void JoinRoom(string roomName)
	{
		Room r = rooms.FirstOrDefault(x => x.name == roomName);
		if (r == null || r.playerCount >= r.maxPlayers)
		{
			Send("OnPhotonJoinRoomFailed");
			return;
		}
		room = r;
		player.isMasterClient = false;
		r.players.Add(player);
		Send("OnJoinedRoom");
		Engine.Later(() => Spawn(otherPrefab, other));
	}

	public static void Disconnect()
	{
		connected = false;
		room = null;
		player.isMasterClient = false;
		Send("OnDisconnectedFromPhoton");
	}

	/// <summary>
	/// In this stub, group is ignored, unlike PUN, which assigns the new PhotonView to that group.
	/// </summary>
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		return Spawn(prefabName, player, position, rotation);
	}

	static GameObject Spawn(string prefabName, PhotonPlayer owner, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion))
	{
		GameObject o = (GameObject)Object.Instantiate(Resources.Load(prefabName), position, rotation);
		o.GetComponent<PhotonView>().owner = owner;
		return o;
	}

	// The other player, as the host plays them: they open a room (full when it already holds two), join ours, send RPCs and leave.
	public static void OtherOpensRoom(string roomName, string otherName, string prefabName, bool full)
	{
		other = new PhotonPlayer { name = otherName, isMasterClient = true };
		otherPrefab = prefabName;
		Room r = new Room { name = roomName, maxPlayers = 2 };
		r.players.Add(other);
		if (full) r.players.Add(new PhotonPlayer { name = "guest" });
		rooms.Add(r);
		Send("OnReceivedRoomListUpdate");
	}

	public static void OtherJoins(string otherName, string prefabName)
	{
		other = new PhotonPlayer { name = otherName };
		room.players.Add(other);
		Spawn(prefabName, other);
		Send("OnPhotonPlayerConnected", other);
	}

	public static void OtherRPC(string objectName, string methodName, params object[] parameters)
	{
		GameObject.Find(objectName).GetComponent<PhotonView>().Run(methodName, other, parameters);
	}

	public static void OtherLeaves()
	{
		room.players.Remove(other);
		player.isMasterClient = true;
		foreach (GameObject o in Engine.Live().Where(o => o.GetComponent<PhotonView>() && o.GetComponent<PhotonView>().owner == other)) Object.Destroy(o);
		Send("OnPhotonPlayerDisconnected", other);
	}

	public static void reset()
	{
		connected = false;
		room = null;
		rooms.Clear();
		player.isMasterClient = false;
		player.name = string.Empty;
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}
