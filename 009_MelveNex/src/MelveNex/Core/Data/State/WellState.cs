/*
 * Well collars state that adds only its "WellCollarsState" type tag to BaseState. Identity, the
 * update buffer and change events all come from the base class.
 */
using MelveNex.Core.Data.MelveNexContent;
using Newtonsoft.Json;

namespace MelveNex.Core.Data.State
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WellState : BaseState
    {
        
        #region Fields
        [JsonProperty("state_type")]
        public const string StateType = "WellCollarsState";

        #endregion
        
        #region Serialize
        public WellState(MelveNexContentBase melveNexContent, DataHasher dataHasher) : base((MelveNexContentBase)melveNexContent)
        {
        }
        /// <summary>
        /// Used by Json.NET. The state stays unlinked until LinkStateToMelveNexContent is called.
        /// </summary>
        [JsonConstructor]
        WellState()
        {
            
        }
        
        #endregion
    }
}
