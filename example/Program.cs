// The start: does the engine's part and plays a scripted game through the game's own code
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

Dictionary<string, string> screen = new();
// Prints a value with the game time only when its text differs from what was last shown under the
// same label, so checks made every frame log just the changes; screen keeps that last text per
// label.
void Show(string what, object value) {
    if (screen.GetValueOrDefault(what) != value.ToString()) {
        Console.WriteLine($"{Time.time,6:0.00}s  {what}: {value}");
    }
    screen[what] = value.ToString();
}

MainMenu menu = Scenes.Menu();
// One frame runs Start on the menu's components before the nickname field is read.
Engine.Frame(0.02f);
Show("Menu restores nickname", menu.nickname.text);
menu.ShowJoinSettings(false);
menu.nickname.text = "Ace";
// GameController reads these back as a 1-minute round, a 2-kill limit, a 3-second countdown and
// pause between rounds, and auto-start at 2 players.
menu.hostTimeLimit.text = "1";
menu.hostScoreLimit.text = "2";
menu.hostStartEndDelay.text = "3";
menu.hostAutoStartPlayers.text = "2";
menu.StartGame();
Show("Hosting on port", menu.netManager.networkPort);

// UNET loads the game scene and spawns a player for each connection
UnityEngine.Object.Destroy(menu.gameObject);
HUDManager hud = Scenes.Game();
// Ace is the local player at the origin; Bot stands 12 units along z, the way the Vertical axis
// walks.
GameObject me = Scenes.Player(true, 0, 0), bot = Scenes.Player(false, 0, 12);
bot.GetComponent<Movement>().nickname = "Bot";
Text message = hud.roundStartEnd.transform.GetChild(1).GetComponent<Text>();
Text hp = GameObject.Find("PlayerStatus").transform.GetChild(2).GetComponent<Text>();
CameraFollow view = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>();
GameController game = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

// Runs 0.02-second frames until the time is used up or until gives true, checked before each
// frame; the pressed inputs are added again every frame because each frame clears them.
void Play(string step, float seconds, Func<bool> until, params object[] pressed) {
    Console.WriteLine("-- " + step);
    for (float t = 0; t < seconds && !until(); t += 0.02f) {
        Input.pressed.UnionWith(pressed);
        if (Input.GetAxis("Vertical") != 0) {
            me.GetComponent<AnimationEventHandler>().PlayFootStep(); //the walk animation's event
        }
        Engine.Frame(0.02f);
        Show("HUD", hud.roundStartEnd.activeSelf ? message.text : "(round on)");
        Show("Scoreboard", hud.scoreboard.activeSelf ? string.Join(" | ", hud.players.Where(row => row.activeSelf)
            .Select(row => string.Join(" ", Enumerable.Range(0, 4).Select(i => row.transform.GetChild(4).GetChild(i).GetComponent<Text>().text)))) : "hidden");
        Show("Status", hp.text);
        Show("Camera follows", view.target.GetComponent<Movement>().nickname);
        Show("Ace holds", me.GetComponent<Shooting>().GetCurWpn().name);
        Show("Esc menu open", hud.escMenu.activeSelf);
    }
}

// 5.2 seconds clears the 3-second countdown, which starts once both players are in.
Play("the round counts down", 5.2f, () => false);
Input.axes["Vertical"] = 1;
Play("Ace walks to the item spawner", 3, () => me.GetComponent<Shooting>().GetCurWpn().name != "Pistol");
Input.axes["Vertical"] = 0;
// Ends as soon as Bot's collider is switched off, which is how a dead player shows here.
Play("Ace fires at Bot", 5, () => !bot.GetComponent<Collider>().enabled, "Fire1");
Show("Bot's HP", bot.GetComponent<Health>().curHealth);
Play("Bot respawns", 5.2f, () => bot.GetComponent<Collider>().enabled);
Show("Bot", "at " + bot.transform.position + ", HP " + bot.GetComponent<Health>().curHealth + ", holds " + bot.GetComponent<Shooting>().GetCurWpn().name);
Play("Ace holds Scoreboard", 0.1f, () => false, "Scoreboard");
Play("Ace presses Escape", 0.02f, () => false, KeyCode.Escape);
Play("until the round's time runs out", 61, () => game.GetRoundEnded());
Show("Ace's footsteps played", me.GetComponent<AudioSource>().played);
Console.WriteLine("-- Ace quits from the HUD");
hud.Quit();
Show("Server running", NetworkServer.active);
