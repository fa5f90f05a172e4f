/*
 * Reads the space's SpaceState from the server by content id and space id, and applies it to the
 * space through SetState, passing true.
 */
using System.Threading.Tasks;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.State;
using MelveNex.Modules.WelveNixClient;

namespace MelveNex.API.Content.Server.State
{
	public static class StateSetterAPI
	{
		public static async Task PullAndSetProjectState(MelveNexSpace spaceData)
		{
			var spaceState = await WelveNixClientInterface.ReadContentState<SpaceState>(spaceData.MelveNexContentId, spaceData.SpaceId);
			spaceData.SetState(spaceState, true);
		}
	}
}
