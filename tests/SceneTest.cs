/*
 * Base for the scene tests. The constructor resets the engine, points Application.dataPath at a
 * new temporary folder, starts recording warnings and errors, and writes the config, style,
 * text-style and language files plus three images that the scripts read; Dispose undoes all of it.
 * Write and Node build the files and data nodes the tests need. Png and Mp4 assemble minimal files
 * byte by byte from length-prefixed chunks and boxes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in an empty scene whose Application.dataPath is a new folder holding its own
/// settings; what the scripts log as errors is kept in mErrors.
/// </summary>
public abstract class SceneTest : IDisposable
{
	protected static readonly Color Red = new Color(1, 0, 0), Green = new Color(0, 1, 0), Blue = new Color(0, 0, 1), Yellow = new Color(1, 1, 0),
		Cyan = new Color(0, 1, 1), Magenta = new Color(1, 0, 1), Black = new Color(0, 0, 0);
	/// <summary>
	/// The format matches the availability keys, so a test entry for Today is today's entry.
	/// </summary>
	protected static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

	protected readonly string mDataPath = Directory.CreateTempSubdirectory("scene").FullName;
	protected readonly List<string> mErrors = new List<string>();

	protected SceneTest()
	{
		Engine.Reset();
		// dataPath must be set before the Write calls below, because Write resolves its paths
		// through streamingAssetsPath.
		Application.dataPath = mDataPath;
		Application.logMessageReceived += OnLog;
		// This TabCoord is the point that the selection-button test compares against.
		Write("config/config.json", "{ \"Other\": { \"TabCoord\": [612500, 6212500] } }");
		Write("config/style.json", "{ \"DptMenu_mainColor\": \"#FF0000\", \"DptMenu_secondaryColor\": \"#00FF00\", \"DptFicheListItem_color\": \"#0000FF\"," +
			" \"DptFicheListItem_noImage\": \"images/none.png\", \"DptFicheListItem_colorOpen\": \"#00FFFF\", \"DptFicheListItem_colorClose\": \"#FF00FF\"," +
			" \"DptFicheListItem_colorUnknown\": \"#000000\", \"DptFirstFicheItem_backColor\": \"#FFFF00\", \"DptFirstFicheItem_backImage\": \"images/back.png\"," +
			" \"DptFirstFicheItem_icon\": \"images/icon.png\", \"VideoPopup_position\": [10, 20], \"VideoPopup_size\": [640, 360] }");
		Write("config/text_styles.json", "{ \"FicheItemTitle\": { \"color\": \"#FF0000\", \"fontSize\": 24 }, \"FirstItem\": { \"color\": \"#00FF00\", \"fontSize\": 28 }," +
			" \"FicheItem_dispo\": { \"color\": \"#0000FF\", \"fontSize\": 16 } }");
		Write("config/language.json", "{ \"Availability_Open\": \"Ouvert\", \"Availability_Close\": \"Fermé\", \"Availability_Unavailable\": \"Non renseigné\" }");
		Write("images/none.png", Png(3, 3));
		Write("images/back.png", Png(8, 4));
		Write("images/icon.png", Png(5, 5));
	}

	private void OnLog(string pMessage, string pStackTrace, LogType pType)
	{
		// Every type other than plain Log counts as an error here, warnings included.
		if (pType != LogType.Log)
		{
			mErrors.Add(pMessage);
		}
	}

	public void Dispose()
	{
		// Resetting before unsubscribing lets anything logged during teardown still reach this
		// test's list.
		Engine.Reset();
		Application.logMessageReceived -= OnLog;
		Directory.Delete(mDataPath, true);
	}

	/// <summary>
	/// Writes a file under StreamingAssets; returns its full path.
	/// </summary>
	protected string Write(string pPath, object pContent)
	{
		string lPath = Path.Combine(Application.streamingAssetsPath, pPath);
		Directory.CreateDirectory(Path.GetDirectoryName(lPath));
		// Content must be a byte array or a string; any other type fails the cast.
		if (pContent is byte[] lBytes)
		{
			File.WriteAllBytes(lPath, lBytes);
		}
		else
		{
			File.WriteAllText(lPath, (string)pContent);
		}
		return lPath;
	}

	protected static DataNode Node(string pId, string pContent, DataNode pParent = null)
	{
		// Id and Name both take pId.
		return new DataNode { Id = pId, Name = pId, ContentNode = JSON.Parse(pContent), Parent = pParent };
	}

	/// <summary>
	/// A white PNG of that size.
	/// </summary>
	protected static byte[] Png(int pWidth, int pHeight)
	{
		MemoryStream lPixels = new MemoryStream();
		// leaveOpen keeps lPixels readable after the zlib stream is disposed, which flushes the
		// compressed rows into it.
		using (ZLibStream lZlib = new ZLibStream(lPixels, CompressionLevel.Fastest, true))
		{
			for (int y = 0; y < pHeight; y++)
			{
				// Each row starts with a zero byte, followed by four 255 bytes per pixel.
				lZlib.WriteByte(0);
				lZlib.Write(Enumerable.Repeat((byte)255, pWidth * 4).ToArray());
			}
		}
		byte[] lHeader = BigEndian(pWidth).Concat(BigEndian(pHeight)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray();
		return new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }.Concat(Chunk("IHDR", lHeader)).Concat(Chunk("IDAT", lPixels.ToArray())).Concat(Chunk("IEND", new byte[0])).ToArray();
	}

	private static byte[] Chunk(string pType, byte[] pData)
	{
		byte[] lTyped = pType.Select(c => (byte)c).Concat(pData).ToArray();
		uint lCrc = 0xFFFFFFFF;
		foreach (byte lByte in lTyped)
		{
			lCrc ^= lByte;
			for (int k = 0; k < 8; k++)
			{
				// 0u - (lCrc & 1) is all ones when the low bit is set and zero otherwise, so the
				// constant is XORed in only in the first case.
				lCrc = (lCrc >> 1) ^ (0xEDB88320 & (0u - (lCrc & 1)));
			}
		}
		// The length counts the data only, while the checksum covers the type and the data and is
		// complemented at the end.
		return BigEndian(pData.Length).Concat(lTyped).Concat(BigEndian((int)~lCrc)).ToArray();
	}

	/// <summary>
	/// An MP4 of that length holding only its ftyp box and a moov box with the movie header.
	/// </summary>
	protected static byte[] Mp4(int pMilliseconds)
	{
		// Only the length varies between calls; the fixed values fill out the movie header that
		// TagLibSharp reads in VideoPlayer.Play.
		byte[] lHeader = new byte[100];
		BigEndian(1000).CopyTo(lHeader, 12);
		BigEndian(pMilliseconds).CopyTo(lHeader, 16);
		BigEndian(0x10000).CopyTo(lHeader, 20);
		BigEndian(0x10000).CopyTo(lHeader, 36);
		BigEndian(0x10000).CopyTo(lHeader, 52);
		BigEndian(0x40000000).CopyTo(lHeader, 68);
		return Box("ftyp", "isom\0\0\0\0isom".Select(c => (byte)c).ToArray()).Concat(Box("moov", Box("mvhd", lHeader))).ToArray();
	}

	private static byte[] Box(string pType, byte[] pData)
	{
		// The size counts its own 8 bytes of size and type as well as the data.
		return BigEndian(8 + pData.Length).Concat(pType.Select(c => (byte)c)).Concat(pData).ToArray();
	}

	private static byte[] BigEndian(int pValue)
	{
		return BitConverter.GetBytes(pValue).Reverse().ToArray();
	}
}
