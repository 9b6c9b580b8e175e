/*
 * Runs the map scene through the engine's frame loop. Map writes the tile files and a config
 * giving the tile folder and the camera bounds, then builds the scene; each test then advances
 * frames, feeds touches through Drag or moves the pose object. Results are read back as the
 * camera's position in metres, the grid's origin code and a text picture of the grid. At zoom 11
 * one scene unit spans 25000 m, and a 100-pixel drag moves the camera 5000 m against the finger,
 * which every expected value below follows.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The map scene on a tile folder whose zoom 9 and 11 origins are (600000, 6200000). The first
/// zoom centres level 11 on (650000, 6250000), with the grid's origin code at (-2, -2): the tiles
/// at grid (2, 2), (3, 2) and (2, 3) have files, and so does (2, 8) in the ring above the grid.
/// </summary>
public class MapTests : SceneTest
{
	private Map2DViewer Map(bool pTouch, string pBounds = "xmin=0\nxmax=1300000\nymin=0\nymax=7200000")
	{
		// Names read zoom_x_y, and the first two digits pick the folder. At zoom 11 the 25000 m
		// steps place files one tile right of and one tile above 600000, 6200000, and 6350000 lies
		// six tiles up.
		foreach (string lName in new[] { "09_0600000_6200000", "11_0600000_6200000", "11_0625000_6200000", "11_0600000_6225000", "11_0600000_6350000", "12_0600000_6240000" })
		{
			Write("tiles/zoom" + lName.Substring(0, 2) + "/" + lName + ".png", Png(4, 4));
		}
		// The default bounds are wide enough that no drag in these tests reaches them.
		Write("config/carto2d_cfg.txt", "datadir=" + Path.Combine(Application.streamingAssetsPath, "tiles") + "\n" + pBounds);
		return Program.BuildMap(pTouch);
	}

	private static void AssertCamera(Map2DViewer pMap, double pX, double pY)
	{
		// The camera's local position is converted at the current zoom, so the metres stay right
		// after the grid shifts; 1 m of tolerance absorbs float rounding.
		WorldCoords lCamera = pMap.SceneLocalCoordsToLambert93Coords(pMap.mapCamera.transform.localPosition, pMap.currentZoom);
		Assert.Equal(pX, lCamera.x, 1.0);
		Assert.Equal(pY, lCamera.y, 1.0);
	}

	private static string Picture(Map2DViewer pMap)
	{
		string lText = Program.DescribeMap(pMap);
		// Skips the first line of the description and keeps the 8x8 picture, one character per
		// grid cell.
		return lText.Substring(lText.IndexOf('\n') + 1);
	}

	/// <summary>
	/// One finger down, moved by (pX, pY) pixels the next frame, lifted the frame after.
	/// </summary>
	private static void Drag(float pX, float pY)
	{
		Input.SetTouches(new Vector2(960, 540));
		Engine.Frame();
		Input.SetTouches(new Vector2(960 + pX, 540 + pY));
		Engine.Frame();
		Input.SetTouches();
		Engine.Frame();
	}

	[Fact]
	public void MapLoadsOneTileFileAFrameThenShowsTheZoomAtOnceAndReleasesOldTextures()
	{
		Map2DViewer lMap = Map(true);
		// Three frames leave the map at zoom 9 with nothing filled; the fourth frame shows zoom 11
		// with all its loaded tiles together.
		Engine.Frames(3);
		Assert.Equal(9, lMap.currentZoom);
		Assert.DoesNotContain('#', Picture(lMap));

		Engine.Frame();
		Assert.Equal(11, lMap.currentZoom);
		Assert.Equal("........\n........\n........\n........\n..#.....\n..##....\n........\n........", Picture(lMap));
		AssertCamera(lMap, 650000, 6250000);
		Transform lMarker = Object.FindObjectOfType<YouAreHerePOI>().transform;
		Assert.Same(lMap.grid, lMarker.parent);
		Assert.Equal(new Vector3(2, 0, 2), lMarker.localPosition);
		lMap.ChangeZoom(11, 650000, 6275000);
		Engine.Frame();
		AssertCamera(lMap, 650000, 6275000);
		Assert.Empty(mErrors);

		// Keeps the texture of the tile at (2,2). A destroyed Unity object tests false, so the
		// last assert shows that leaving zoom 11 releases it.
		Texture lTexture = Enumerable.Range(0, lMap.grid.childCount).Select(i => lMap.grid.GetChild(i))
			.First(t => t.localPosition == new Vector3(2, 0, 2) && t.GetComponent<MeshRenderer>() != null).GetComponent<MeshRenderer>().material.mainTexture;
		Assert.True(lTexture);
		lMap.ChangeZoom(12);
		Engine.Frames(110);
		Assert.Equal(12, lMap.currentZoom);
		Assert.False(lTexture);
	}

	[Fact]
	public void TouchDragPansAndShiftsWithoutJumpSpreadZoomsInAndXminStops()
	{
		Map2DViewer lMap = Map(true, "xmin=640000\nxmax=1300000\nymin=0\nymax=7200000");
		Engine.Frames(6);
		// 100 px right moves the camera 5000 m west. The next 300 px would reach 630000, but xmin
		// holds it at 640000.
		Drag(100, 0);
		AssertCamera(lMap, 645000, 6250000);
		Drag(300, 0);
		AssertCamera(lMap, 640000, 6250000);

		// 800 px down moves the camera 40000 m north, more than a tile. The origin code rises one
		// row and the tile above the grid shows in the top row.
		Drag(0, -800);
		AssertCamera(lMap, 640000, 6290000);
		Assert.Equal(new Vector2(-2, -1), lMap.gridOrgTileCode);
		Assert.Equal("..#.....\n........\n........\n........\n........\n..#.....\n..##....\n........", Picture(lMap));

		for (int i = 0; i < 60 && lMap.currentZoom == 11; i++)
		{
			Input.SetTouches(new Vector2(860 - 20 * i, 540), new Vector2(1060 + 20 * i, 540));
			Engine.Frame();
		}
		Assert.Equal(12, lMap.currentZoom);
		Assert.Contains('#', Picture(lMap));
	}

	[Fact]
	public void PoseMovesPanTheMapTheOtherWayAndItsHeightZooms()
	{
		Map2DViewer lMap = Map(false);
		Transform lPose = Object.FindObjectOfType<MapDriverCartoCentric>().transform;
		Engine.Frames(10);
		WorldCoords lStart = lMap.SceneLocalCoordsToLambert93Coords(lMap.mapCamera.transform.localPosition, lMap.currentZoom);

		// An offset of 0.2 and -0.1 moves the camera 5000 m east and 2500 m south, 25000 m per
		// pose unit. The second frame shows the move isn't applied again while the pose stays put.
		lPose.localPosition = new Vector3(0.2f, 0, -0.1f);
		Engine.Frame();
		AssertCamera(lMap, lStart.x + 5000, lStart.y - 2500);
		Engine.Frame();
		AssertCamera(lMap, lStart.x + 5000, lStart.y - 2500);

		lPose.localPosition = new Vector3(0.2f, -0.25f, -0.1f);
		Engine.Frame();
		Assert.Equal(0.75f, lMap.mapCamera.orthographicSize, 0.001f);
		lPose.localPosition = new Vector3(0.2f, 0, -0.1f);
		Engine.Frame();
		Assert.Equal(1f, lMap.mapCamera.orthographicSize, 0.001f);
	}

	[Fact]
	public void TileStrideHalvesEachLevelWithBreaksAt15And18()
	{
		GameObject lObject = new GameObject("Map");
		// GetStrideFromZoom is called on a component of an inactive object, with no tiles or
		// config written.
		lObject.SetActive(false);
		Map2DViewer lMap = lObject.AddComponent<Map2DViewer>();

		// Strides halve from 200000 at zoom 8 to 3125 at zoom 14, then take fixed values: 2000 at
		// 15, 500 at 17 and 200 from 18 on.
		Assert.Equal(new double[] { 200000, 3125, 2000, 500, 200, 200 }, new[] { 8, 14, 15, 17, 18, 19 }.Select(lMap.GetStrideFromZoom));
	}

	[Fact]
	public void SceneAndMetreConversionsAreInverse()
	{
		Map2DViewer lMap = Map(true);
		Engine.Frames(6);

		Assert.Equal(lMap.mapCamera.transform.position - new Vector3(0, 10, 0), lMap.WorldCoordsToScene(650000, 6250000));
		// 612500 lies 37500 m, or 1.5 tiles, west and south of the camera's 650000, 6250000.
		Vector3 lTileCentre = lMap.WorldCoordsToScene(612500, 6212500);
		Assert.Equal(new Vector3(-1.5f, 0, -1.5f), lTileCentre);
		// Adding (4,0,4) is what brings the round trip back to the same metres.
		WorldCoords lBack = lMap.SceneLocalCoordsToLambert93Coords(lTileCentre + new Vector3(4, 0, 4), 11);
		Assert.Equal(612500, lBack.x, 1.0);
		Assert.Equal(6212500, lBack.y, 1.0);
	}

	[Fact]
	public void GridShiftsOneTileEachWayKeepingTheCameraStill()
	{
		Map2DViewer lMap = Map(true);
		Engine.Frames(6);
		Transform lTracks = Object.FindObjectOfType<TrackModule>().transform;
		lTracks.localPosition = new Vector3(1, 0, 2);

		// The camera moves 30000 m west, past a tile edge. The origin code drops one column, the
		// camera keeps its metres and the modules keep their offset.
		Drag(600, 0);
		Assert.Equal(new Vector2(-3, -2), lMap.gridOrgTileCode);
		AssertCamera(lMap, 620000, 6250000);
		Assert.Equal(new Vector3(1, 0, 2), lTracks.position - Object.FindObjectOfType<POIModule>().transform.position);
		Drag(-900, 0);
		Assert.Equal(new Vector2(-2, -2), lMap.gridOrgTileCode);
		AssertCamera(lMap, 665000, 6250000);
		Drag(0, 600);
		Assert.Equal(new Vector2(-2, -3), lMap.gridOrgTileCode);
		AssertCamera(lMap, 665000, 6220000);
		Drag(0, -900);
		Assert.Equal(new Vector2(-2, -2), lMap.gridOrgTileCode);
		AssertCamera(lMap, 665000, 6265000);
	}

	[Fact]
	public void BoundsStopTheCameraAtXmaxYminAndYmax()
	{
		// Each drag overshoots one bound: 50000 m east past xmax, 20000 m south past ymin and
		// 40000 m north past ymax.
		Map2DViewer lMap = Map(true, "xmin=0\nxmax=660000\nymin=6240000\nymax=6260000");
		Engine.Frames(6);

		Drag(-1000, 0);
		AssertCamera(lMap, 660000, 6250000);
		Drag(0, 400);
		AssertCamera(lMap, 660000, 6240000);
		Drag(0, -800);
		AssertCamera(lMap, 660000, 6260000);
	}
}
