/*
 * Signs the game in to Unity Services and runs relay hosting and joining through Netcode,
 * reporting progress through static events. On first start, a single persistent instance
 * initializes the services, signs in anonymously and then loads the main menu. CreateRelay
 * allocates a relay, gets its join code and starts a host; JoinRelay joins an allocation by code
 * and starts a client. Each one raises OnRelayJoinStarted first, then OnRelayJoined on success or
 * OnRelayJoinFailed on an exception, which is then rethrown.
 */
using System;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ServicesSetup : MonoBehaviour
{
    public delegate void ReturnEmpty_Delegate();
    public delegate void ReturnString_Delegate(string joinCode);
    public static event ReturnEmpty_Delegate OnServicesSignedIn;
    public static event ReturnEmpty_Delegate OnRelayJoinFailed;
    public static event ReturnEmpty_Delegate OnRelayJoinStarted;
    public static event ReturnString_Delegate OnRelayJoined;
    public static ServicesSetup singleton;

    /// <summary>
    /// Passed to the relay allocation as its maximum number of connections.
    /// </summary>
    public static int maximumConnections = 11;

    public static string joinCode;

    private async void Awake()
    {
        if (singleton != null)
        {
            Destroy(gameObject); 
            return;
        }
        singleton = this;
        DontDestroyOnLoad(gameObject); 

        // Services must finish initializing before the authentication service is used, and the
        // main menu loads only after sign-in completes.
        await UnityServices.InitializeAsync();
        AuthenticationService.Instance.SignedIn += () => { OnServicesSignedIn?.Invoke(); };
        await AuthenticationService.Instance.SignInAnonymouslyAsync();


        SceneManager.LoadScene("MainMenu");
    }

    private void OnDisable()
    {
        AuthenticationService.Instance.SignedIn -= () => { };
    }
    public static async void CreateRelay()
    {
        OnRelayJoinStarted?.Invoke();
        try
        {
            Allocation _allocation = await RelayService.Instance.CreateAllocationAsync(maximumConnections);
            joinCode = await RelayService.Instance.GetJoinCodeAsync(_allocation.AllocationId);
            
            // The relay's address, port, allocation id, key and connection data configure the
            // transport before the host starts, so host traffic goes through the relay.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetRelayServerData(_allocation.RelayServer.IpV4, (ushort)_allocation.RelayServer.Port,
                _allocation.AllocationIdBytes, _allocation.Key, _allocation.ConnectionData);
            NetworkManager.Singleton.StartHost();

            OnRelayJoined(joinCode);
        }
        catch (System.Exception e)
        {
            OnRelayJoinFailed?.Invoke();
            Debug.LogError(e);
            throw;
        }
        AuthenticationService.Instance.SignedIn -= () => { };
    }

    public static async void JoinRelay(string _joinCode) 
    {
        OnRelayJoinStarted?.Invoke();
        try
        {
            JoinAllocation _allocation = 
                await RelayService.Instance.JoinAllocationAsync(_joinCode);

            // Clients also need the host's connection data to reach the host through the relay.
            NetworkManager.Singleton.GetComponent<UnityTransport>().SetClientRelayData(_allocation.RelayServer.IpV4, (ushort)_allocation.RelayServer.Port,
                _allocation.AllocationIdBytes, _allocation.Key, _allocation.ConnectionData, _allocation.HostConnectionData);
            joinCode = _joinCode;

            NetworkManager.Singleton.StartClient();

            OnRelayJoined?.Invoke(joinCode);
        }
        catch (System.Exception)
        {
            OnRelayJoinFailed?.Invoke();
            throw;
        }

        AuthenticationService.Instance.SignedIn -= () => { };
    }
}
