/*
 * Scene-level singleton. The first instance stays and any later one destroys itself. On a server
 * or host, and only while no InGameNetwork singleton exists, it instantiates and network-spawns
 * the network prefab. SpawnPlayer asks InGameNetwork to spawn the local client, hides the menu and
 * its camera, and shows the room code from Level_Controller.
 */
using Unity.Collections;
using Unity.Netcode;
using Unity.Services.Authentication;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using TMPro;

public class InGameManager : MonoBehaviour
{
    private UserSettings settings;

    [SerializeField] private GameObject menu;
    [SerializeField] private GameObject menuCamera;
    [SerializeField] private TMP_Text roomCode;

    [SerializeField] private GameObject networkPrefab;
    [SerializeField] public GameObject[] playerPrefabs;
    [SerializeField] public Transform[] spawnPoints;

    public static InGameManager singleton;

    private void Start()
    {
        if(singleton != null)
        {
            Destroy(gameObject);
            return;
        }

        singleton = this;

        settings = UserSettings.singleton;

        // An existing InGameNetwork singleton means the network object is already present, so the
        // server skips spawning another.
        if (InGameNetwork.singleton != null)
            return;

        if (NetworkManager.Singleton.IsServer || NetworkManager.Singleton.IsHost)
        {
            GameObject network = Instantiate(networkPrefab);
            InGameNetwork inGameNetwork = network.GetComponent<InGameNetwork>();
            NetworkObject networkObject = inGameNetwork.GetComponent<NetworkObject>();

            networkObject.Spawn();
        }
    }

    public void SpawnPlayer()
    {
        InGameNetwork.singleton.SpawnPlayer(NetworkManager.Singleton.LocalClientId);

        menuCamera.SetActive(false);
        menu.SetActive(false);

        roomCode.gameObject.SetActive(true);
        roomCode.text = Level_Controller.singleton.roomCode;
    }
}
