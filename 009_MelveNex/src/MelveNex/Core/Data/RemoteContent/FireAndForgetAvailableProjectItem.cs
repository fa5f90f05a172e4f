/*
 * Project item built from a space id alone; every other base constructor argument is the fixed
 * text "Mocked".
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace MelveNex.Core.Data.RemoteContent
{
    public class FireAndForgetAvailableProjectItem : AvailableProjectItem
    {
        public FireAndForgetAvailableProjectItem(string spaceId) : base("Mocked", spaceId, "Mocked", "Mocked", "Mocked")
        {
        }
    }
}
