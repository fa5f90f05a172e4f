/*
 * Routes transform-gizmo control to a backend chosen by platform: Windows and Web use
 * RuntimeLevelDesignModule, and AndroidMobile uses the plugin API. SwitchGizmo cycles the active
 * type through the private setter. ChangeGizmo also stores the choice in the applied settings and
 * saves it, once settings have been applied. APIFirstFrameSetup picks a starting gizmo for each
 * platform through ChangeGizmo, so that choice is persisted the same way.
 */
using System;
using MelveNex.AppState;
using MelveNex.Core.Data.Settings;
using MelveNex.Core.Data;
using MelveNex.Core.GlobalAppState;
using MelveNex.Modules.RuntimeLevelDesign;
using MelveNex.API.App.Routines.Settings;

namespace MelveNex.API.App.Routines
{
    public static class TransformGizmoAPI
    {
        /// <summary>
        /// Derived from the platform getter, so on platforms the getter does not list this is
        /// always false.
        /// </summary>
        public static bool GizmoIsActive => ActiveTransformGizmoType != TransformGizmoType.None;

        public static bool UpdateEnabled
        {
            get => RuntimeLevelDesignModule.TransformGizmoUpdateEnabled;
            set => RuntimeLevelDesignModule.TransformGizmoUpdateEnabled = value;
        }

        /// <summary>
        /// Get/Set current active <see cref="TransformGizmoType"/>.
        /// </summary>
        public static TransformGizmoType ActiveTransformGizmoType
        {
            get
            {
                // Platform.None and any unlisted platform report None instead of throwing, unlike
                // the setter.
                return AppConfig.Platform switch
                {
                    Platform.Windows => RuntimeLevelDesignModule.GetCurrentGizmoType(),
                    Platform.Web => RuntimeLevelDesignModule.GetCurrentGizmoType(),
                    Platform.AndroidMobile => Plugins.elleLin.API.TransformGizmoAPI.GetCurrentGizmoType,
                    _ => TransformGizmoType.None,
                };
            }

            // This setter only changes the backend. Unlike ChangeGizmo, it does not record the
            // choice in settings.
            private set
            {
                switch (AppConfig.Platform)
                {
                    case Platform.None:
                        throw new Exception("Should never be operating on Platform.None");

                    case Platform.Windows:
                        RuntimeLevelDesignModule.ChangeRLDGizmo(value);
                        break;
                    case Platform.Web:
                        RuntimeLevelDesignModule.ChangeRLDGizmo(value);
                        break;
                    case Platform.AndroidMobile:
                        Plugins.elleLin.API.TransformGizmoAPI.ChangeGizmo(value);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public static void SwitchGizmo()
        {
            // The cycle runs None or Universal, then Move, Rotate, Scale, then back to None. For
            // example, starting at Scale, one call gives None and the next gives Move. Universal
            // is left but never re-entered.
            ActiveTransformGizmoType = ActiveTransformGizmoType switch
            {
                TransformGizmoType.Universal => TransformGizmoType.Move,
                TransformGizmoType.None => TransformGizmoType.Move,
                TransformGizmoType.Move => TransformGizmoType.Rotate,
                TransformGizmoType.Rotate => TransformGizmoType.Scale,
                TransformGizmoType.Scale => TransformGizmoType.None,
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        public static void ChangeGizmo(TransformGizmoType gizmoType)
        {
            // Unlisted platforms, including None, fall through silently here, whereas the private
            // setter throws for them.
            switch (AppConfig.Platform)
            {
                case Platform.Windows:
                    RuntimeLevelDesignModule.ChangeRLDGizmo(gizmoType);
                    break;
                case Platform.Web:
                    RuntimeLevelDesignModule.ChangeRLDGizmo(gizmoType);
                    break;
                case Platform.AndroidMobile:
                    Plugins.elleLin.API.TransformGizmoAPI.ChangeGizmo(gizmoType);
                    break;
            }

            // The choice is stored in the applied settings and saved only after settings have been
            // applied at least once.
            if (GlobalSettingsState.EverApplied)
            {
                SettingsAppState.AppliedSettings.GUIContent.LastSelectedTransformGizmo.Value = gizmoType;
                // The returned task is not awaited, so the save continues after ChangeGizmo has
                // returned.
                SettingsAPI.SaveAppliedSettings();
            }
        }

        public static void APIFirstFrameSetup()
        {
            switch (AppConfig.Platform)
            {
                case Platform.Windows:
                    ChangeGizmo(TransformGizmoType.Move);
                    break;
                case Platform.Web:
                    ChangeGizmo(TransformGizmoType.None);
                    break;
                // AndroidMobile makes no change, so the plugin keeps its current gizmo.
                case Platform.AndroidMobile:
                    break;
                default:
                    ChangeGizmo(TransformGizmoType.Move);
                    break;
            }
        }

        public static void ChangeGizmoSize(float newSize)
        {
            RuntimeLevelDesignModule.ChangeGizmoSize(newSize);
            // The size is sent to both backends whatever the platform.
            Plugins.elleLin.API.TransformGizmoAPI.ChangeGizmoSize(newSize);
        }

        public static void ChangeRLDGizmoTo2D(bool is2DmodeEnabled)
        {
            RuntimeLevelDesignModule.ChangeRLDGizmoTo2D(is2DmodeEnabled);
        }

        public static void ChangeRLDTransformSpace(bool isLocalSpace)
        {
            RuntimeLevelDesignModule.ChangeTransformSpace(isLocalSpace);
        }
    }
}
