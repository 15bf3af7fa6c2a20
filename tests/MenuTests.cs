using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests {
    [Fact]
    public void JoinGameWithEmptyFieldsJoinsLocalhost() {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        MainMenu menu = new GameObject("Menu").AddComponent<MainMenu>();
        menu.netManager = new GameObject("NetworkManager").AddComponent<NetworkManager>();
        menu.nickname = menu.joinGameIP = menu.joinGamePort = menu.hostGamePort = menu.hostTimeLimit = menu.hostScoreLimit = menu.hostStartEndDelay = menu.hostAutoStartPlayers = menu.gameObject.AddComponent<InputField>();
        menu.JoinGame();
        Assert.Equal("localhost:7777", menu.netManager.networkAddress + ":" + menu.netManager.networkPort);
    }
}
