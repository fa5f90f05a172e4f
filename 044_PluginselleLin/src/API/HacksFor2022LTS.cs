/*
 * On virtual reality, or on mixed reality inside the Unity editor, this swaps the main camera's
 * MRTK input module for the Input System UI input module; it throws if there is no main camera.
 */
using System;
using MelveNex.Core.Data;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.InputSystem.UI;

namespace Plugins.elleLin.API {
    public static class HacksFor2022LTS {
        public static void HackInputModulesIfRequired() {
            if (!(AppConfig.Platform == Platform.VirtualReality ||
                  AppConfig.Platform == Platform.MixedReality && AppConfig.UnityEditor)) return;

            if (Camera.main == null) throw new Exception("Main camera is null");

            Camera.main.gameObject.GetComponent<MixedRealityInputModule>().enabled = false;
            Camera.main.gameObject.AddComponent<InputSystemUIInputModule>();
        }
    }
}
