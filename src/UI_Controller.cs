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
        inGameUI.SetActive(false);    
    }

    private void Start()
    {
        host.onClick.AddListener(() =>
        {
            ServicesSetup.CreateRelay();
            ServicesSetup.OnRelayCreate += (sender, e) =>
            {
                GameObject nhll = Instantiate(networkHandlerPrefab, Vector3.zero, Quaternion.identity);
                nhll.GetComponent<NetworkObject>().Spawn();
            
                code.text = ServicesSetup.joinCode;
                joinOrHostUI.SetActive(false);
                inGameUI.SetActive(true);
                Debug.Log(ServicesSetup.joinCode);
            };
        });
        
        client.onClick.AddListener(() =>
        {
            ServicesSetup.JoinRelay(input.text);
            ServicesSetup.OnRelayJoined += (sender, e) =>
            {
                code.text = ServicesSetup.joinCode;
                joinOrHostUI.SetActive(false);
                inGameUI.SetActive(true);
            };
        });
    }

    private void OnDisable()
    {
        client.onClick.RemoveAllListeners();
        host.onClick.RemoveAllListeners();
    }
}
