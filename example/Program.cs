// The start: does the engine's part on the stand-in and plays a scripted game through the game's own code
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

Dictionary<string, string> screen = new Dictionary<string, string>();
void Show(string what, string value) {
    if (screen.GetValueOrDefault(what) != value) {
        Console.WriteLine($"{Time.time,6:0.00}s  {what}: {value}");
    }
    screen[what] = value;
}

MainMenu menu = Scenes.Menu();
Engine.Frame(0.02f);
Show("Menu restores nickname", menu.nickname.text);
menu.ShowJoinSettings(false);
menu.nickname.text = "Ace";
menu.hostGamePort.text = "7777";
menu.hostTimeLimit.text = "1";
menu.hostScoreLimit.text = "2";
menu.hostStartEndDelay.text = "3";
menu.hostAutoStartPlayers.text = "2";
menu.StartGame();
Show("Hosting on port", menu.netManager.networkPort.ToString());

// UNET loads the game scene and spawns a player for each connection
UnityEngine.Object.Destroy(menu.gameObject);
HUDManager hud = Scenes.Game();
GameObject me = Scenes.Player(true, 0, 0), bot = Scenes.Player(false, 0, 12);
bot.GetComponent<Movement>().nickname = "Bot";
Text message = hud.roundStartEnd.transform.GetChild(1).GetComponent<Text>();
Text hp = GameObject.Find("PlayerStatus").transform.GetChild(2).GetComponent<Text>();
CameraFollow view = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
Shooting shooting = me.GetComponent<Shooting>();

bool Play(float seconds, Func<bool> until, params object[] pressed) {
    for (float t = 0; t < seconds; t += 0.02f) {
        Input.pressed.UnionWith(pressed);
        Engine.Frame(0.02f);
        Show("HUD", hud.roundStartEnd.activeSelf ? message.text : "(round on)");
        Show("Scoreboard", hud.scoreboard.activeSelf ? string.Join(" | ", hud.players.Where(row => row.activeSelf)
            .Select(row => string.Join(" ", Enumerable.Range(0, 4).Select(i => row.transform.GetChild(4).GetChild(i).GetComponent<Text>().text)))) : "hidden");
        Show("Status", hp.text);
        Show("Camera follows", view.target.GetComponent<Movement>().nickname);
        Show("Holding", shooting.GetCurWpn().name);
        Show("Esc menu", hud.escMenu.activeSelf ? "open" : "closed");
        if (until()) {
            return true;
        }
    }
    return false;
}

Console.WriteLine("-- two players: the round counts down, the spawner fills");
Play(5.2f, () => false);
Console.WriteLine("-- Ace walks to the item spawner");
Input.axes["Vertical"] = 1;
Play(3, () => {
    me.GetComponent<AnimationEventHandler>().PlayFootStep();
    return shooting.GetCurWpn().name != "Pistol";
});
Input.axes["Vertical"] = 0;
Show("Footsteps played", me.GetComponent<AudioSource>().played.ToString());
Console.WriteLine("-- Ace fires at Bot");
Play(5, () => !bot.GetComponent<Collider>().enabled, "Fire1");
Show("Bot", "dead, HP " + bot.GetComponent<Health>().curHealth);
Play(5.2f, () => bot.GetComponent<Collider>().enabled);
Show("Bot", "respawned at " + bot.transform.position + ", HP " + bot.GetComponent<Health>().curHealth + ", holding " + bot.GetComponent<Shooting>().GetCurWpn().name);
Console.WriteLine("-- Ace holds Scoreboard, then presses Escape");
Play(0.1f, () => false, "Scoreboard");
Play(0.02f, () => false, KeyCode.Escape);
Console.WriteLine("-- until the round's time runs out");
GameController game = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
Play(60, () => game.GetRoundEnded());
Play(1, () => false);
Console.WriteLine("-- Ace quits from the HUD");
hud.Quit();
Show("Server running", NetworkServer.active.ToString());
