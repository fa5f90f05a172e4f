/*
 * Tracks a left Alt or left Control hotkey each frame and swaps the camera-mode button icon while
 * it is held. On the first frame of a press it saves the button's current background and shows a
 * stop-circle icon. On release it restores the saved background. While the key is held or orbiting
 * is active, it moves the camera orbit point to the selected content and draws a yellow sphere
 * outline there. Start deactivates the object on every platform except META_QUEST_2.
 */
using MelveNex.Core.Data;
using MelveNex.Core.Data.GUI.UIToolkitElementsQueries;
using MelveNex.Core.MelveNexRoutines.Helpers;
using MelveNex.Core.MelveNexRoutines.Helpers.Shapes3D;
using MelveNex.Core.GlobalAppState;
using MelveNex.Core.PrimalAppState;
using RLD;
using UnityEngine;

namespace MelveNex.Modules.RuntimeLevelDesign
{
  public class OrbitPivotRender : MonoBehaviour
  {
    private MeshRenderer _meshRenderer;
    private Mesh _mesh;

    private bool _orbitingHotKeyPressed;
    /// <summary>
    /// Static, so every instance shares it. It stays true for the whole press, which makes the icon
    /// swap happen once and the camera re-aim happen on every held frame.
    /// </summary>
    private static bool _orbitingHotKeyPressedLastFrame;
    private static UnityEngine.UIElements.StyleBackground _previousIcon;

    private void Start()
    {
      if (AppConfig.Platform != Platform.META_QUEST_2)
      {
        gameObject.SetActive(false);
      }
    }

    private void Update()
    {


      if (Input.GetKey(KeyCode.LeftAlt) ||
          Input.GetKey(KeyCode.LeftControl))
      {
        _orbitingHotKeyPressed = true;
        // The icon is saved only on the first frame of a press, before it is replaced, so that
        // release restores the icon that was there before the press.
        if (!_orbitingHotKeyPressedLastFrame)
        {
          _orbitingHotKeyPressedLastFrame = true;

          _previousIcon = UIToolkitElements.CameraModeIconButton.Icon.style.backgroundImage;

          UIToolkitElements.CameraModeIconButton.SetImage("icons-white/stop-circle.png");
        }
      }
      else
      {
        _orbitingHotKeyPressed = false;

        if (_orbitingHotKeyPressedLastFrame)
        {
          _orbitingHotKeyPressedLastFrame = false;
        }

        // The icon is restored only if one was saved. Clearing it afterwards stops later frames
        // without the key from overwriting the button again.
        if (_previousIcon != (Texture2D)null)
        {
          UIToolkitElements.CameraModeIconButton.Icon.style.backgroundImage = _previousIcon;
          _previousIcon = (Texture2D)null;
        }
      }

      if (_orbitingHotKeyPressed || RuntimeLevelDesignModule.OrbitingActive)
      {
        ChangeOrbitingPivot();

        var tm = gameObject.transform;
        // The sphere radius is half the object's local x scale. For example, a scale of 0.2 draws
        // a radius of 0.1 around the orbit point.
        PrimitivesDrawer.DrawSphereOutline(RTFocusCamera.OrbitPoint, tm.localScale.x / 2f, tm,
          WelveNixColors.Yellow);
      }
    }

    private static void ChangeOrbitingPivot()
    {
      // The camera is turned to face the current orbit point before that point is updated. This
      // only happens while the hotkey is held; orbiting alone leaves the rotation unchanged.
      if (_orbitingHotKeyPressedLastFrame && Camera.main != null)
      {
        Camera.main.transform.rotation = Quaternion.LookRotation(RTFocusCamera.OrbitPoint - Camera.main.transform.position);
      }

      if (GlobalSelector.SelectedContent == null) // Pivot to center of hologram, if not selected.
      {
        MonoSingleton<RTFocusCamera>.Get.UpdateOrbitPoint();
        return;
      }

      var content = GlobalSelector.SelectedContent.GameObject;

      // Uses only the first renderer found under the content; content without any renderer uses
      // its transform position.
      var contentRenderer = content.GetComponentInChildren<Renderer>();
      MonoSingleton<RTFocusCamera>.Get.UpdateOrbitPoint(
        contentRenderer != null ? contentRenderer.bounds.center : content.transform.position);
    }
  }
}
