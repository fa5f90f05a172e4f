/*
 * Shows each remote player's avatar in the form that matches the device that player runs on. The
 * owning client sends its platform name to the server, which stores it in a network variable that
 * only the server can write. Every instance then switches its avatar objects when that value
 * arrives or changes, except the owner's own instance, which never switches. For an XR owner, the
 * server also spawns left-hand and right-hand objects owned by that client.
 */
using UnityEngine;
using Unity.Netcode;
using Unity.Collections;
using MelveNex.Core.Data;


namespace MelveNex.Modules.Multiplayer
{
    internal class SetAvatarByDevice : NetworkBehaviour
    {
        public GameObject mobileAvatar;
        public GameObject desktopAvatar;
        public GameObject xrAvatar;
        public GameObject xrAvatarLeftHand;
        public GameObject xrAvatarRightHand;
        public GameObject defaultAvatar;

        /// <summary>
        /// Holds the platform name as text of at most 64 bytes, which everyone can read. Until the
        /// owner's RPC arrives it reads "no name", which selects the default avatar.
        /// </summary>
        readonly NetworkVariable<FixedString64Bytes> _deviceType = new NetworkVariable<FixedString64Bytes>(new FixedString64Bytes("no name"), NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
        
        void Start()
        {
            if (IsOwner)
            {
                SetDeviceTypeServerRPC(AppConfig.Platform.ToString());
            }
        }

        public override void OnNetworkSpawn()
        {
            // Applies the value already synced at spawn, because OnValueChanged fires only on
            // later changes. The handler ignores the old value passed here.
            ActivateAvatarByDevice(new FixedString64Bytes("default"), _deviceType.Value);
            _deviceType.OnValueChanged += ActivateAvatarByDevice;
            
            if (IsOwner)
            {
                SetDeviceTypeServerRPC(AppConfig.Platform.ToString());

                if (AppConfig.Platform == Platform.XR)
                {
                    // The owner asks for hands under its own client id. On a plain client,
                    // SpawnHands forwards the request to the server.
                    SpawnHands(NetworkManager.Singleton.LocalClientId);
                }
            }
        }
        
        [ServerRpc]
        void SpawnHandsServerRPC(ulong clientId)
        {
            SpawnHands(clientId);
        }

        void SpawnHands(ulong clientId)
        {
            // Only the server may spawn network objects. Each hand is instantiated here and
            // spawned with clientId as its owner.
            if (IsServer || IsHost)
            {
                GameObject leftHand = Instantiate(xrAvatarLeftHand);
                GameObject rightHand = Instantiate(xrAvatarRightHand);
                leftHand.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);
                rightHand.GetComponent<NetworkObject>().SpawnWithOwnership(clientId);
                return;
            }
            
            // The server receives this call and runs SpawnHands again, where IsServer is true.
            SpawnHandsServerRPC(clientId);
        }
       
 
        [ServerRpc]
        void SetDeviceTypeServerRPC(string deviceType)
        {
            // Setting the value on the server replicates it to every client and fires
            // ActivateAvatarByDevice on each of them.
            _deviceType.Value = new FixedString64Bytes(deviceType);
        }

        void ActivateAvatarByDevice(FixedString64Bytes oldPlatform, FixedString64Bytes newPlatform)
        {
            string platform = newPlatform.Value;

            // The owner's own avatar objects are left untouched, whatever the platform.
            if (!IsOwner)
            {
                // Names are compared exactly and with case, so "Desktop" picks the desktop avatar
                // but "desktop" falls through to the default.
                if (platform.Equals("Mobile"))
                {
                    mobileAvatar.SetActive(true);
                    desktopAvatar.SetActive(false);
                    xrAvatar.SetActive(false);
                    defaultAvatar.SetActive(false);
                    return;
                }
                if (platform.Equals("Desktop"))
                {
                    mobileAvatar.SetActive(false);
                    desktopAvatar.SetActive(true);
                    xrAvatar.SetActive(false);
                    defaultAvatar.SetActive(false);
                    return;
                }
                if (platform.Equals("XR"))
                {
                    mobileAvatar.SetActive(false);
                    desktopAvatar.SetActive(false);
                    xrAvatar.SetActive(true);
                    defaultAvatar.SetActive(false);
                    return;
                }
                
                // Any other name, including the initial "no name", leaves only the default avatar
                // active.
                mobileAvatar.SetActive(false);
                desktopAvatar.SetActive(false);
                xrAvatar.SetActive(false);
                defaultAvatar.SetActive(true);
            }
        }
    }
}
