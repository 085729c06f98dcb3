/*
 * Keeps one scoreboard manager, waits for the network handler, and rebuilds the scoreboard rows
 * whenever the team1 list changes. Each rebuild destroys the earlier row objects and instantiates
 * one prefab per team1 entry under scoreboard. The board shows only while Tab is held.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Unity.Netcode;

public class GameManager : MonoBehaviour
{
    [SerializeField] public GameObject playerScorePref;
    private List<GameObject> scoreboardList = new List<GameObject>();
    private List<TMP_Text> scoreboardPlayers = new List<TMP_Text>();
    private List<TMP_Text> scoreboardScores = new List<TMP_Text>();
    public Transform[] spawns;
    public static GameManager singleton;
    public GameObject dedScren;
    public Toggle teamsToggle;
    public GameObject scoreboard;


    void Awake()
    {
        // The singleton waits for the network handler; a duplicate is destroyed at the end of the
        // frame.
        if (singleton == null) { singleton = this; StartCoroutine(WaitForSingleton()); } else { Destroy(gameObject); return; }
    }

    IEnumerator WaitForSingleton()
    {
        Debug.Log("*Looking for singleton*");
        // Checks every frame until NetworkHandler.singleton exists, so the subscription below
        // never reaches a missing handler.
        yield return new WaitWhile(() => NetworkHandler.singleton == null);
        Debug.Log("*Singleton found*");
        // Each change to team1 starts a separate rebuild coroutine.
        NetworkHandler.singleton.team1.OnListChanged += OnNewClientConnected;
        StartCoroutine(UpdateScoreboard());
    }

    private void OnNewClientConnected(NetworkListEvent<ulong> changeEvent)
    {
        StartCoroutine(UpdateScoreboard());
    }

    

    IEnumerator UpdateScoreboard()
    {        
        Debug.Log("-- Updating scoreboard --");

        var nh = NetworkHandler.singleton;

        // While team1 is empty, the rebuild waits and the old rows stay in place.
        yield return new WaitWhile(() => nh.team1.Count == 0);

        // Destroy Old UI
        for (int i = 0; i < scoreboardList.Count; i++)
        {
            Destroy(scoreboardList[i]);
        }
        // The new list drops references to rows that were just destroyed.
        scoreboardList = new List<GameObject>();

        // Spawn new UI
        Debug.Log("team count = " + nh.team1.Count);
        // One row per team1 entry: three ids give three rows.
        for (int i = 0; i < nh.team1.Count; i++)
        {
            var obj = Instantiate(playerScorePref, Vector3.zero, Quaternion.identity, scoreboard.transform).transform;
            Debug.Log("score UI positioned at --> " + i);
            if (!scoreboardList.Contains(obj.gameObject)) scoreboardList.Add(obj.gameObject);
        }

        Debug.Log("-- Scoreboard updated! --");
    }

    private void UpdateScoreboardValues()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The scoreboard object is active only on frames while Tab is held down.
        scoreboard.SetActive(Input.GetKey(KeyCode.Tab));
    }
}
