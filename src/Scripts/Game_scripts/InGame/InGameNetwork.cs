/*
 * Spawns each player's character on the server at a chosen spawn point. A client calls
 * SpawnPlayer, which sends its chosen class to the server; the server then creates that class's
 * prefab, gives ownership to the client and tells the player object where to start. Spawn points
 * with no masked colliders in range are picked at random when any exist; otherwise the point whose
 * nearest collider is farthest away is used.
 */
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class InGameNetwork : NetworkBehaviour
{
    public static InGameNetwork singleton;
    public float spawnCheckRadius = 10f;
    public LayerMask spawnCheckMask;
    void Start()
    {
        if (singleton != null)
        {
            Destroy(gameObject);
            return;
        }
        singleton = this;
    }

    public void SpawnPlayer(ulong clientId)
    {
        SpawnPlayer_ServerRpc(clientId, UserSettings.playerClass);
    }

    [ServerRpc(RequireOwnership = false)]
    void SpawnPlayer_ServerRpc(ulong clientId, Classes playerClass, ServerRpcParams rpcParams = default)
    {
        // Does nothing unless the network session is running.
        if (NetworkManager == null || !NetworkManager.IsListening) { return; }

        ulong senderId = rpcParams.Receive.SenderClientId;
        // Only the client itself or the server may request a spawn for a given client id.
        if (senderId != clientId && senderId != NetworkManager.ServerClientId) { return; }

        var spawnPoint = FindSafeSpawnPoint();

        // The class enum's value indexes the manager's prefab list, so the list order must match
        // the enum.
        GameObject player = Instantiate(InGameManager.singleton.playerPrefabs[(int)playerClass], Vector3.zero, Quaternion.identity);
        player.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);

        player.GetComponent<Player_Handler>().SpawnInit_ClientRpc(spawnPoint.position);
    }

    public Transform FindSafeSpawnPoint()
    {
        Transform safestPoint = null;
        float maxSafetyScore = 0;
        List<Transform> safePoints = new List<Transform>();

        // Evaluate each spawn point
        foreach (Transform point in InGameManager.singleton.spawnPoints)
        {
            // Unsafe points are scored by their distance to the nearest collider, and only a
            // strictly higher score replaces the best, so on a tie the earlier point stays.
            if(!IsSafeSpawnPoint(point.position))
            {
                float safetyScore = DistanceFromEnemies(point.position);

                if(safetyScore > maxSafetyScore)
                {
                    maxSafetyScore = safetyScore;
                    safestPoint = point;
                }

                continue;
            }
            safePoints.Add(point);
        }

        // Prefer a random safe spawn point, otherwise the one furthest from nearby colliders
        if(safePoints.Count > 0)
        {
            return safePoints[Random.Range(0, safePoints.Count)];
        }

        return safestPoint;
    }

    private bool IsSafeSpawnPoint(Vector3 spawnPoint)
    {
        Collider[] colliders = Physics.OverlapSphere(spawnPoint, spawnCheckRadius, spawnCheckMask);

        if(colliders.Length == 0) { return true; }
        return false;
    }

    private float DistanceFromEnemies(Vector3 point)
    {
        // Only colliders inside spawnCheckRadius are found, so a point that has overlaps scores
        // between 0 and that radius.
        float minDistance = Mathf.Infinity;

        Collider[] colliders = Physics.OverlapSphere(point, spawnCheckRadius, spawnCheckMask);

        foreach (Collider collider in colliders)
        {
            float tempDistance = Vector3.Distance(point, collider.transform.position);
            if(tempDistance < minDistance)
            {
                minDistance = tempDistance;
            }
        }

        return minDistance;
    }
}
