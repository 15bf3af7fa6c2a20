/*
 * Drives the game's scripts through whole engine frames and checks menus, rounds, HUD, weapons,
 * explosions, pickups, movement, camera, footsteps and disconnects by what they leave in the
 * scene. Menu empties the scene and prefs before building the main menu; Host then goes through
 * the menu into a hosted or joined game with Ace as the local player and Bot six units along x.
 * Run plays 0.02-second frames, pressing the given inputs again on each because a frame clears
 * them. Tests run one at a time since they share the engine's static scene, input and prefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    HUDManager hud;
    GameController game;
    GameObject me, bot;

    static MainMenu Menu(Action saved = null) {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        // Runs after prefs are wiped and before the menu is built, so whatever it saves is what
        // the menu loads.
        saved?.Invoke();
        MainMenu menu = Scenes.Menu();
        Engine.Frame(0.02f);
        return menu;
    }

    static void Run(float seconds, params object[] pressed) {
        // Frames are counted by rounding, so Run(2.9f) gives 145 frames of 0.02 s and Run(0.1f)
        // gives 5.
        for (int i = 0; i < Math.Round(seconds / 0.02f); i++) {
            Input.pressed.UnionWith(pressed);
            Engine.Frame(0.02f);
        }
    }

    // the menu's Host (or Join), then the game scene with the local player and a remote one
    void Host(bool server = true, string timeLimit = "", string scoreLimit = "", string startEndDelay = "", string autoStartPlayers = "") {
        MainMenu menu = Menu();
        menu.nickname.text = "Ace";
        menu.hostTimeLimit.text = timeLimit;
        menu.hostScoreLimit.text = scoreLimit;
        menu.hostStartEndDelay.text = startEndDelay;
        menu.hostAutoStartPlayers.text = autoStartPlayers;
        if (server) menu.StartGame(); else menu.JoinGame();
        UnityEngine.Object.Destroy(menu.gameObject);
        hud = Scenes.Game();
        game = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        me = Scenes.Player(true, 0, 0);
        bot = Scenes.Player(false, 6, 0);
        bot.GetComponent<Movement>().nickname = "Bot";
        // One frame so every new object runs Start before a test looks at it.
        Run(0.02f);
    }

    string Message => hud.roundStartEnd.transform.GetChild(1).GetComponent<Text>().text;
    Health Hp(GameObject player) => player.GetComponent<Health>();
    NetworkInstanceId Id(GameObject player) => player.GetComponent<NetworkIdentity>().netId;
    string Scores => string.Join(" ", game.GetPlayerScores().Cast<string>());
    string Holding => me.GetComponent<Shooting>().GetCurWpn().name;
    void Give(GameObject weapon) => me.GetComponent<Shooting>().CmdPickUpWeapon(weapon, me.GetComponent<Shooting>().GetCurWpn());

    [Fact]
    public void MenuRestoresSavedPrefsAndSavesFilledFields() {
        MainMenu m = Menu(() => {
            PlayerPrefs.SetString("nickname", "Ace");
            PlayerPrefs.SetString("joinIP", "gamehost");
            foreach (string key in new[] { "joinPort", "hostPort", "timeLimit", "scoreLimit", "startEndDelay", "autoStartPlayers" }) {
                // Each int key stores its own length, so the assert can tell the fields apart:
                // joinPort and hostPort 8, timeLimit 9, scoreLimit 10, startEndDelay 13,
                // autoStartPlayers 16.
                PlayerPrefs.SetInt(key, key.Length);
            }
        });
        InputField[] fields = { m.nickname, m.joinGameIP, m.joinGamePort, m.hostGamePort, m.hostTimeLimit, m.hostScoreLimit, m.hostStartEndDelay, m.hostAutoStartPlayers };
        Assert.Equal("Ace gamehost 8 8 9 10 13 16", string.Join(" ", fields.Select(f => f.text)));
        // The asserts expect a blank field to leave its saved value alone and a filled one to
        // replace it once quitting saves.
        m.joinGameIP.text = "";
        m.hostTimeLimit.text = "5";
        Application.Quit();
        m.SaveNickname("Zed");
        Assert.Equal("gamehost 5 Zed", PlayerPrefs.GetString("joinIP") + " " + PlayerPrefs.GetInt("timeLimit") + " " + PlayerPrefs.GetString("nickname"));
    }

    [Fact]
    public void ShowJoinSettingsSwitchesPanelsAndTabs() {
        MainMenu m = Menu();
        string Tabs() => $"{m.joinSettings.activeSelf} {m.joinButton.transform.localPosition.x} {m.joinButton.GetComponent<Image>().sprite.name} "
            + $"{m.hostSettings.activeSelf} {m.hostButton.transform.localPosition.x} {m.hostButton.GetComponent<Image>().sprite.name}";
        m.ShowJoinSettings(false);
        Assert.Equal("False 90 TabClosed True 120 TabOpen", Tabs());
        m.ShowJoinSettings(true);
        Assert.Equal("True 120 TabOpen False 90 TabClosed", Tabs());
    }

    [Fact]
    public void StartGameHostsAndJoinGameJoinsTheSavedServerOrLocalhost() {
        MainMenu menu = Menu();
        string Server() => NetworkServer.active + " " + menu.netManager.networkAddress + ":" + menu.netManager.networkPort;
        menu.joinGameIP.text = "gamehost";
        menu.joinGamePort.text = "7002";
        menu.JoinGame();
        Assert.Equal("False gamehost:7002", Server());
        PlayerPrefs.DeleteAll();
        menu.joinGameIP.text = "";
        // With prefs wiped, a blank IP and a port that is not a number, hosting keeps the last
        // address and falls back to port 7777; joining then uses localhost.
        menu.joinGamePort.text = "x";
        menu.StartGame();
        Assert.Equal("True gamehost:7777", Server());
        menu.JoinGame();
        Assert.Equal("True localhost:7777", Server());
        menu.hostGamePort.text = "7001";
        menu.StartGame();
        Assert.Equal("True localhost:7001", Server());
    }

    [Fact]
    public void RoundStartsAfterTheCountdownOnceEnoughPlayersAreIn() {
        // Three players are needed but only two are in, so no countdown runs; the third player
        // starts the 3-second countdown, and after 2.9 s the remaining 0.1 s still shows as 1
        // second.
        Host(startEndDelay: "3", autoStartPlayers: "3");
        Run(5);
        Assert.Equal("Waiting for more players", Message);
        Scenes.Player(false, -6, 0);
        Run(2.9f);
        Assert.Equal("The round will start in 1 seconds", Message);
        Assert.False(game.GetRoundStarted());
        Run(0.2f);
        Assert.True(game.GetRoundStarted());
    }

    [Fact]
    public void ScoreLimitEndsTheRoundAndTheNextStartsAfterTheDelay() {
        // A limit of 1 ends the round on the first kill; after the 2-second pause the new round
        // starts with both tallies cleared.
        Host(scoreLimit: "1", startEndDelay: "2");
        hud.HostStartEndRound();
        Hp(bot).TakeDamage(100, Id(me));
        Run(0.02f);
        Assert.True(game.GetRoundEnded() && hud.scoreboard.activeSelf);
        Assert.Equal("Next round will start in 2 seconds", Message);
        Run(2);
        Assert.True(game.GetRoundStarted());
        Assert.Equal("Ace 0 0 Bot 0 0", Scores);
    }

    [Fact]
    public void HostStartsAndEndsRoundsAndTheTimeLimitEndsThem() {
        Host(timeLimit: "1");
        // Nothing starts on its own here because no auto-start count was given.
        Run(10);
        Assert.Equal("Waiting for host to start", Message);
        hud.HostStartEndRound();
        // The 1-minute limit means 60 s: 59.9 s is short of it and 0.2 s more passes it.
        Run(59.9f);
        Assert.False(game.GetRoundEnded());
        Run(0.2f);
        Assert.True(game.GetRoundEnded());
        Run(5);
        Assert.Equal("Waiting for host to start next round", Message);
        hud.HostStartEndRound();
        Assert.True(game.GetRoundStarted());
        hud.HostStartEndRound();
        Assert.True(game.GetRoundEnded());
        // Started again, the round is ended through the HUD's EndRound instead of the toggle.
        hud.HostStartEndRound();
        hud.EndRound();
        Assert.True(game.GetRoundEnded());
    }

    [Fact]
    public void HudShowsScoreboardWhileHeldAndEscapeTogglesTheMenu() {
        Host();
        hud.HostStartEndRound();
        Run(0.02f);
        Assert.False(hud.scoreboard.activeSelf || hud.roundStartEnd.activeSelf);
        // The Scoreboard button is pressed for one frame, and the board shows while it is down;
        // Escape then opens the menu and hides the board.
        Run(0.02f, "Scoreboard");
        Assert.True(hud.scoreboard.activeSelf);
        Run(0.02f, KeyCode.Escape);
        Assert.True(hud.escMenu.activeSelf && !hud.scoreboard.activeSelf);
        Run(0.02f, KeyCode.Escape);
        Assert.False(hud.escMenu.activeSelf);
    }

    [Fact]
    public void ScoreboardRowsShowKillsDeathsAndKd() {
        Host();
        // Ace gets 2 kills and no deaths, Bot 1 kill and 2 deaths, so the K/D column reads 2
        // (kills alone without deaths) and 1/2 = 0.5; the third row stays off.
        game.RpcIncrementScore(Id(me));
        game.RpcIncrementScore(Id(me));
        game.RpcIncrementScore(Id(bot));
        game.RpcIncrementDeaths(Id(bot));
        game.RpcIncrementDeaths(Id(bot));
        Run(0.02f);
        string Row(int i) => string.Join(" ", Enumerable.Range(0, 4).Select(c => hud.players[i].transform.GetChild(4).GetChild(c).GetComponent<Text>().text));
        Assert.Equal("Ace 2 0 2", Row(0));
        Assert.Equal("Bot 1 2 0.5", Row(1));
        Assert.False(hud.players[2].activeSelf);
    }

    [Fact]
    public void FireHitsWhereThePlayerFacesForTwentyWithBlood() {
        Host();
        // Facing +x points Ace at Bot, 6 units off; the 0.6 s of Fire1 is expected to land two
        // 20-point hits, taking Bot from 100 to 60.
        me.transform.forward = new Vector3(1, 0, 0);
        Run(0.6f, "Fire1");
        Run(1);
        Assert.Equal(60, Hp(bot).curHealth);
        Assert.NotNull(GameObject.Find("BloodHit"));
    }

    [Fact]
    public void KilledPlayerRespawnsAfterFiveSeconds() {
        Host();
        Give(Scenes.rifle);
        me.transform.position = new Vector3(0, 0, 30);
        Hp(me).TakeDamage(100, Id(bot));
        Run(0.02f);
        // A dead player loses its collider and its first child is hidden, and the death and kill
        // show in the tallies.
        Assert.False(me.GetComponent<Collider>().enabled || me.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal("Ace 0 1 Bot 1 0", Scores);
        CameraFollow view = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
        // While dead the camera follows the killer, and goes back to Ace after the respawn.
        Assert.Equal(bot.transform, view.target);
        Run(5);
        // After 5 s Ace is back 5 units from the origin along x, at full health and with the
        // pistol instead of the rifle.
        Assert.Equal(5, Math.Abs(me.transform.position.x));
        Assert.Equal(100, Hp(me).curHealth);
        Assert.Equal("Pistol", Holding);
        Assert.Equal(me.transform, view.target);
    }

    [Fact]
    public void ExplosionDamageFallsOffWithDistanceIsBlockedByWallsAndPushes() {
        Host();
        // The blast at z -20 is 3 units from Ace and 5 from Bot, so the expected health means 105
        // damage at 3 units and 75 at 5; a wall sphere shields the player at z -14 and the crate
        // is pushed along +z.
        me.transform.position = new Vector3(0, 0, -17);
        bot.transform.position = new Vector3(0, 0, -25);
        Rigidbody pushed = new GameObject("Crate").AddComponent<Rigidbody>();
        pushed.gameObject.AddComponent<SphereCollider>().transform.position = me.transform.position;
        Health walled = Hp(Scenes.Player(false, 0, -14));
        new GameObject("Wall").AddComponent<SphereCollider>().transform.position = new Vector3(0, 1.125f, -15.5f);
        Run(0.02f);
        UnityEngine.Object.Instantiate(Scenes.explosion, new Vector3(0, 0, -20), Quaternion.identity).GetComponent<Explosion>().SetOwner(Id(bot));
        Run(0.02f);
        Assert.Equal(-5, Hp(me).curHealth, 3);
        Assert.Equal(25, Hp(bot).curHealth, 3);
        Assert.Equal(100, walled.curHealth);
        Assert.True(pushed.velocity.z > 0);
    }

    [Fact]
    public void GrenadeExplodesAfterThreeSecondsAndFlamesBurnThirtyASecond() {
        Host();
        me.transform.forward = new Vector3(1, 0, 0);
        Give(Scenes.grenadeLauncher);
        // The grenade is fired once; no explosion exists at 2.9 s and one does 0.2 s later.
        Run(0.02f, "Fire1");
        Run(2.9f);
        Assert.Null(GameObject.Find("Explosion"));
        Run(0.2f);
        Assert.NotNull(GameObject.Find("Explosion"));
        Give(Scenes.flamer);
        Run(0.02f, "Fire1");
        // Waits up to 50 frames for the first burn, which takes Bot to 80; 0.2 s more costs 6,
        // that is 30 per second.
        for (int i = 0; i < 50 && Hp(bot).curHealth == 100; i++) {
            Run(0.02f);
        }
        Assert.Equal(80, Hp(bot).curHealth);
        Run(0.2f);
        Assert.Equal(74, Hp(bot).curHealth, 2);
    }

    [Fact]
    public void ItemSpawnerFillsItsSlotAndAPlayerWhoWalksInHoldsTheItem() {
        Host();
        Transform slot = GameObject.Find("ItemSpawner").GetComponent<ItemSpawner>().itemSlot;
        // The slot stays empty for the first 5 s, then holds a rifle.
        Run(4.9f);
        Assert.False(slot.childCount > 0 || slot.parent.GetChild(0).gameObject.activeSelf);
        Run(0.2f);
        Assert.Equal("Rifle", slot.GetChild(0).name);
        Input.axes["Vertical"] = 1;
        // Walking forward for 1 s brings Ace to the item.
        Run(1);
        Assert.Equal("Rifle", Holding);
        // The emptied slot stays empty for at least 4.5 s more and is filled again within the next
        // 0.5 s.
        Run(4.5f);
        Assert.Equal(0, slot.childCount);
        Run(0.5f);
        Assert.True(slot.childCount > 0 && slot.parent.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void LocalPlayerWalksWithTheAxesButNotWhileRespawning() {
        Host();
        Input.axes["Horizontal"] = 1;
        // Speed 5 for 1 s moves Ace 5 units along x and turns it to face +x; Bot is not the local
        // player and stays put, and respawning stops input later.
        Run(1);
        Assert.Equal(5, me.transform.position.x, 3);
        Assert.Equal(1, me.transform.forward.x);
        Assert.Equal("Ace", me.GetComponent<Movement>().nametag.text);
        Assert.Equal(6, bot.transform.position.x);
        me.GetComponent<Movement>().SetRespawning(true);
        Run(1);
        Assert.Equal(5, me.transform.position.x, 3);
    }

    [Fact]
    public void CameraEasesTowardANearTargetAndCapsItsSpeedTowardAFarOne() {
        Host();
        Transform view = GameObject.FindGameObjectWithTag("MainCamera").transform;
        me.transform.position = new Vector3(20, 0, 0);
        Run(0.02f);
        // With the target 20 units away one frame moves the camera only 1 unit; placed 3 units off
        // in x, it moves 0.3.
        Assert.Equal(1, view.position.x, 3);
        view.position = new Vector3(17, 20, 0);
        Run(0.02f);
        Assert.Equal(17.3f, view.position.x, 3);
    }

    [Fact]
    public void FootstepPlaysAndNoOtherWithinAFifthOfASecond() {
        Host();
        AnimationEventHandler feet = me.GetComponent<AnimationEventHandler>();
        feet.PlayFootStep();
        // A second footstep 0.1 s after the first is dropped; one 0.22 s after it plays.
        Run(0.1f);
        feet.PlayFootStep();
        Assert.Equal(1, me.GetComponent<AudioSource>().played);
        Run(0.12f);
        feet.PlayFootStep();
        Assert.Equal(2, me.GetComponent<AudioSource>().played);
    }

    [Fact]
    public void DisconnectStopsTheHostAndAClientLosesHostButtonsAndQuitDisconnects() {
        Host();
        File.Delete("PlayerPrefs.txt");
        // Disconnecting stops the server and, with the file deleted just before, must not write
        // prefs.
        hud.Disconnect();
        Assert.False(NetworkServer.active || File.Exists("PlayerPrefs.txt"));
        Host(server: false);
        // As a client the round banner has only 2 children and the Esc menu's second button is
        // disabled.
        Assert.Equal(2, hud.roundStartEnd.transform.childCount);
        Assert.False(hud.escMenu.transform.GetChild(1).GetComponent<Button>().interactable);
        NetworkClient client = GameObject.Find("NetworkManager").GetComponent<NetworkManager>().client;
        // Quitting from the HUD disconnects the client and saves prefs to the file.
        hud.Quit();
        Assert.False(client.isConnected);
        Assert.True(File.Exists("PlayerPrefs.txt"));
    }
}
