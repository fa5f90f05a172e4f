/*
 * Camera settings collection: move, look and zoom speeds, near and far clip planes for model and
 * real scale, and an AR camera toggle. Each has a default and a label, and the constructor
 * registers all of them in List. The static initial desktop pose is kept outside the collection.
 */
using UnityEngine;
using Newtonsoft.Json;
namespace MelveNex.Core.Data.Settings
{
    public class CameraSettings : SettingsCollectionBase
    {
        [JsonProperty]
        public readonly FloatSetting MoveSpeed = new()
        {
            Value = 15,
            Label = "Move Speed"
        }; 
        
        [JsonProperty]
        public readonly FloatSetting LookSpeed = new()
        {
            Value = 5,
            Label = "Look Speed"
        };
         
        [JsonProperty]
        public readonly FloatSetting ZoomSpeed = new()
        {
            Value = 30,
            Label = "Zoom Speed"
        }; 
       
        /// <summary>
        /// Both clip ranges keep the same far-to-near ratio. At model scale it is 100 / 0.0001 =
        /// 1,000,000, and at real scale it is 100000 / 0.1 = 1,000,000.
        /// </summary>
        [JsonProperty]
        public readonly FloatSetting NearClipPlaneAtModelScale = new()
        {
            Value = 0.0001f,
            Label = "Near Clip Plane (Model Scale)"
        }; 
        
        [JsonProperty]
        public readonly FloatSetting FarClipPlaneAtModelScale = new()
        {
            Value = 100,
            Label = "Far Clip Plane (Model Scale)"
        }; 
        
        [JsonProperty]
        public readonly FloatSetting NearClipPlaneAtRealScale = new()
        {
            Value = 0.1f,
            Label = "Near Clip Plane (Real Scale)"
        }; 
        
        [JsonProperty]
        public readonly FloatSetting FarClipPlaneAtRealScale = new()
        {
            Value = 100000,
            Label = "Far Clip Plane (Real Scale)"
        };
        
        [JsonProperty]
        public readonly BoolSetting ARCamera = new()
        {
            Value = true,
            Label = "AR Camera"
        }; 

        public CameraSettings()
        {
            // ARCamera comes first here, unlike the field order. This is the order these settings
            // take in AllSettings.SettingsList.
            List.AddRange(new SettingBase[] {ARCamera, MoveSpeed, LookSpeed, ZoomSpeed, NearClipPlaneAtModelScale, FarClipPlaneAtModelScale, NearClipPlaneAtRealScale, FarClipPlaneAtRealScale});
        }
        #region Classic mode

        /// <summary>
        /// Static, so it is neither in List nor written by Json.NET.
        /// </summary>
        public static readonly Vector3 DesktopInitialCameraPosition = new(1, 0.5f, -1);
        /// <summary>
        /// Unity Euler angles in degrees for the initial desktop camera rotation.
        /// </summary>
        public static readonly Vector3 DesktopInitialCameraEulerAngles = new(20, -40, 0);
        #endregion
    }
}
