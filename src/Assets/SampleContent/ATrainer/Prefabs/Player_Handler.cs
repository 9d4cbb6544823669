/*
 * A client RPC stores a spawn position and, after 0.1 s, only the owning instance places its body
 * through Movement_Controller.Init, which then makes the rigidbody dynamic. isEnabled records
 * ownership at start.
 */
using UnityEngine;
using Unity.Netcode;

public class Player_Handler : NetworkBehaviour
{
    [HideInInspector] public bool isEnabled;

    [SerializeField] private GameObject body;
    [SerializeField] private GameObject camera;
    private Vector3 pos;


    void Start()
    {
        isEnabled = IsOwner;
    }

    [ClientRpc]
    public void SpawnInit_ClientRpc(Vector3 _pos)
    {
        pos = _pos;
        Invoke("Spawn", 0.1f);
    }
    public void Spawn()
    {
        if (IsOwner)
            body.GetComponent<Movement_Controller>().Init(pos);
    }
}
