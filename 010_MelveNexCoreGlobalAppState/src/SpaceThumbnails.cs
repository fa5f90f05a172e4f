/*
 * Caches thumbnail textures by space id for the life of the app. The overloads for spaces, project
 * items and metadata all reduce to the string id, so the same id from any of them shares one
 * entry. A lookup of an unknown id returns null. A null texture never stores or removes anything,
 * and it logs an error only when an entry for that id already exists.
 */
using System.Collections.Generic;
using MelveNex.Core.Data.MelveNexContent;
using MelveNex.Core.Data.RemoteContent;
using UnityEngine;

namespace MelveNex.Core.GlobalAppState
{
  /// <summary> Stores prerendered image thumbnails of spaces. Scope is the running app instance. </summary>
  public static class SpaceThumbnails
  {
    /// <summary>
    /// Entries are only added or replaced here; nothing removes them.
    /// </summary>
    private static readonly Dictionary<string, Texture2D> Thumbnails = new();


    public static Texture2D GetThumbnail(string spaceId)
    {
      // A null spaceId makes the Dictionary throw ArgumentNullException.
      if (!Thumbnails.ContainsKey(spaceId))
      {
        return null;
      }

      return Thumbnails[spaceId];
    }
    public static Texture2D GetThumbnail(MelveNexSpace space) => GetThumbnail(space.SpaceId);
    public static Texture2D GetThumbnail(AvailableProjectItem availableSpace) => GetThumbnail(availableSpace.SpaceId);
    public static Texture2D GetThumbnail(SpaceMetaData spaceMeta) => GetThumbnail(spaceMeta.SpaceId);


    public static void SetThumbnail(string spaceId, Texture2D texture)
    {
      if (texture == null)
      {
        if (Thumbnails.ContainsKey(spaceId))
        {
          Debug.LogError("Tried to nullify existing thumbnail.");
        }

        return;
      }

      // A later non-null texture for the same id replaces the earlier one.
      Thumbnails[spaceId] = texture;
    }
    public static void SetThumbnail(MelveNexSpace space, Texture2D texture) => SetThumbnail(space.SpaceId, texture);
    public static void SetThumbnail(AvailableProjectItem availableSpace, Texture2D texture) => SetThumbnail(availableSpace.SpaceId, texture);
    public static void SetThumbnail(SpaceMetaData spaceMeta, Texture2D texture) => SetThumbnail(spaceMeta.SpaceId, texture);
  }
}
