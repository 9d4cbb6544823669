/*
 * Connects the host and join buttons to the relay service: the host button creates a relay
 * allocation, and the join button uses the code typed into the input field. Listeners are added in
 * Start and all of them are removed in OnDisable.
 */
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class MenuNetwork_Controller : MonoBehaviour
{
    [SerializeField] private Button host_Button;
    [SerializeField] private Button client_Button;

    [SerializeField] private TMP_InputField joinCode_Field;

    // Start is called before the first frame update
    void Start()
    {
        host_Button.onClick.AddListener(() =>
        {
            ServicesSetup.CreateRelay();
        });
        client_Button.onClick.AddListener(() =>
        {
            // The field text is read when the button is clicked, not when Start runs.
            ServicesSetup.JoinRelay(joinCode_Field.text);
        });
    }

    void OnDisable()
    {
        host_Button.onClick.RemoveAllListeners();
        client_Button.onClick.RemoveAllListeners();
    }

}
