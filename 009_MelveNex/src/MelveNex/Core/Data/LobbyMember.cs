/*
 * Holds the name, color, device type and host flag of one lobby participant.
 */
using UnityEngine;

namespace MelveNex.Core.Data
{
	public class LobbyMember
	{
		public Color playerColor;
		public string playerName;
		public string playerDeviceType;
	
		public bool isHost;
	}
}
