// Stand-in for the native Android video decoder (Java class cn.easyar.videodecode.unity.NativePlayerPlugin).
// It decodes no picture: one player per id, prepared from the width, height and duration in the MP4's
// mvhd/tkhd boxes (a local path or file:// URL); its position advances with game time while started.
// Each state change goes back as "old,new" (the numbers of VideoPlayer.NativeStateChange) by SendMessage
// to the receiver named in preparePlayer: Prepared or Error, Started, and Completed at the end, noticed
// when updateFrame asks for the frame. Release sends nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace cn.easyar.videodecode.unity
{
	public class NativePlayerPlugin
	{
		const int Prepared = 1, Started = 2, Completed = 3, Error = 5;

		class Player
		{
			public int State, Width, Height, Duration, Position;
			public float StartedAt = -1f;	// game time of the start or the last seek while started; -1 when not started
			public float Volume = 1f;
			public string Receiver, Method;
		}

		static Dictionary<string, Player> players = new Dictionary<string, Player>();

		static void SetState(Player player, int state)
		{
			int old = player.State;
			player.State = state;
			GameObject receiver = GameObject.Find(player.Receiver);
			if (receiver != null)
				receiver.SendMessage(player.Method, old + "," + state);
		}

		static int Position(Player player)
		{
			if (player.StartedAt < 0)
				return player.Position;
			return Math.Min(player.Duration, player.Position + (int)((Time.time - player.StartedAt) * 1000));
		}

		public static void preparePlayer(string playerId, string path, int textureId, string receiver, string method)
		{
			Player player = new Player { Receiver = receiver, Method = method };
			players[playerId] = player;
			SetState(player, ReadMp4(path, player) ? Prepared : Error);
		}

		public static void startPlayer(string playerId)
		{
			Player player = players[playerId];
			if (player.StartedAt < 0)
				player.StartedAt = Time.time;
			if (player.State != Started)
				SetState(player, Started);
		}

		public static void pausePlayer(string playerId)
		{
			Player player = players[playerId];
			player.Position = Position(player);
			player.StartedAt = -1f;
		}

		public static void seekPlayerTo(string playerId, int position)
		{
			Player player = players[playerId];
			player.Position = Math.Max(0, Math.Min(player.Duration, position));
			if (player.StartedAt >= 0)
				player.StartedAt = Time.time;
		}

		public static void updateFrame(string playerId)
		{
			Player player = players[playerId];
			if (player.StartedAt >= 0 && Position(player) >= player.Duration)
			{
				player.Position = player.Duration;
				player.StartedAt = -1f;
				SetState(player, Completed);
			}
		}

		public static void releasePlayer(string playerId)
		{
			players.Remove(playerId);
		}

		public static int getPlayerState(string playerId) { return players[playerId].State; }
		public static int getCurrentPositionOfPlayer(string playerId) { return Position(players[playerId]); }
		public static int getVideoWidthForPlayer(string playerId) { return players[playerId].Width; }
		public static int getVideoHeightForPlayer(string playerId) { return players[playerId].Height; }
		public static int getDurationOfPlayer(string playerId) { return players[playerId].Duration; }
		public static float getVolumeForPlayer(string playerId) { return players[playerId].Volume; }
		public static void setVolumeForPlayer(string playerId, float volume) { players[playerId].Volume = volume; }

		// A file that is missing, broken or holds no movie length or picture size cannot be played.
		static bool ReadMp4(string path, Player player)
		{
			try
			{
				if (path.StartsWith("file://"))
					path = new Uri(path).LocalPath;
				byte[] data = File.ReadAllBytes(path);
				ReadBoxes(data, 0, data.Length, player);
			}
			catch (Exception)
			{
				return false;
			}
			return player.Duration > 0 && player.Width > 0 && player.Height > 0;
		}

		// Boxes are a big-endian 32-bit size (1: a 64-bit size follows, 0: to the end) and a 4-letter type.
		static void ReadBoxes(byte[] data, int start, int end, Player player)
		{
			int at = start;
			while (at + 8 <= end)
			{
				long size = Read(data, at, 4);
				string type = Encoding.ASCII.GetString(data, at + 4, 4);
				int body = at + 8;
				if (size == 1)
				{
					size = Read(data, body, 8);
					body += 8;
				}
				else if (size == 0)
				{
					size = end - at;
				}
				if (size < body - at || at + size > end)
					throw new InvalidDataException("Broken box " + type);

				// The full boxes mvhd and tkhd start with their version: 1 has 64-bit times.
				if (type == "moov" || type == "trak")
				{
					ReadBoxes(data, body, (int)(at + size), player);
				}
				else if (type == "mvhd")
				{
					bool v1 = data[body] == 1;
					int timescale = body + (v1 ? 20 : 12);
					long units = Read(data, timescale, 4);
					player.Duration = (int)(Read(data, timescale + 4, v1 ? 8 : 4) * 1000 / units);
				}
				else if (type == "tkhd" && player.Width == 0)
				{
					// The width and height are 16.16 fixed point at the box's end; a track without picture has 0.
					int width = body + (data[body] == 1 ? 88 : 76);
					player.Width = (int)(Read(data, width, 4) >> 16);
					player.Height = (int)(Read(data, width + 4, 4) >> 16);
				}
				at += (int)size;
			}
		}

		static long Read(byte[] data, int at, int count)
		{
			long value = 0;
			for (int i = 0; i < count; i++)
				value = (value << 8) | data[at + i];
			return value;
		}
	}
}
