/*
 * Drives the join-or-host menu. The buttons call the static relay methods, and the relay events
 * switch to the in-game UI and show the join code. On the host, the relay-created event also
 * spawns the networked NetworkHandler prefab.
 */
using Unity.Netcode;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_Controller : MonoBehaviour
{
    [SerializeField] private GameObject networkHandlerPrefab;
    [SerializeField] private GameObject joinOrHostUI;
    [SerializeField] private GameObject inGameUI;
    [SerializeField] private TMP_InputField input;
    [SerializeField] private TMP_Text code;
    [SerializeField] private Button host;
    [SerializeField] private Button client;

    private void Awake()
    {
        // The in-game panel stays hidden until a relay event arrives.
        inGameUI.SetActive(false);    
    }

    private void Start()
    {
        ServicesSetup.OnRelayCreate += OnRelayCreate;
        ServicesSetup.OnRelayJoined += OnRelayJoined;

        host.onClick.AddListener(() =>
        {
            ServicesSetup.CreateRelay();
        });
        
        client.onClick.AddListener(() =>
        {
            ServicesSetup.JoinRelay(input.text);
        });
    }

    private void OnRelayCreate(object sender, System.EventArgs e)
    {
        GameObject networkHandler = Instantiate(networkHandlerPrefab, Vector3.zero, Quaternion.identity);
        // Spawn works here because OnRelayCreate fires only after StartHost has run.
        networkHandler.GetComponent<NetworkObject>().Spawn();
    
        code.text = ServicesSetup.joinCode;
        joinOrHostUI.SetActive(false);
        inGameUI.SetActive(true);
        Debug.Log(ServicesSetup.joinCode);
    }

    private void OnRelayJoined(object sender, System.EventArgs e)
    {
        code.text = ServicesSetup.joinCode;
        joinOrHostUI.SetActive(false);
        inGameUI.SetActive(true);
    }

    /// <summary>
    /// This clears every listener on both buttons, including any not added by Start.
    /// </summary>
    private void OnDisable()
    {
        client.onClick.RemoveAllListeners();
        host.onClick.RemoveAllListeners();
    }

    private void OnDestroy()
    {
        // The events are static and outlive this object, so they must be released here or they
        // keep calling a destroyed controller.
        ServicesSetup.OnRelayCreate -= OnRelayCreate;
        ServicesSetup.OnRelayJoined -= OnRelayJoined;
    }
}
