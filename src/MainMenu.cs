/*
 * Runs the main menu. Start copies saved PlayerPrefs into the nickname, join and host fields, and
 * the tab buttons switch between the join and host panels. StartGame and JoinGame save the fields,
 * then configure the NetworkManager from the saved values before starting as host or client.
 * Preferences are also saved when the application quits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


//This class is used for the main menu user interface as well as storing user preferences for game config
public class MainMenu : MonoBehaviour {
    /// <summary>
    /// Receives the port and address chosen in StartGame and JoinGame.
    /// </summary>
    public NetworkManager netManager;
    public InputField nickname;
    public GameObject joinSettings;
    public GameObject hostSettings;
    public GameObject joinButton;
    public GameObject hostButton;

    //on the default join tab for joining games
    public InputField joinGameIP;
    public InputField joinGamePort;

    //on the host tab for running a game
    public InputField hostGamePort;
    public Toggle[] maps;
    public InputField hostTimeLimit;
    public InputField hostScoreLimit;
    public InputField hostStartEndDelay;
    public InputField hostAutoStartPlayers;

    public Sprite buttonOpen;
    public Sprite buttonClosed;

    // Use this for initialization
    void Start () {
		// A field is filled only when its stored string is non-empty or its stored number is
		// positive. A stored 0 leaves the field as set in the scene.
		if (PlayerPrefs.HasKey("nickname") && PlayerPrefs.GetString("nickname") != string.Empty) {
            nickname.text = PlayerPrefs.GetString("nickname");
        }
        if (PlayerPrefs.HasKey("joinIP") && PlayerPrefs.GetString("joinIP") != string.Empty) {
            joinGameIP.text = PlayerPrefs.GetString("joinIP");
        }
        if (PlayerPrefs.HasKey("joinPort") && PlayerPrefs.GetInt("joinPort") > 0) {
            joinGamePort.text = PlayerPrefs.GetInt("joinPort").ToString();
        }

        if (PlayerPrefs.HasKey("hostPort") && PlayerPrefs.GetInt("hostPort") > 0) {
            hostGamePort.text = PlayerPrefs.GetInt("hostPort").ToString();
        }

        //host settings
        if (PlayerPrefs.HasKey("timeLimit") && PlayerPrefs.GetInt("timeLimit") > 0) {
            hostTimeLimit.text = PlayerPrefs.GetInt("timeLimit").ToString();
        }
        if (PlayerPrefs.HasKey("scoreLimit") && PlayerPrefs.GetInt("scoreLimit") > 0) {
            hostScoreLimit.text = PlayerPrefs.GetInt("scoreLimit").ToString();
        }
        if (PlayerPrefs.HasKey("startEndDelay") && PlayerPrefs.GetInt("startEndDelay") > 0) {
            hostStartEndDelay.text = PlayerPrefs.GetInt("startEndDelay").ToString();
        }
        if (PlayerPrefs.HasKey("autoStartPlayers") && PlayerPrefs.GetInt("autoStartPlayers") > 0) {
            hostAutoStartPlayers.text = PlayerPrefs.GetInt("autoStartPlayers").ToString();
        }
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Keeps field edits even when neither Host nor Join was pressed.
    /// </summary>
    void OnApplicationQuit() {
        SaveAllUserPrefs();
    }

    /// <summary>
    /// The selected tab's button sits at x 120 with the open sprite, and the other sits at x 90
    /// with the closed sprite. Both keep their y.
    /// </summary>
    public void ShowJoinSettings(bool join) {
        if (join)
        {
            joinSettings.SetActive(true);
            hostSettings.SetActive(false);
            joinButton.transform.localPosition = new Vector3(120, joinButton.transform.localPosition.y, 0);
            hostButton.transform.localPosition = new Vector3(90, hostButton.transform.localPosition.y, 0);
            joinButton.GetComponent<Image>().sprite = buttonOpen;
            hostButton.GetComponent<Image>().sprite = buttonClosed;
        }
        else {
            joinSettings.SetActive(false);
            hostSettings.SetActive(true);
            joinButton.transform.localPosition = new Vector3(90, joinButton.transform.localPosition.y, 0);
            hostButton.transform.localPosition = new Vector3(120, hostButton.transform.localPosition.y, 0);
            joinButton.GetComponent<Image>().sprite = buttonClosed;
            hostButton.GetComponent<Image>().sprite = buttonOpen;
        }
    }

	///methods for save user preferences in the main menu. these are currently used 
	/// to restore the previous game hosting/joining settings and nickname between sessions

	public void SaveNickname(string nickname) {
        // Unlike SaveAllUserPrefs, this writes to disk at once through PlayerPrefs.Save.
        PlayerPrefs.SetString("nickname", nickname);
        PlayerPrefs.Save();
    }

    public void SaveAllUserPrefs() {

        // Only non-empty text, or text that parses as an int, is written. Clearing a field or
        // typing letters therefore keeps the previously stored value. For example, an emptied join
        // port still joins on the last saved port.
        if (nickname.text != string.Empty) {
            PlayerPrefs.SetString("nickname", nickname.text);
        }
        if (joinGameIP.text != string.Empty) {
            PlayerPrefs.SetString("joinIP", joinGameIP.text);
        }
        if (int.TryParse(joinGamePort.text, out int joinPort)) {
            PlayerPrefs.SetInt("joinPort", joinPort);
        }
        if (int.TryParse(hostGamePort.text, out int hostPort)) {
            PlayerPrefs.SetInt("hostPort", hostPort);
        }
        if (int.TryParse(hostTimeLimit.text, out int timeLimit)) {
            PlayerPrefs.SetInt("timeLimit", timeLimit);
        }
        if (int.TryParse(hostScoreLimit.text, out int scoreLimit)) {
            PlayerPrefs.SetInt("scoreLimit", scoreLimit);
        }
        if (int.TryParse(hostStartEndDelay.text, out int startEndDelay)) {
            PlayerPrefs.SetInt("startEndDelay", startEndDelay);
        }
        if (int.TryParse(hostAutoStartPlayers.text, out int autoStartPlayers)) {
            PlayerPrefs.SetInt("autoStartPlayers", autoStartPlayers);
        }
    }

    public void StartGame() {
        SaveAllUserPrefs();
        // The port is read back from prefs rather than the field, so the rule above applies. A
        // missing key or a stored 0 gives 0, which falls back to 7777.
        int port = PlayerPrefs.GetInt("hostPort");
        netManager.networkPort = port != 0 ? port : 7777;
        netManager.StartHost();
    }

    public void JoinGame() {
        SaveAllUserPrefs();
        // Uses the same port fallback as hosting, plus "localhost" when no address has been
        // stored.
        int port = PlayerPrefs.GetInt("joinPort");
		string ip = PlayerPrefs.GetString("joinIP");
        if (port != 0)
        {
            netManager.networkPort = port;
        }
        else {
            netManager.networkPort = 7777;
        }
        if (ip != string.Empty) {
            netManager.networkAddress = ip;
        } else {
            netManager.networkAddress = "localhost";
        }
        netManager.StartClient();
    }

    /// <summary>
    /// OnApplicationQuit saves the fields as the application closes.
    /// </summary>
    public void Quit() {
        Application.Quit();
    }
}
