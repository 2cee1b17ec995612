/*
 * Tests the binary reader and writer of the level data, and how cleared levels are recorded and
 * saved. Hand-built bytes in the protocol buffers wire format (Varint, Field, Cat) go straight to
 * the reader. Write and Read pass whole objects through a new DataBuilder on each call. Objects
 * are compared by their JSON text under FieldsOnly. The Director tests start the game in-process
 * with GameRun.Start and read the static DataContainer data, while one test runs the built Host
 * twice over one prefs file to check that progress survives a restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;
using Xunit;

public class DataTests
{
	class SubGameData : Data.GameData
	{
	}

	class SubLevel : Data.Level2
	{
	}

	class SubPack : Data.Pack2
	{
	}

	class Unknown
	{
	}

	/// <summary>
	/// Makes System.Text.Json write public fields and drop every member named record, so two
	/// objects match when their JSON texts do, whatever their records hold.
	/// </summary>
	static readonly JsonSerializerOptions FieldsOnly = new JsonSerializerOptions
	{
		IncludeFields = true,
		TypeInfoResolver = new DefaultJsonTypeInfoResolver
		{
			Modifiers = { t => { foreach (JsonPropertyInfo p in t.Properties.Where(p => p.Name == "record").ToList()) t.Properties.Remove(p); } }
		}
	};

	static byte[] Write(object value)
	{
		MemoryStream stream = new MemoryStream();
		new DataBuilder().Serialize(stream, value);
		return stream.ToArray();
	}

	/// <summary>
	/// With into null a new T is read; the tests pass an existing object to check that reading
	/// merges into it and returns that same object.
	/// </summary>
	static T Read<T>(byte[] bytes, T into = null) where T : class
	{
		return (T)new DataBuilder().Deserialize(new MemoryStream(bytes), into, typeof(T));
	}

	/// <summary>
	/// Little-endian base 128: seven bits per byte, with the high bit set on every byte but the
	/// last. 300 gives 0xAC then 0x02. A negative long cast to ulong takes ten bytes, so -4 is ten
	/// bytes long.
	/// </summary>
	static byte[] Varint(long value)
	{
		List<byte> bytes = new List<byte>();
		ulong u = (ulong)value;
		while (u > 0x7F)
		{
			bytes.Add((byte)(u & 0x7F | 0x80));
			u >>= 7;
		}
		bytes.Add((byte)u);
		return bytes.ToArray();
	}

	/// <summary>
	/// A length-delimited field (wire type 2): the key number &lt;&lt; 3 | 2, the body's byte
	/// count, then the body parts joined. Field(3, b) starts with 0x1A, then the length of b.
	/// </summary>
	static byte[] Field(int number, params byte[][] body)
	{
		byte[] content = body.SelectMany(b => b).ToArray();
		return Varint(number << 3 | 2).Concat(Varint(content.Length)).Concat(content).ToArray();
	}

	static byte[] Cat(params byte[][] parts)
	{
		return parts.SelectMany(b => b).ToArray();
	}

	/// <summary>
	/// Each value depends on n, so levels built from different n differ in most members, and the
	/// float parts are binary fractions that a float holds exactly.
	/// </summary>
	static Data.Level2 Level(int n)
	{
		return new Data.Level2
		{
			x = new[] { -n, 4 },
			y = new[] { n, -7 },
			isBezier = new[] { true, false },
			bezierax = new[] { n + 0.25f, -1f },
			bezieray = new[] { n + 0.5f, -2f },
			bezierbx = new[] { n + 0.75f, -3f },
			bezierby = new[] { n + 0.125f, -4f },
			offsetx = 0.5f,
			offsety = -n,
			tag = "tag" + n,
			forbidden = new[] { n },
			dualWay = new[] { n, n + 1 },
			key = "level" + n
		};
	}

	static string Host(string prefs, params string[] commands)
	{
		// Runs the built Host.dll that sits next to the test binaries, with the repository folder
		// as its working directory.
		ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
		{
			WorkingDirectory = GameRun.Repo,
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			UseShellExecute = false
		};
		start.Environment["PLAYERPREFS_FILE"] = prefs;
		using (Process process = Process.Start(start))
		{
			process.StandardInput.Write(string.Join("\n", commands) + "\n");
			// Closing stdin ends the input, so the host reads the last command and can exit.
			process.StandardInput.Close();
			// Output is read to the end before WaitForExit, because waiting first could block if
			// the host filled the pipe.
			string output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			return output;
		}
	}

	[Fact]
	public void ARootRoundTripsThroughDataBuilder()
	{
		Data.Root root = new Data.Root
		{
			gameData = new Data.GameData { dataString = "levels", dataInt = 3, key = "game" },
			packs = new[]
			{
				new Data.Pack2 { name = "easy", levels = new[] { Level(1), Level(2) }, displayName = "Easy", key = "pack_easy" },
				new Data.Pack2 { packIdx = 1, name = "normal", levels = new[] { Level(3) }, iapName = "iap", displayName = "Normal", difficulty = 2, requireCoin = 100, key = "pack_normal" }
			},
			packs2 = new[] { new Data.Pack2 { packIdx = 5, name = "bonus", levels = new[] { Level(4) }, key = "pack2_bonus" } }
		};
		// Compared as JSON text, so every field at every depth except record must come back equal.
		Assert.Equal(JsonSerializer.Serialize(root, FieldsOnly), JsonSerializer.Serialize(Read<Data.Root>(Write(root)), FieldsOnly));
	}

	[Fact]
	public void NullAndEmptyArraysReadBackAsNull()
	{
		// Empty arrays and arrays that were never set, such as x and dualWay, both read back as
		// null.
		Data.Level2 level = Read<Data.Level2>(Write(new Data.Level2 { y = new int[0], isBezier = new bool[0], bezierax = new float[0], forbidden = new int[0] }));
		Assert.True(level.x == null && level.y == null && level.isBezier == null && level.bezierax == null && level.forbidden == null && level.dualWay == null);
		Assert.Null(Read<Data.Pack2>(Write(new Data.Pack2 { levels = new Data.Level2[0] })).levels);
		Data.Root root = Read<Data.Root>(Write(new Data.Root { packs = new Data.Pack2[0] }));
		Assert.True(root.gameData == null && root.packs == null && root.packs2 == null);
	}

	[Fact]
	public void ReadingIntoAnObjectAppendsArraysAndPacksAndMergesGameData()
	{
		Data.Level2 level = new Data.Level2 { x = new[] { 1, 2 }, bezierax = new[] { 0.5f } };
		// Reading into an object returns that same object and appends to its arrays: x {1, 2} plus
		// {3} gives {1, 2, 3}.
		Assert.Same(level, Read(Write(new Data.Level2 { x = new[] { 3 }, bezierax = new[] { 1.5f } }), level));
		Assert.Equal(new[] { 1, 2, 3 }, level.x);
		Assert.Equal(new[] { 0.5f, 1.5f }, level.bezierax);

		Data.Pack2 pack = new Data.Pack2 { levels = new[] { Level(1) } };
		Read(Write(new Data.Pack2 { levels = new[] { Level(2) } }), pack);
		Assert.Equal(new[] { "level1", "level2" }, pack.levels.Select(l => l.key));

		// gameData is merged in place: dataString keeps "kept" because the written GameData leaves
		// it unset, while dataInt and key take the read 7 and "game".
		Data.GameData gameData = new Data.GameData { dataString = "kept", dataInt = 5 };
		Data.Pack2 first = new Data.Pack2 { name = "first" };
		Data.Root root = new Data.Root { gameData = gameData, packs = new[] { first } };
		Read(Write(new Data.Root
		{
			gameData = new Data.GameData { dataInt = 7, key = "game" },
			packs = new[] { new Data.Pack2 { name = "second" } },
			packs2 = new[] { new Data.Pack2 { name = "bonus" } }
		}), root);
		Assert.Same(gameData, root.gameData);
		Assert.Equal(("kept", 7, "game"), (gameData.dataString, gameData.dataInt, gameData.key));
		// The existing pack keeps its place and object, and the read one goes after it; packs2,
		// null before, gets only the read pack.
		Assert.Same(first, root.packs[0]);
		Assert.Equal(new[] { "first", "second" }, root.packs.Select(p => p.name));
		Assert.Equal("bonus", Assert.Single(root.packs2).name);
	}

	[Fact]
	public void UnknownFieldsAreSkippedAtEveryLevel()
	{
		// Fields 50 to 53, one for each wire type: 50 a varint (7), 51 length-delimited with three
		// bytes, 52 fixed 32-bit and 53 fixed 64-bit. Key 50 << 3 is 400, which takes two varint
		// bytes.
		byte[] unknown = Cat(Varint(50 << 3), Varint(7), Field(51, new byte[] { 1, 2, 3 }), Varint(52 << 3 | 5), new byte[4], Varint(53 << 3 | 1), new byte[8]);
		byte[] level = Cat(unknown, Write(Level(1)), unknown);
		byte[] pack = Cat(unknown, Field(3, level), Write(new Data.Pack2 { name = "easy", requireCoin = 100 }), unknown);
		byte[] gameData = Cat(unknown, Write(new Data.GameData { dataString = "levels", key = "game" }), unknown);
		// Field numbers as the reader takes them: in the root, 1 is gameData, 2 packs and 3
		// packs2; in a pack, 3 is levels. The same pack bytes feed both lists.
		Data.Root root = Read<Data.Root>(Cat(unknown, Field(1, gameData), unknown, Field(2, pack), unknown, Field(3, pack), unknown));
		Assert.Equal(("levels", "game"), (root.gameData.dataString, root.gameData.key));
		foreach (Data.Pack2 read in root.packs.Concat(root.packs2))
		{
			Assert.Equal(("easy", 100), (read.name, read.requireCoin));
			Assert.Equal(JsonSerializer.Serialize(Level(1), FieldsOnly), JsonSerializer.Serialize(Assert.Single(read.levels), FieldsOnly));
		}
	}

	[Fact]
	public void PackedArraysAreRead()
	{
		// Level2 field numbers as read here: x 1, y 2, isBezier 3 (varints 1 and 0), bezierax to
		// bezierby 4 to 7, forbidden 11, dualWay 12. Ints packs 3, -4 and 300 into one
		// length-delimited field, with -4 taking ten bytes.
		byte[] Ints(int field) => Field(field, Varint(3), Varint(-4), Varint(300));
		// Four bytes per float, in the machine's byte order as BitConverter gives them.
		byte[] Floats(int field) => Field(field, BitConverter.GetBytes(1.5f), BitConverter.GetBytes(-2.25f));
		// Packed then one unpacked element of x: both land in the one array.
		Data.Level2 level = Read<Data.Level2>(Cat(Ints(1), Ints(2), Field(3, Varint(1), Varint(0)), Floats(4), Floats(5), Floats(6), Floats(7), Ints(11), Ints(12), Varint(1 << 3), Varint(7)));
		int[] ints = { 3, -4, 300 };
		float[] floats = { 1.5f, -2.25f };
		Assert.Equal(new[] { 3, -4, 300, 7 }, level.x);
		Assert.All(new[] { level.y, level.forbidden, level.dualWay }, a => Assert.Equal(ints, a));
		Assert.Equal(new[] { true, false }, level.isBezier);
		Assert.All(new[] { level.bezierax, level.bezieray, level.bezierbx, level.bezierby }, a => Assert.Equal(floats, a));
	}

	[Fact]
	public void SubclassesAndUnknownTypesAreRefusedOnWrite()
	{
		// A derived class is refused at each level of nesting: as gameData, as an element of packs
		// and as an element of levels.
		Assert.Contains("sub-type", Assert.Throws<InvalidOperationException>(() => Write(new Data.Root { gameData = new SubGameData() })).Message);
		Assert.Contains("sub-type", Assert.Throws<InvalidOperationException>(() => Write(new Data.Root { packs = new Data.Pack2[] { new SubPack() } })).Message);
		Assert.Contains("sub-type", Assert.Throws<InvalidOperationException>(() => Write(new Data.Pack2 { levels = new Data.Level2[] { new SubLevel() } })).Message);
		MemoryStream stream = new MemoryStream();
		// A type the writer does not know is refused before any byte reaches the stream.
		Assert.Throws<InvalidOperationException>(() => new DataBuilder().Serialize(stream, new Unknown()));
		Assert.Equal(0, stream.Length);
	}

	[Fact]
	public void ClearingARegularPackLevelRaisesItsCountOnly()
	{
		GameRun.Start();
		Data.Root root = DataContainer<Data.Root>.Data;
		// A lower count does not lower the record: after 5 and then 3, both the count and the
		// pack_easy setting stay 5.
		Director.OnClearLevel(0, 5);
		Director.OnClearLevel(0, 3);
		Assert.Equal(5, root.packs[0].record.clearCount);
		Assert.Equal(5, PlayerPrefs.GetInt("pack_easy"));
		// A pack index one past the last regular pack only prints a message and changes no count.
		Assert.Contains("on clear user exceed", GameRun.Printed(() => Director.OnClearLevel(root.packs.Length, 9)));
		Assert.Equal(new[] { 5, 0, 0 }, root.packs.Concat(root.packs2).Select(p => p.record.clearCount));
	}

	[Fact]
	public void ClearingABoughtPackLevelRaisesItsCountOnly()
	{
		GameRun.Start("pack 0 bought");
		Data.Root root = DataContainer<Data.Root>.Data;
		// The one-argument call goes to the bought pack, packs2[0]. Clearing 3 and then 2 leaves
		// 3, which is saved under pack2_bonus.
		Director.OnClearLevel(3);
		Director.OnClearLevel(2);
		Assert.Equal(3, root.packs2[0].record.clearCount);
		Assert.Equal(3, PlayerPrefs.GetInt("pack2_bonus"));
		// The bound is packs2's, checked after the current pack is read.
		Director.selectPackIdx = 1;
		PackageSceneHandler.onPlayPurchasePack = false;
		Assert.Contains("on clear user exceed", GameRun.Printed(() => Director.OnClearLevel(9)));
		PackageSceneHandler.onPlayPurchasePack = true;
		Assert.Throws<IndexOutOfRangeException>(() => Director.OnClearLevel(9));
		// None of the calls that failed changed a count.
		Assert.Equal(new[] { 0, 0, 3 }, root.packs.Concat(root.packs2).Select(p => p.record.clearCount));
	}

	[Fact]
	public void AClearedLevelStaysOpenAfterARestart()
	{
		// A new temp file for each run keeps the host's prefs apart from every other run; finally
		// deletes it.
		string prefs = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid() + ".txt");
		try
		{
			// The drags trace a closed rectangle, from (-4, -1) through (4, -1), (4, 7) and (-4,
			// 7) back to (-4, -1). The test expects this to clear level 1 and move lastOpened from
			// level 1 to 2.
			string first = Host(prefs, "status", "pack 0", "play 1", "down -4 -1", "drag 4 -1", "drag 4 7", "drag -4 7", "drag -4 -1", "up", "status");
			Assert.Contains("lastOpened=(0.0, 1.0)", first);
			Assert.Contains("clear: level 1", first);
			Assert.Contains("lastOpened=(0.0, 2.0)", first);
			// A second process over the same prefs file starts at level 2, so the clear was saved.
			Assert.Contains("lastOpened=(0.0, 2.0)", Host(prefs, "status"));
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	[Fact]
	public void LastOpenedAnswersFromTheRecords()
	{
		GameRun.Start();
		Data.Root root = DataContainer<Data.Root>.Data;
		// Each tuple gives the clear counts of the first two packs and the expected (pack, level).
		// Five cleared in easy gives level 5 there; 31 moves on to pack 1, level 1; 31 in both
		// ends at pack 1, level 30.
		foreach ((int easy, int normal, float pack, float level) in new[] { (0, 0, 0f, 1f), (5, 0, 0f, 5f), (31, 0, 1f, 1f), (31, 4, 1f, 4f), (31, 31, 1f, 30f) })
		{
			root.packs[0].record.clearCount = easy;
			root.packs[1].record.clearCount = normal;
			Assert.Equal(new Vector2(pack, level), Director.GetLastOpened);
		}
		// The bought pack has fewer than 30 levels: the search stops at the last pack, level 30.
		PackageSceneHandler.onPlayPurchasePack = true;
		Assert.Equal(new Vector2(0, 30), Director.GetLastOpened);
	}
}
