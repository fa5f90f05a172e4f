/*
 * Uploads a one-triangle mesh under a fresh space id and reads it back through
 * WelveNixClientInterface, then checks what a switch to offline mode leaves readable. A space
 * whose cache mode is Always and that was read once online can still be read offline. A blob never
 * read online gives ResourceNotFoundException. xUnit builds a new instance for each test, so each
 * test gets its own space id and sign-in. Dispose returns to online mode so offline state does not
 * reach later tests.
 */
using System;
using MelveNex.API.App.Routines;
using MelveNex.Core.Data;
using MelveNex.Core.Data.CustomExceptions;
using MelveNex.Core.Data.UploadingSchemas;
using MelveNex.Core.Data.WelveNix;
using MelveNex.Core.MelveNexRoutines;
using MelveNex.Core.PrimalAppState;
using MelveNex.Modules.WelveNixClient;
using UnityEngine;
using Xunit;

namespace MelveNex.Tests.Client
{
    /// <summary>
    /// A surface uploaded through the SAS link the gateway hands out (upload_le, as imports do), read
    /// back through the response cache, and read again from the cache in offline mode (job A.8).
    /// </summary>
    public sealed class BlobCacheTests : IDisposable
    {
        /// <summary>
        /// The N format gives 32 hex digits without hyphens.
        /// </summary>
        private readonly string _spaceId = Guid.NewGuid().ToString("N");

        public BlobCacheTests()
        {
            Session.SignInAlice();
        }

        public void Dispose()
        {
            OfflineModeAPI.EnterOnlineMode();
            // Teardown fails if leaving offline mode has not taken effect by the time
            // EnterOnlineMode returns.
            Assert.False(PrimalOfflineModeState.Enabled);
        }

        /// <summary>
        /// Three vertices and one cell 0, 1, 2. The header's name metadata comes back as the read
        /// mesh's Name.
        /// </summary>
        private static WelveNixUnstructRawData Triangle() => new WelveNixUnstructRawData(
            new WelveNixMeshHeader { MetaData = { ["name"] = "triangle" } },
            new WelveNixMesh(new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 2, 0) }, new[] { 0, 1, 2 }));

        private void UploadTriangle(string path)
        {
            // The same path serves as the blob path and as the upload's FileName, and the owner is
            // the signed-in user.
            Session.Await(() => WelveNixClientInterface.PushWelveNixUnstructFilesToBlob(Triangle(), path,
                new UploadLEParams(_spaceId) { FileName = path, OwnerId = SignedUserData.UserId }));
        }

        [Fact]
        public void AnUploadedSurfaceIsReadBackThroughTheCache()
        {
            UploadTriangle("scan_mesh/triangle");

            var read = Session.Await(() => WelveNixClientInterface.GetUnstructuredMesh(_spaceId, "scan_mesh/triangle"));

            Assert.Equal(new Vector3(0, 2, 0), read.Mesh.Vertices[2]);
            Assert.Equal(new[] { 0, 1, 2 }, read.Mesh.Cells);
            Assert.Equal("triangle", read.Name);
        }

        [Fact]
        public void OfflineASpaceMadeAvailableOfflineIsReadFromTheCache()
        {
            // As "make available offline" does before loading the space once online.
            LocalCache.SetProjectCacheControlMode(_spaceId, CacheMode.Always);
            UploadTriangle("scan_mesh/offline");
            // This online read is what lets the offline read below succeed; its result is
            // discarded.
            Session.Await(() => WelveNixClientInterface.GetUnstructuredMesh(_spaceId, "scan_mesh/offline"));

            OfflineModeAPI.EnterOfflineMode();
            var read = Session.Await(() => WelveNixClientInterface.GetUnstructuredMesh(_spaceId, "scan_mesh/offline"));

            Assert.True(PrimalOfflineModeState.Enabled);
            Assert.Equal(new Vector3(1, 0, 0), read.Mesh.Vertices[1]);
            // The offline-available cache holds what was read above, so its size must be above
            // zero.
            Assert.True(WelveNixClientInterface.MeasureOfflineAvailableCacheSizeInBytes() > 0);
        }

        [Fact]
        public void OfflineWhatWasNeverCachedIsNotFound()
        {
            UploadTriangle("scan_mesh/never-read");

            OfflineModeAPI.EnterOfflineMode();

            // The blob was uploaded but never read online, so offline there is nothing cached for
            // it. The raw read uses the path with .le appended.
            Assert.Throws<ResourceNotFoundException>(() => Session.Await(() =>
                WelveNixClientInterface.GetByteArrayFromBlob(_spaceId, "scan_mesh/never-read.le")));
        }
    }
}
