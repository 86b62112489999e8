/*
 * Checks UserRights.HasRight on rights parsed from JSON, and the order of UserFileService events.
 * A right holds when the user is root, or when a customer entry with the given customer id or an
 * experience entry with the given experience id lists it. Right names compare case-sensitively.
 * UserFileService reports the file info during StartGetUserFiles and reports the sync completion
 * one frame later.
 */
using System.Collections.Generic;
using Lorsavo.LorveVio.Core.UnityUtils;
using Lorsavo.LorveVio.MLC.Authorization;
using UnityEngine;
using Xunit;

namespace Lorsavo.LorveVio.Tests.Login
{
    public class AuthorizationRulesTests : EngineTest
    {
        private static UserRights Rights(string json)
        {
            return JsonUtility.FromJson<UserRights>(json);
        }

        [Fact]
        public void HasRightForRootCustomerAndExperienceEntries()
        {
            Assert.True(Rights("{\"isRoot\": true}").HasRight("read", 1, 7));

            var rights = Rights("{\"identities\": {"
                + "\"customers\": [{\"id\": 1, \"role\": {\"rights\": [\"test-release\"]}}, {\"id\": 1, \"role\": {\"rights\": [\"read\"]}}],"
                + "\"experiences\": [{\"id\": 7, \"role\": {\"rights\": [\"write\"]}}]}}");
            // Both customer entries have id 1, and "read" is only in the second, so matching
            // entries after the first are searched too.
            Assert.True(rights.HasRight("read", 1, 0));
            Assert.True(rights.HasRight("write", 2, 7));
            // Customer 2 matches nothing and experience 7 only grants "write", so "read" fails.
            Assert.False(rights.HasRight("read", 2, 7));
            Assert.False(rights.HasRight("Read", 1, 7));
            Assert.False(Rights("{\"identities\": {\"customers\": [], \"experiences\": []}}").HasRight("read", 1, 7));
        }

        private class ProviderHost : MonoBehaviour { }

        [Fact]
        public void UserFileServiceReportsTheFilesThenTheSyncOnALaterFrame()
        {
            var provider = UnityProvider.Create(new GameObject("host").AddComponent<ProviderHost>());
            var service = new UserFileService(provider, null, null);
            var events = new List<string>();
            service.UserFilesInfoFinishedEvent += (o, e) => events.Add(e.Status + " " + e.Folders.Length);
            service.SyncCompletedEvent += (o, e) => events.Add("sync");

            service.StartGetUserFiles("token", 7, "root", "ben");
            // The file info is reported synchronously, with status OK and no folders.
            Assert.Equal(new[] { "OK 0" }, events);

            Host.Step();
            Assert.Equal(new[] { "OK 0", "sync" }, events);
        }
    }
}
