// Stand-in for the Google Play Games saved-game client (a plain stand-in, not the plugin). Each
// slot is kept in the host's data folder, under Application.persistentDataPath/savedgames/:
//   NAME.data  the bytes last committed (absent until the first commit: reads as null)
//   NAME.meta  line 1 the description, line 2 the played time in ticks
//   NAME.png   the cover image, when one was given
// One copy per slot, so there is never a conflict to resolve. Callbacks run before the call returns.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>
    /// Keeps saved-game slots as local files for the signed-in local user. Each public call first
    /// checks user.authenticated and otherwise answers AuthenticationError. Open reads the
    /// description and played time back from the .meta file. Commit applies the metadata update,
    /// then writes the .data and .meta files. Read returns the stored bytes. The status enums and
    /// ISavedGameMetadata here carry fewer members than the plugin's, whose statuses also report
    /// timeouts and internal errors.
    /// </summary>
    public enum SavedGameRequestStatus { Success, AuthenticationError }

    public enum SelectUIStatus { SavedGameSelected, UserClosedUI, AuthenticationError }

    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        string Filename { get; }
        string Description { get; }
    }

    class SlotMetadata : ISavedGameMetadata
    {
        public string Filename { get; set; }
        public string Description { get; set; }
        public TimeSpan TotalTimePlayed { get; set; }
        public override string ToString() { return "saved game '" + Filename + "'"; }
    }

    public class SavedGameMetadataUpdate
    {
        string description;
        TimeSpan? playedTime;
        byte[] cover;

        /// <summary>Applies the changes that were set; the rest of the slot stays as it was.</summary>
        internal void ApplyTo(SlotMetadata slot, string coverPath)
        {
            if (description != null) slot.Description = description;
            if (playedTime.HasValue) slot.TotalTimePlayed = playedTime.Value;
            if (cover != null) File.WriteAllBytes(coverPath, cover);
        }

        public class Builder
        {
            readonly SavedGameMetadataUpdate update = new SavedGameMetadataUpdate();

            public Builder WithUpdatedPlayedTime(TimeSpan time) { update.playedTime = time; return this; }

            public Builder WithUpdatedDescription(string description) { update.description = description; return this; }

            public Builder WithUpdatedPngCoverImage(byte[] png) { update.cover = png; return this; }

            public SavedGameMetadataUpdate Build() { return update; }
        }
    }

    public class SavedGameClient
    {
        readonly ILocalUser user;

        internal SavedGameClient(ILocalUser user) { this.user = user; }

        static string Folder { get { return Path.Combine(Application.persistentDataPath, "savedgames"); } }

        static string PathOf(string filename, string ext) { return Path.Combine(Folder, filename + ext); }

        /// <summary>
        /// The source and resolutionStrategy arguments are ignored here, while the plugin uses them
        /// to choose between cache and network and to settle conflicting copies.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated) { Fail("open", callback); return; }
            var slot = new SlotMetadata { Filename = filename, Description = string.Empty };
            string meta = PathOf(filename, ".meta");
            if (File.Exists(meta))
            {
                string[] lines = File.ReadAllLines(meta);
                slot.Description = lines[0];
                slot.TotalTimePlayed = new TimeSpan(long.Parse(lines[1]));
            }
            Debug.Log("[GPGS] opened " + slot);
            callback(SavedGameRequestStatus.Success, slot);
        }

        /// <summary>Picks the first slot by name; with none, a new unnamed slot when creating is allowed.</summary>
        public void ShowSelectSavedGameUI(string uiTitle, int maxDisplayedSavedGames, bool showCreateSaveUI,
            bool showDeleteSaveUI, Action<SelectUIStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated)
            {
                Debug.Log("[GPGS] not signed in: slot chooser not shown");
                callback(SelectUIStatus.AuthenticationError, null);
                return;
            }
            string first = Directory.Exists(Folder)
                ? Directory.GetFiles(Folder, "*.meta").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n, StringComparer.Ordinal).FirstOrDefault()
                : null;
            if (first == null && !showCreateSaveUI)
            {
                Debug.Log("[GPGS] slot chooser '" + uiTitle + "': no slot, closed");
                callback(SelectUIStatus.UserClosedUI, null);
                return;
            }
            Debug.Log("[GPGS] slot chooser '" + uiTitle + "': " + (first == null ? "new slot" : "picked '" + first + "'"));
            callback(SelectUIStatus.SavedGameSelected, new SlotMetadata { Filename = first ?? string.Empty, Description = string.Empty });
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (!user.authenticated) { Fail("commit", callback); return; }
            var slot = (SlotMetadata)metadata;
            Directory.CreateDirectory(Folder);
            updateForMetadata.ApplyTo(slot, PathOf(slot.Filename, ".png"));
            File.WriteAllBytes(PathOf(slot.Filename, ".data"), updatedBinaryData);
            File.WriteAllLines(PathOf(slot.Filename, ".meta"),
                new[] { slot.Description.Replace('\n', ' '), slot.TotalTimePlayed.Ticks.ToString() });
            Debug.Log("[GPGS] wrote " + slot + ": " + updatedBinaryData.Length + " bytes, \"" + slot.Description + "\"");
            callback(SavedGameRequestStatus.Success, slot);
        }

        /// <summary>The bytes last committed to the slot, or null (with Success) if it was never written.</summary>
        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (!user.authenticated)
            {
                Debug.Log("[GPGS] not signed in: read refused");
                completedCallback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            string path = PathOf(metadata.Filename, ".data");
            byte[] data = File.Exists(path) ? File.ReadAllBytes(path) : null;
            Debug.Log("[GPGS] read " + metadata + ": " + (data == null ? "no data" : data.Length + " bytes"));
            completedCallback(SavedGameRequestStatus.Success, data);
        }

        static void Fail(string what, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Debug.Log("[GPGS] not signed in: " + what + " refused");
            callback(SavedGameRequestStatus.AuthenticationError, null);
        }
    }
}
