/*
 * Tracks which spaces are loaded by space id, and which MelveNexSpace is the loaded one. Every
 * overload reduces its argument to a SpaceId and works on a duplicate-free id list. Only the
 * MelveNexSpace overloads of Add and Remove set or clear LoadedSpace, so adding by metadata or
 * project item marks an id loaded without setting a LoadedSpace. CurrentlyLoadingAnySpace is a
 * plain flag that nothing here sets.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
    public static class LoadedSpaces
    {
        // * STATIC FIELDS ========================================================
        public static bool CurrentlyLoadingAnySpace;
        
        //* PROPERTIES ===========================================================
        public static MelveNexSpace LoadedSpace { get; private set; }
        public static bool AnySpaceIsLoaded => LoadedSpace != null;

        //* FIELDS ===================================================================
        private static readonly List<string> SpaceIds = new();
        
        //* METHODS ==================================================================
        public static bool IsLoaded(MelveNexSpace space) => IsLoaded(space.SpaceId);
        /// <summary>
        /// Each overload reads SpaceId from its argument, so passing null throws a
        /// NullReferenceException.
        /// </summary>
        public static bool IsLoaded(AvailableProjectItem availableSpace) => IsLoaded(availableSpace.SpaceId);
        public static bool IsLoaded(SpaceMetaData spaceMeta) => IsLoaded(spaceMeta.SpaceId);
        public static bool IsLoaded(string spaceId) => SpaceIds.Contains(spaceId);
        
        public static void Add(AvailableProjectItem availableSpace) => Add(availableSpace.SpaceId);
        public static void Add(SpaceMetaData spaceMeta) => Add(spaceMeta.SpaceId);
        public static void Add(MelveNexSpace space)
        {
            Add(space.SpaceId);
            // Replaces any earlier LoadedSpace without removing that space's id, so several ids
            // can be listed while only one space is held.
            LoadedSpace = space;
        }
        private static void Add(string spaceId)
        {
            // Adding an id already present does nothing, so the list holds each id once and a
            // single Remove fully clears it.
            if (!SpaceIds.Contains(spaceId))
                SpaceIds.Add(spaceId);
        }
        
        public static void Remove(AvailableProjectItem availableSpace) => Remove(availableSpace.SpaceId);
        public static void Remove(SpaceMetaData spaceMeta) => Remove(spaceMeta.SpaceId);
        public static void Remove(MelveNexSpace space)
        {
            Remove(space.SpaceId);

            // Only the MelveNexSpace overload checks against LoadedSpace; it logs on mismatch but
            // still clears LoadedSpace.
            if (LoadedSpace?.SpaceId != space.SpaceId)
                Debug.LogError("Only should be able to load one space at a time and these space IDs don't match.");
            
            LoadedSpace = null;
        }
        private static void Remove(string spaceId)
        {
            if (SpaceIds.Contains(spaceId))
                SpaceIds.Remove(spaceId);
        }
    }
}
