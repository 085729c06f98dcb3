/*
 * Keeps one persistent networked match state: the game mode, a ready flag and two team lists of
 * client IDs. Awake subscribes to client connections and creates the lists; a second copy destroys
 * its own GameObject. When the server-owned instance starts, it picks the mode from the teams
 * toggle, registers its own owner as the first connection, marks itself ready and raises
 * OnInitialized. Each later connection raises OnClientHasConnected everywhere, and on the server
 * also picks a team index and tint for that player's Health.
 */
using Unity.Netcode;
using UnityEngine;

public class NetworkHandler : NetworkBehaviour
{
    public static NetworkHandler singleton;
    
    public NetworkVariable<bool> isReady = new NetworkVariable<bool>(false);
    
    public NetworkVariable<GameMode> gameMode = new NetworkVariable<GameMode>(GameMode.NONE);
    
    [HideInInspector] public NetworkList<ulong> team1;
    [HideInInspector] public NetworkList<ulong> team2;
    
    public event System.EventHandler OnClientHasConnected;
    public event System.EventHandler OnInitialized;
    
    private void Awake()
    {
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        team1 = new NetworkList<ulong>();
        team2 = new NetworkList<ulong>();
        
        if (singleton == null) {
            singleton = this;
            
            DontDestroyOnLoad(this);
        }
        else Destroy(this.gameObject);
    }

    public override void OnDestroy()
    {
        // Removes the connection callback that Awake added, so the manager no longer calls into a
        // destroyed handler.
        NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        base.OnDestroy();
    }

    void OnClientConnected(ulong clientId)
    {
        // This runs on every peer before the server check, so client-side listeners also hear of
        // connections.
        OnClientHasConnected?.Invoke(null, null);
        Debug.Log("OnConnected event");
        if (!IsServer) return;
        
        Health playerhealth = NetworkManager.Singleton.ConnectedClients[clientId].PlayerObject.GetComponent<Health>();
        Vector3 color = Vector3.one;
        int index = -1;
        
        Debug.Log(singleton.gameMode.Value);
        // Deathmatch gives a random tint and index -1 and lists everyone in team1 once.
        // Team_Deathmatch tints index 0 red-leaning and index 1 blue-leaning. Any other mode
        // leaves the colour white (Vector3.one) and the index at -1.
        switch (singleton.gameMode.Value)
        {
            case GameMode.Deathmatch:
                color = new Vector3(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
                if(!team1.Contains(clientId)) team1.Add(clientId);
                break;
            case GameMode.Team_Deathmatch:
                index = JoinTeam(clientId);
                if (index == 0) color = new Vector3(Random.Range(0.7f ,1f), Random.Range(0f, 0.5f), Random.Range(0f, 0.5f));
                else color = new Vector3(Random.Range(0f, 0.5f), Random.Range(0f, 0.5f), Random.Range(0.7f ,1f));
                break;
            case GameMode.Snipers_Only:
                break;
            default:
                break;
        }

        playerhealth.SetPlayerTeam(color, index);
    }
    
    void Start()
    {
        if (IsOwnedByServer)
        {
            SetGameMode();
            // The host's own connection may fire before this handler exists, so the owner is
            // registered here by hand after the mode is set.
            OnClientConnected(OwnerClientId);
            isReady.Value = true;
            OnInitialized?.Invoke(null, null);
        }
    }

    public int JoinTeam (ulong newClient)
    {
        // Ties go to team 1, which keeps the teams balanced. With counts 2 and 2 the client joins
        // team 1 and gets 0; with 3 and 2 it joins team 2 and gets 1.
        if (team1.Count <= team2.Count)
        {
            team1.Add(newClient);
            Debug.Log("Team 1 || " + System.Enum.GetName(typeof(GameMode), gameMode.Value) + " || " + team1.Count + " || " + team2.Count);
            return 0;
        }
        else
        {
            team2.Add(newClient);
            Debug.Log("Team 2 || " + System.Enum.GetName(typeof(GameMode), gameMode.Value) + " || " + team1.Count + " || " + team2.Count);
            return 1;
        }
    }

    void SetGameMode()
    {
        if (GameManager.singleton.teamsToggle.isOn)
        {
            gameMode.Value = GameMode.Team_Deathmatch;
            return;
        }
        
        gameMode.Value = GameMode.Deathmatch;
    }
}
