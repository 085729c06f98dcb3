/*
 * Connects the game to Unity Relay. Awake hides the menu UI, initializes Unity Services and signs
 * in anonymously, then shows the UI once sign-in succeeds. CreateRelay sets the host up through a
 * new allocation, and JoinRelay sets a client up through a join code. Both store the code in the
 * static joinCode and start Netcode, then raise a static event for the UI.
 */
using System;
using Unity.Netcode.Transports.UTP;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay.Models;
using Unity.Services.Relay;
using UnityEngine;

public class ServicesSetup : MonoBehaviour
{
    [SerializeField] private GameObject UI;
    internal class OnRelayCreated {}
    public static event System.EventHandler OnRelayCreate;
    public static event System.EventHandler OnRelayJoined;
    
    private async void Awake()
    {
        UI.SetActive(false);
        await UnityServices.InitializeAsync();
        // The handler is attached before the sign-in call so that it sees the SignedIn event.
        AuthenticationService.Instance.SignedIn += () =>
        {
            UI.SetActive(true);
        };
        
        await AuthenticationService.Instance.SignInAnonymouslyAsync();
    }
    
    public static string joinCode;
    
    public static async void CreateRelay()
    {
        try
        {
            // The argument is the most peers that may connect, not counting the host.
            Allocation allocation = await RelayService.Instance.CreateAllocationAsync(3);
            joinCode = await RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);
            
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(
                allocation.RelayServer.IpV4,
                (ushort)allocation.RelayServer.Port,
                allocation.AllocationIdBytes,
                allocation.Key, 
                allocation.ConnectionData);

            NetworkManager.Singleton.StartHost();
            
            // This is raised only after StartHost, so listeners can spawn network objects.
            OnRelayCreate?.Invoke(null, null);
        }
        catch (Exception)
        {
            // Any failure is rethrown unchanged, so no event is raised and Netcode is not started.
            throw;
        }
    }

    public static async void JoinRelay(string _joinCode)
    {
        try
        {
            JoinAllocation joinAllocation = await RelayService.Instance.JoinAllocationAsync(_joinCode);
            
            // Clients also need the host's connection data, which the host-side call does not
            // take.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetClientRelayData(
                joinAllocation.RelayServer.IpV4,
                (ushort)joinAllocation.RelayServer.Port,
                joinAllocation.AllocationIdBytes,
                joinAllocation.Key,
                joinAllocation.ConnectionData,
                joinAllocation.HostConnectionData);

            joinCode = _joinCode;

            NetworkManager.Singleton.StartClient();

            OnRelayJoined?.Invoke(null, null);
        }
        catch (Exception)
        {
            throw;
        }
    }
}
