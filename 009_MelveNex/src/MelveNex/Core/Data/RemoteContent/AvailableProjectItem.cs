/*
 * Describes one space in the project listing: Newtonsoft reads and writes only the members tagged
 * with JsonProperty, and the rest is runtime state. Sharing lives in a private permission list
 * that callers change through AddPermission and RemovePermission, and the legacy shared_with key
 * is folded into that list as guest entries on read. OverrideFieldsWith merges a newer copy of the
 * same space into this one. Items compare and hash by SpaceId alone, and SpaceMod turns the
 * signed-in user's ownership and permission entry into a WelveNixMods value.
 */
using System;
using System.Collections.Generic;
using MelveNex.Core.PrimalAppState;
using WelveNia.Container.Lists;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;

namespace MelveNex.Core.Data.RemoteContent
{
    /// <summary>
    /// With opt-in serialization, AllSpaceMetaDataPassed and Element are never written to or read
    /// from JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AvailableProjectItem
    {
        public const string DefaultNewSpaceName = "New Space";

        [JsonProperty("project_name")] public string Name;
        [JsonProperty("project_id")] public string SpaceId;
        [JsonProperty("project_attribution")] public string ProjectAttribution = "Copyright All Rights Reserved By The Creator";

        private string _displayedOwner;
        /// <summary>
        /// The getter falls back to OriginalOwnerId and then to "Unknown", so an empty displayed
        /// owner with a null owner id returns "Unknown". Because the getter is what gets
        /// serialized, displayed_owner is written with that fallback whenever no displayed owner
        /// was set.
        /// </summary>
        [JsonProperty("displayed_owner")]
        public string CurrentOwnerEmail { get {
            if (!string.IsNullOrEmpty(_displayedOwner))
            {
                return _displayedOwner;
            }
            return OriginalOwnerId ?? "Unknown";
        }
            set => _displayedOwner = value; }
        [JsonProperty("owner_id")] public string OriginalOwnerId;

        /// <summary>
        /// Private, but its JsonProperty still binds it to space_permissions. AddPermission refuses
        /// a second entry for an email that is already present.
        /// </summary>
        [JsonProperty("space_permissions")] private List<SpacePermissionsClass> _spacePermissions = new List<SpacePermissionsClass>();

        /// <summary>
        /// List of space permissions for the project. Its a read only list.
        /// </summary>
        public IReadOnlyList<SpacePermissionsClass> SpacePermissions => _spacePermissions.AsReadOnly();


        /// <summary>
        /// Builds a new list on every call, so changing the result leaves the permissions
        /// untouched.
        /// </summary>
        public List<string> SharedWith => _spacePermissions.Select(sp => sp.SharedWith).ToList();

        [Obsolete("Use SpacePermissions instead")]
        [JsonProperty("shared_with")]
        public List<string> SharedWithObsolete
        {
            get => _sharedWithObsolete;
            // Used when reading JSON: a null list becomes empty, and each legacy email that has no
            // permission entry yet is added as a Guest permission.
            set
            {
                _sharedWithObsolete = value ?? new List<string>();
                _spacePermissions.AddRange(_sharedWithObsolete
                    .Where(email => SpacePermissions.All(sp => sp.SharedWith != email))
                    .Select(email => new SpacePermissionsClass(email, SpacePermissionsClass.PermissionsEnum.Guest)));
            }
        }
        /// <summary>
        /// Newtonsoft calls ShouldSerialize plus the property name before writing; returning false
        /// means shared_with is read but never written back.
        /// </summary>
        public bool ShouldSerializeSharedWithObsolete()
        {
            return false;
        }

        [JsonProperty("creation_date")] public string CreationDate;
        [JsonProperty("thumbnail_address")] public string ThumbnailId;
        [JsonProperty("cloned_date")] public string ClonedDate;
        [JsonProperty("original_property_id")] public string OriginalPropertyId;
        [JsonProperty("is_deleted")] public bool IsDeleted;

        private List<string> _sharedWithObsolete = new List<string>();
        
        public bool AllSpaceMetaDataPassed = true;

        public ListElement3 Element;

        [JsonConstructor]
        private AvailableProjectItem()
        {
        }

        public WelveNixMods SpaceMod => GetSpaceMod();

        public AvailableProjectItem(string name, string spaceId, string displayedOwner, string ownerId, string creationDate)
        {
            Name = name;
            SpaceId = spaceId;
            CurrentOwnerEmail = displayedOwner;
            OriginalOwnerId = ownerId;
            CreationDate = creationDate;
        }

        /// <summary>
        /// Merges a newer copy into this item. Owner id, original property id, displayed owner and
        /// name are taken from the argument only when they are non-empty there, so an empty
        /// incoming value never erases a known one. SpaceId, dates, thumbnail, deletion flag and
        /// attribution stay unchanged.
        /// </summary>
        public void OverrideFieldsWith(AvailableProjectItem newAvailableProjectItem)
        {
            OriginalOwnerId = string.IsNullOrEmpty(newAvailableProjectItem.OriginalOwnerId)
                ? OriginalOwnerId
                : newAvailableProjectItem.OriginalOwnerId;
            OriginalPropertyId = string.IsNullOrEmpty(newAvailableProjectItem.OriginalPropertyId)
                ? OriginalPropertyId
                : newAvailableProjectItem.OriginalPropertyId;
            // Reads the raw field rather than the getter, so the incoming item's owner-id or
            // "Unknown" fallback is never copied in as a displayed owner.
            CurrentOwnerEmail = string.IsNullOrEmpty(newAvailableProjectItem._displayedOwner)
                ? _displayedOwner
                : newAvailableProjectItem._displayedOwner;
            Name = string.IsNullOrEmpty(newAvailableProjectItem.Name) ? Name : newAvailableProjectItem.Name;
            // An empty incoming list never clears existing permissions; otherwise the two lists
            // are compared in order using the element type's equality.
            var didSpacePermissionsChange = newAvailableProjectItem.SpacePermissions.Any() &&
                                             !SpacePermissions.SequenceEqual(newAvailableProjectItem.SpacePermissions);
            // The incoming list is taken by reference, so afterwards both items share it and a
            // permission change on either one shows in the other.
            _spacePermissions = didSpacePermissionsChange
                ? newAvailableProjectItem._spacePermissions
                : _spacePermissions;
        }

        public static AvailableProjectItem AvailableProjectItemForUserSpace() =>
            new AvailableProjectItem("UserSpace", "UserSpace", "UserSpace", "UserSpace", "UserSpace");

        /// <summary>
        /// Format "N" gives the GUID as 32 hex digits with no hyphens; the owner fields come from
        /// the signed-in user, and the date is a long date string in the current culture.
        /// </summary>
        public static AvailableProjectItem AvailableProjectItemForNewSpace(string name = DefaultNewSpaceName) =>
            new AvailableProjectItem(name, Guid.NewGuid().ToString("N"), SignedUserData.Email, SignedUserData.UserSpaceID,
                DateTime.Now.ToLongDateString());

        /// <summary>
        /// Get whether two objects are the same.
        /// Two objects are considered the same if and only if they are of the same type and have the same space id.
        /// </summary>
        /// <param name="obj">The object that will be compared with the current instance.</param>
        /// <returns><b>True:</b> The objects are the same.<br/><b>False:</b> The objects are not the same.</returns>
        public override bool Equals(object obj)
        {
            // The exact-type check means a DummyAvailableProjectItem never equals a plain
            // AvailableProjectItem, even when both have the same SpaceId.
            if (obj is null || this.GetType() != obj.GetType())
            {
                return false;
            }

            AvailableProjectItem other = (AvailableProjectItem) obj;
            bool isSameSpaceId = SpaceId == other.SpaceId;
            return isSameSpaceId;
        }

        /// <summary>
        /// Get whether another AvailableProjectItem is equal to the current instance. Useful to avoid casting.
        /// </summary>
        /// <param name="other">The AvailableProjectItem that will be compared with the current instance.</param>
        /// <returns><b>True:</b> The objects are the same.<br/><b>False:</b> The objects are not the same.</returns>
        protected bool Equals(AvailableProjectItem other)
        {
            return SpaceId == other.SpaceId;
        }

        /// <summary>
        /// Get the hash code of the current instance. It is calculated from the space id hash code.
        /// </summary>
        /// <returns>The hashcode of the current instance.</returns>
        public override int GetHashCode()
        {
            // Hashes only SpaceId, matching Equals; a null SpaceId hashes to 0.
            return SpaceId?.GetHashCode() ?? 0;
        }

        /// <summary>
        /// The owner of the space gets Undefined, and a user with no permission entry for their
        /// email gets GuestRoleRemoves. Otherwise the entry's Permissions value is looked up in
        /// SpacePermissionsClass.map.
        /// </summary>
        private WelveNixMods GetSpaceMod()
        {
            if (OriginalOwnerId == SignedUserData.UserSpaceID)
            {
                return WelveNixMods.Undefined;
            }

            var spacePermissionsClass = SpacePermissions.FirstOrDefault(sp => sp.SharedWith == SignedUserData.Email);
            if (spacePermissionsClass is null)
            {
                return WelveNixMods.GuestRoleRemoves;
            }
            else
            {
                return SpacePermissionsClass.map[spacePermissionsClass.Permissions];
            }
        }

        public void AddPermission(SpacePermissionsClass spacePermissionsClass)
        {
            if (SpacePermissions.Any(sp => sp.SharedWith == spacePermissionsClass.SharedWith))
            {
                Debug.LogWarning("Cannot add permission to " +
                                 spacePermissionsClass.SharedWith +
                                 " because it is already in the list");
                return;
            }
            _spacePermissions.Add(spacePermissionsClass);
        }

        public void RemovePermission(SpacePermissionsClass spacePermissionsClass)
        {
            if (SpacePermissions.All(sp => sp.SharedWith != spacePermissionsClass.SharedWith))
            {
                Debug.LogWarning("Cannot remove permission to " +
                                 spacePermissionsClass.SharedWith +
                                 " because it is not in the list");
                return;
            }
            // The existence check matches by email, while List.Remove matches by the element
            // type's equality and removes at most the first matching entry.
            _spacePermissions.Remove(spacePermissionsClass);
        }

        public void RemovePermission(string email)
        {
            if (SpacePermissions.All(sp => sp.SharedWith != email))
            {
                Debug.LogWarning("Cannot remove permission to " +
                                 email +
                                 " because it is not in the list");
                return;
            }
            // Removes every entry for that email, not just the first.
            _spacePermissions.RemoveAll(sp => sp.SharedWith == email);
        }
    }
}
