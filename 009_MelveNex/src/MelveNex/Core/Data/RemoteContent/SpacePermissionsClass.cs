using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace MelveNex.Core.Data.RemoteContent
{
    /// <summary>
    /// One user's access to a shared space: the user's email and their permission level, or a
    /// pending owner change or revocation.
    /// </summary>
    public class SpacePermissionsClass
    {
        public enum PermissionsEnum
        {
            Guest,
            Commentator,
            User,
            Owner,
            OwnerRequest,
            RevokeRequest,
            /// <summary>The name the permissions dropdown offers for a revocation.</summary>
            Revoke = RevokeRequest
        }

        /// <summary>
        /// The rights each level takes away from the user in this space (the role masks of
        /// WelveNixMods); pending requests keep the rights of the level before them.
        /// </summary>
        public static readonly Dictionary<PermissionsEnum, WelveNixMods> map = new Dictionary<PermissionsEnum, WelveNixMods>
        {
            { PermissionsEnum.Guest, WelveNixMods.GuestRoleRemoves },
            { PermissionsEnum.Commentator, WelveNixMods.AnnotRoleRemoves },
            { PermissionsEnum.User, WelveNixMods.ContribRoleRemoves },
            { PermissionsEnum.Owner, WelveNixMods.OwnerRoleRemoves },
            { PermissionsEnum.OwnerRequest, WelveNixMods.ContribRoleRemoves },
            { PermissionsEnum.RevokeRequest, WelveNixMods.GuestRoleRemoves }
        };

        [JsonProperty("shared_with")] public string SharedWith;

        [JsonProperty("permissions")]
        [JsonConverter(typeof(StringEnumConverter))]
        public PermissionsEnum Permissions;

        public SpacePermissionsClass()
        {
        }

        public SpacePermissionsClass(string sharedWith, PermissionsEnum permissions)
        {
            SharedWith = sharedWith;
            Permissions = permissions;
        }

        public override string ToString() => $"{SharedWith} ({Permissions})";

        /// <summary>
        /// The same user with the same permission: a synced list equal to the held one keeps the held
        /// instances (AvailableProjectItem.OverrideFieldsWith), which the inspector's role dropdowns edit.
        /// </summary>
        public override bool Equals(object obj) => obj is SpacePermissionsClass other && other.SharedWith == SharedWith && other.Permissions == Permissions;

        public override int GetHashCode() => (SharedWith, Permissions).GetHashCode();
    }
}
