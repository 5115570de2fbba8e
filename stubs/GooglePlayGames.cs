// Stand-in for the Google Play Games plugin: a local player signed in at once (turned down with env PLAY_GAMES_SIGN_IN=declined), screens printed, saved games kept as files.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public static PlayGamesPlatform Instance;
		public static bool DebugLogEnabled;

		public ISavedGameClient SavedGame { get; } = new FileSavedGameClient();
		public Dictionary<string, double> progress = new Dictionary<string, double>();
		public Dictionary<string, long> scores = new Dictionary<string, long>();
		PlayGamesLocalUser user = new PlayGamesLocalUser();
		string defaultLeaderboard;

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			Instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		/// <summary>
		/// Ignores silent; the answer comes at once, with no sign-in screen as the plugin may show.
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			user.Authenticate(callback);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("Play Games: achievements screen");
		}

		public void SetDefaultLeaderboardForUI(string lbid)
		{
			defaultLeaderboard = lbid;
			Console.WriteLine("Play Games: leaderboard screen set to " + lbid);
		}

		public void ShowLeaderboardUI()
		{
			Console.WriteLine("Play Games: leaderboard screen " + (defaultLeaderboard ?? "(all)"));
		}

		/// <summary>
		/// Always succeeds without a server; values stay in progress and scores for tests to read.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			this.progress[achievementID] = progress;
			callback(true);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			scores[board] = score;
			callback(true);
		}
	}

	class PlayGamesLocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = Environment.GetEnvironmentVariable("PLAY_GAMES_SIGN_IN") != "declined";
			callback(authenticated);
		}
	}

	// Each saved game is the file of its name in GAME_CLOUD_DIR, else ~/.game-cloud.
	class FileSavedGameClient : ISavedGameClient
	{
		/// <summary>
		/// Ignores source and strategy: there is one local file, so no conflict arises and the
		/// status is always Success.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			string dir = Environment.GetEnvironmentVariable("GAME_CLOUD_DIR") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-cloud");
			Directory.CreateDirectory(dir);
			callback(SavedGameRequestStatus.Success, new SavedGameFile { path = Path.Combine(dir, filename) });
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			string path = ((SavedGameFile) metadata).path;
			completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
		}

		/// <summary>
		/// The metadata update is dropped; only the bytes are written.
		/// </summary>
		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			File.WriteAllBytes(((SavedGameFile) metadata).path, updatedBinaryData);
			callback(SavedGameRequestStatus.Success, metadata);
		}
	}

	class SavedGameFile : ISavedGameMetadata
	{
		public string path;
	}
}

namespace GooglePlayGames.BasicApi
{
	public struct PlayGamesClientConfiguration
	{
		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}

	public enum DataSource { ReadCacheOrNetwork }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseLongestPlaytime }

	public enum SavedGameRequestStatus { Success = 1 }

	public interface ISavedGameMetadata
	{
	}

	public struct SavedGameMetadataUpdate
	{
		public struct Builder
		{
			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate();
			}
		}
	}

	public interface ISavedGameClient
	{
		void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
		void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
		void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
	}
}
