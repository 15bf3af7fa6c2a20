// Stand-in for Unity's UNET: one process, so a ClientRpc or Command call runs at once and nothing is sent.
using System;
using System.Linq;

namespace UnityEngine.Networking;
public class SyncVarAttribute : Attribute { }
public class ClientRpcAttribute : Attribute { }
public class CommandAttribute : Attribute { }

public record struct NetworkInstanceId(uint Value);

public class NetworkIdentity : Component {
    static uint lastId;
    /// <summary>
    /// Ids are numbered at construction here; UNET assigns them when the object is spawned.
    /// </summary>
    public NetworkInstanceId netId = new NetworkInstanceId(++lastId);
    public bool isLocalPlayer;
}

public class NetworkBehaviour : MonoBehaviour {
    public bool isServer => NetworkServer.active;
    public bool isLocalPlayer => GetComponent<NetworkIdentity>().isLocalPlayer;
    public NetworkInstanceId netId => GetComponent<NetworkIdentity>().netId;
}

public static class NetworkServer {
    public static bool active;
    /// <summary>
    /// Empty here; UNET's Spawn creates the object on the clients.
    /// </summary>
    public static void Spawn(GameObject obj) { }
    public static void Destroy(GameObject obj) => Object.Destroy(obj);
}

public static class ClientScene {
    public static GameObject FindLocalObject(NetworkInstanceId netId) => Engine.objects.FirstOrDefault(o => o.GetComponent<NetworkIdentity>()?.netId == netId);
}

public class NetworkClient {
    public bool isConnected = true;
    public void Disconnect() => isConnected = false;
}

public class NetworkManager : MonoBehaviour {
    public int networkPort = 7777;
    public string networkAddress = "localhost";
    public NetworkClient client;
    public void StartHost() {
        NetworkServer.active = true;
        client = new NetworkClient();
    }
    public void StartClient() => client = new NetworkClient();
    public void StopHost() {
        NetworkServer.active = false;
        client.Disconnect();
    }
}
