/*
 * Drives the in-game HUD every frame from the scene's GameController. It toggles the escape menu,
 * shows the scoreboard and round banner according to round state, writes countdown text, and
 * copies the controller's score table into the player rows. The controller is found by its tag.
 * The public methods serve UI buttons: the host starting or ending a round, disconnecting, and
 * quitting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class HUDManager : MonoBehaviour
{
    public GameObject scoreboard;
    public GameObject[] players;
    public GameObject roundStartEnd;
    public GameObject escMenu;

    private GameController gameController;
    private bool loadedScores;

    // Use this for initialization
    void Start()
    {
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    // Update is called once per frame
    void Update()
    {
        // Until the controller is found, the lookup is retried and the frame ends early, so no
        // later step uses a null reference.
        if (gameController == null) {
            gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape)) {
            escMenu.SetActive(!escMenu.activeSelf);
        }

        // During a live round the scoreboard is hidden unless the Scoreboard button is held. Once
        // the round ends, both panels are forced visible instead.
        if (gameController.GetRoundStarted() && !gameController.GetRoundEnded()) {
            roundStartEnd.SetActive(false);
            scoreboard.SetActive(false);

            if (Input.GetButton("Scoreboard")) {
                scoreboard.SetActive(true);
            }
        }
        if (gameController.GetRoundEnded()) {
            scoreboard.SetActive(true);
            roundStartEnd.SetActive(true);
        }

        // The banner shows whichever countdown is still positive, rounded up. For example, 2.3 s
        // left reads "Next round will start in 3 seconds". A timer at zero means the host must
        // start the round by hand.
        if (roundStartEnd.activeSelf) {
            string message = string.Empty;
            if (gameController.GetRoundEnded()) {
                if (gameController.timeBetweenRounds > 0) {
                    message = "Next round will start in " + Mathf.Ceil(gameController.timeBetweenRounds) + " seconds";
                } else {
                    message = "Waiting for host to start next round";
                }
            } else {
                if (!gameController.enoughPlayers) {
                    message = "Waiting for more players";
                } else {
                    if (gameController.timeBeforeAutoStart > 0) {
                        message = "The round will start in " + Mathf.Ceil(gameController.timeBeforeAutoStart) + " seconds";
                    } else {
                        message = "Waiting for host to start";
                    }
                    
                }
                
            }
            roundStartEnd.transform.GetChild(1).GetComponent<Text>().text = message;
        }

        // Table rows map to players entries by index, so players needs at least as many entries as
        // there are rows. The second loop hides the surplus rows.
        string[,] playerScores = gameController.GetPlayerScores();
        if (playerScores != null) {
            for (int i = 0; i < playerScores.GetLength(0); i++) {
                players[i].SetActive(true);
                Transform playerStatsParent = players[i].transform.GetChild(4);
                playerStatsParent.GetChild(0).GetComponent<Text>().text = playerScores[i, 0];
                playerStatsParent.GetChild(1).GetComponent<Text>().text = playerScores[i, 1];
                playerStatsParent.GetChild(2).GetComponent<Text>().text = playerScores[i, 2];
                // The ratio is column 1 divided by column 2. If column 2 is "0", the ratio is
                // column 1 itself. If column 1 is "0", it stays 0. Otherwise "6" and "4" give 1.5.
                float kd = 0f;
                if (playerScores[i, 2] == "0") {
                    kd = float.Parse(playerScores[i, 1]);
                } else {
                    if (playerScores[i, 1] != "0") {
                        kd = float.Parse(playerScores[i, 1]) / float.Parse(playerScores[i, 2]);
                    }
                }
                playerStatsParent.GetChild(3).GetComponent<Text>().text = kd.ToString();
            }
            for (int i = playerScores.GetLength(0); i < players.Length; i++) {
                players[i].SetActive(false);
            }
        }

        // On clients this removes the banner's extra child and disables the escape menu's second
        // button. The child-count check limits this to while that child still exists.
        if (!gameController.isServer && roundStartEnd.transform.childCount > 2) {
            Destroy(roundStartEnd.transform.GetChild(2).gameObject);
            escMenu.transform.GetChild(1).GetComponent<Button>().interactable = false;
        }
    }

    public void HostStartEndRound() {
        if (!gameController.GetRoundStarted()) {
            gameController.RpcStartRound();
        } else if (gameController.GetRoundStarted() && !gameController.GetRoundEnded()) {
            gameController.RpcEndRound();
        } else if (gameController.GetRoundEnded()) {
            
        }
        
    }
    public void EndRound() {
        gameController.HostEndRound();
    }

    /// <summary>
    /// The host stops both its server and its local client, while a client only drops its own
    /// connection.
    /// </summary>
    public void Disconnect() {
        NetworkManager manager = GameObject.Find("NetworkManager").GetComponent<NetworkManager>();
        if (gameController.isServer) {
            manager.StopHost();
        } else {
            manager.client.Disconnect();
        }
    }

    public void Quit() {
        Disconnect();
        Application.Quit();
    }

    
}
