/*
 * Runs the round cycle from the host's saved settings and keeps per-round kill and death counts by
 * network id. On the server, Update counts down to an automatic start once enough players are
 * tagged, times the running round against the time limit and counts down the pause after it, each
 * ending in RpcStartRound or RpcEndRound. Starting a round clears both tallies, and
 * GetPlayerScores turns them into rows of nickname, kills and deaths for every tagged player, with
 * 0 for anyone not counted.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GameController : NetworkBehaviour {

    [SyncVar]
    public float timeBeforeAutoStart;
    [SyncVar]
    public float timeBetweenRounds;
    [SyncVar]
    public bool enoughPlayers;

    [SyncVar]
    private bool roundStarted;
    [SyncVar]
    private bool roundEnded;
    private float roundTime;

    //the host's settings from the main menu, 0 turns a rule off
    private int timeLimit;
    private int scoreLimit;
    private int startEndDelay;
    private int autoStartPlayers;

    private Dictionary<NetworkInstanceId, int> kills = new Dictionary<NetworkInstanceId, int>();
    private Dictionary<NetworkInstanceId, int> deaths = new Dictionary<NetworkInstanceId, int>();

    void Start() {
        timeLimit = PlayerPrefs.GetInt("timeLimit");
        scoreLimit = PlayerPrefs.GetInt("scoreLimit");
        startEndDelay = PlayerPrefs.GetInt("startEndDelay");
        autoStartPlayers = PlayerPrefs.GetInt("autoStartPlayers");
        // With auto start off the countdown stays 0, and Update never starts a round on its own.
        if (autoStartPlayers > 0) {
            timeBeforeAutoStart = startEndDelay;
        }
    }

    void Update() {
        // Checked on every instance, not just the server; with autoStartPlayers 0 any count is
        // enough.
        enoughPlayers = GameObject.FindGameObjectsWithTag("Player").Length >= autoStartPlayers;
        if (!isServer) {
            return;
        }

        if (!roundStarted && !roundEnded && enoughPlayers && timeBeforeAutoStart > 0) {
            timeBeforeAutoStart -= Time.deltaTime;
            if (timeBeforeAutoStart <= 0) {
                RpcStartRound();
            }
        }
        if (roundStarted) {
            roundTime += Time.deltaTime;
            // Example: a limit of 1 ends the round once roundTime reaches 60 seconds.
            if (timeLimit > 0 && roundTime >= timeLimit * 60) {
                RpcEndRound();
            }
        }
        // RpcEndRound loads this from startEndDelay, so a delay of 0 leaves the next round to be
        // started by hand.
        if (roundEnded && timeBetweenRounds > 0) {
            timeBetweenRounds -= Time.deltaTime;
            if (timeBetweenRounds <= 0) {
                RpcStartRound();
            }
        }
    }

    public bool GetRoundStarted() {
        return roundStarted;
    }

    public bool GetRoundEnded() {
        return roundEnded;
    }

    public string[,] GetPlayerScores() {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        string[,] scores = new string[players.Length, 3];
        for (int i = 0; i < players.Length; i++) {
            NetworkInstanceId id = players[i].GetComponent<NetworkIdentity>().netId;
            scores[i, 0] = players[i].GetComponent<Movement>().nickname;
            scores[i, 1] = kills.GetValueOrDefault(id).ToString();
            scores[i, 2] = deaths.GetValueOrDefault(id).ToString();
        }
        return scores;
    }

    public void HostEndRound() {
        if (roundStarted) {
            RpcEndRound();
        }
    }

    [ClientRpc]
    public void RpcStartRound() {
        roundStarted = true;
        roundEnded = false;
        roundTime = 0;
        kills.Clear();
        deaths.Clear();
    }

    [ClientRpc]
    public void RpcEndRound() {
        roundStarted = false;
        roundEnded = true;
        timeBetweenRounds = startEndDelay;
    }

    [ClientRpc]
    public void RpcIncrementScore(NetworkInstanceId id) {
        kills[id] = kills.GetValueOrDefault(id) + 1;
        // Only the server checks the limit, so RpcEndRound is sent once; with a limit of 2, a
        // player's second kill ends the round.
        if (isServer && roundStarted && scoreLimit > 0 && kills[id] >= scoreLimit) {
            RpcEndRound();
        }
    }

    [ClientRpc]
    public void RpcIncrementDeaths(NetworkInstanceId id) {
        deaths[id] = deaths.GetValueOrDefault(id) + 1;
    }
}
