/*
 * Returns from sketching to interact mode when Escape is pressed.
 */
using MelveNex.Core.GlobalAppState;
using MelveNex.UI.InputControls;
using UnityEngine;

namespace MelveNex.UI.InputControls
{
	public class CustomShortcutsComponent : MonoBehaviour
	{
		private void Update()
		{
			if ( ControlModes.ControlMode == ControlMode.Sketching && Input.GetKeyDown( KeyCode.Escape ) ) ControlModes.SetControlMode( ControlMode.Interact );
		}
	}
}
