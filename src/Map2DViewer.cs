/*
 * Shows a map as an 8×8 grid of PNG tile textures under an orthographic camera. Panning moves the
 * grid rather than the camera, and tiles that drift off one edge are recycled to the opposite
 * edge. Each Update applies zoomCmd to the camera's ortho size and moveCmd to the grid. When the
 * size crosses a whole zoom level, ChangeZoom plans a new grid state and queues texture paths, and
 * Update swaps the grid in once they are loaded. Afterwards Update preloads the ring of tiles
 * around the grid, shifts the grid, and evicts textures from the shared path cache.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;

public class Map2DViewer : MonoBehaviour
{
	public Camera mapCamera;

	/// <summary>
	/// Indexes worldOrgCoordsByZoom, which has 19 entries, so it must stay within 0–18; Update
	/// keeps it within 11–16 once zooming starts.
	/// </summary>
	public int currentZoom = 9;

	/// <summary>
	/// The grid is tileSideCnt × tileSideCnt tiles, so 64 tiles, stored row-major as tiles[row * 8
	/// + col].
	/// </summary>
	private const int tileSideCnt = 8;

	/// <summary>
	/// The shift methods rotate this array together with the tiles' local positions.
	/// </summary>
	private Tile[] tiles;

	public Transform grid;

	/// <summary>
	/// Global tile code, in tiles from this zoom's origin, of grid tile (0,0); each shift changes
	/// it by ±1.
	/// </summary>
	public Vector2 gridOrgTileCode = Vector2.zero;

	/// <summary>
	/// World coordinates of grid tile (0,0), used to build tile file names; each shift moves them
	/// by one stride.
	/// </summary>
	private double gridBLCornerWorldXCoords;
	private double gridBLCornerWorldYCoords;

	/// <summary>
	/// Per-frame amount added to the camera's ortho size; positive values enlarge it. Driver
	/// scripts overwrite it every frame.
	/// </summary>
	public float zoomCmd;
	public Vector2 moveCmd;

	/// <summary>
	/// Placeholder shared by every missing tile file; eviction never destroys it because those
	/// paths are listed in nodataAlias.
	/// </summary>
	private Texture2D nodataTex;

	/// <summary>
	/// Screen position of the touch centroid, used as the zoom anchor.
	/// </summary>
	public Vector3 touchesCentroidPos = Vector3.zero;

	private Vector3 lastTouchPosition = Vector3.zero;

	private string tilesDir;

	/// <summary>
	/// World-coordinate bounds from the config file; TranslateGrid keeps the camera's projected
	/// position inside them.
	/// </summary>
	public float xmin;
	public float xmax;
	public float ymin;
	public float ymax;

    /// <summary>
    /// Per zoom level, the world coordinates parsed from the first tile file name in that level's
    /// folder, or (0,0) when the folder is missing.
    /// </summary>
    private WorldCoords[] worldOrgCoordsByZoom;

	/// <summary>
	/// Texture cache keyed by full file path. Entries are added only by LoadTextureFromDisc through
	/// Dictionary.Add, which throws on a duplicate key, so every queue filters out paths already
	/// present.
	/// </summary>
	private Dictionary<string, Texture2D> pathToTex;

	private List<string> requestedZoomTexturePaths;
	private List<string> requestedShiftTexturePaths;
	private HashSet<string> nodataAlias;
	/// <summary>
	/// Rebuilt each frame as the 10×10 block of paths around the grid; cached paths outside it are
	/// evicted.
	/// </summary>
	private HashSet<string> currentNeededTextures;

	/// <summary>
	/// Planned texture path for each tile index at the pending zoom, applied at the swap in Update.
	/// </summary>
	private string[] texPathByTileIdx;

	private RequestedTranslation requestedGoto;

	/// <summary>
	/// True from ChangeZoom until Update swaps the new zoom in; while set, Update's threshold check
	/// does not start another zoom change.
	/// </summary>
	private bool zoomLoadingLock;
	private int requestedZoom;
	private Vector2 zoomCtr;

    private POIModule pm;
    private TrackModule tm;
	private YouAreHerePOI ym;

	/// <summary>
	/// When true, Update re-plans the pending zoom around the current anchor on every frame that
	/// textures are still missing.
	/// </summary>
	private bool preemptibleZoom;
	public Vector3 savedMousePosAtZoom;

	private Tile tmpTile;
	
	/// <summary>
	/// Plans a switch to newZoom centred on world point (x, y). If either coordinate is below -500,
	/// as with the -9999 defaults, it centres on the camera's current world position instead. Only
	/// the plan and the load queue are set here; Update applies them after every queued texture is
	/// loaded. A second call replaces the plan.
	/// </summary>
	public void ChangeZoom(int newZoom, double x = -9999, double y = -9999, bool preempt = false)
	{
		requestedZoom = newZoom;

		preemptibleZoom = preempt;

		zoomLoadingLock = true;

		// Computed at currentZoom, which this method leaves unchanged.
		WorldCoords camWorldPos = SceneLocalCoordsToLambert93Coords(mapCamera.transform.localPosition, currentZoom);

		if (x < -500 || y < -500) {
            requestedGoto = RequestGotoCoords(camWorldPos.x, camWorldPos.y, newZoom);
		} else {
            requestedGoto = RequestGotoCoords(x, y, newZoom);
		}

		// Drops any unfinished earlier plan; textures it already loaded stay in pathToTex and are
		// skipped below.
		requestedZoomTexturePaths.Clear();

		//Compute for the future according to espected current gridOrgTileCode and currWorldCoords (gotoCoords)
		for (int i = 0; i < tiles.Length; i++) {
			// Uses the planned corner from requestedGoto, while each tile keeps its own grid
			// coordinates.
			string requestedPath = GetTexturePathForTile(tiles[i], newZoom, requestedGoto);

			texPathByTileIdx[i] = requestedPath;
			
			// Skips paths already loaded or queued for this zoom, so pathToTex.Add never meets a
			// duplicate key. A path queued only for a shift is queued here too: the shift queue is
			// not loaded before the swap, and RequestShiftingTiles rebuilds it without loaded paths.
			if (!pathToTex.ContainsKey (requestedPath) && !requestedZoomTexturePaths.Contains(requestedPath)) {
				requestedZoomTexturePaths.Add(requestedPath);
			}
		}
	}

	/// <summary>
	/// The order matters: ReadConfig sets tilesDir, which InitZoomOrigins needs, and the origins
	/// then give the grid corner at the starting zoom.
	/// </summary>
	void Awake ()
	{
		pathToTex = new Dictionary<string, Texture2D>();
		requestedZoomTexturePaths = new List<string>();
		requestedShiftTexturePaths = new List<string>();
		currentNeededTextures = new HashSet<string>();
		nodataAlias = new HashSet<string>();

		texPathByTileIdx = new string[tileSideCnt * tileSideCnt];
		
		ReadConfig();

        InitZoomOrigins();

		gridBLCornerWorldXCoords = worldOrgCoordsByZoom [currentZoom].x;
		gridBLCornerWorldYCoords = worldOrgCoordsByZoom [currentZoom].y;

		gridOrgTileCode = Vector2.zero;

		nodataTex = new Texture2D(2, 2);

		GameObject gridGo = new GameObject("grid");
		grid = gridGo.transform;
		// Requires this object to have at least one child, under which the grid is placed.
		grid.SetParent(transform.GetChild(0));

		tiles = new Tile[tileSideCnt * tileSideCnt];

		for (int i = 0; i < tileSideCnt; i++)
		{
			for (int j = 0; j < tileSideCnt; j++)
			{
				// The tag is the flat index, so row i = 2, column j = 3 gives "19".
				string tag = "" + (i * tileSideCnt + j);
				tiles[i * tileSideCnt + j] = new Tile(transform, j, i, tag);
				tiles[i * tileSideCnt + j].transform.SetParent(grid);
			}
		}
	}

	/// <summary>
	/// Update reads these three objects' transforms every frame, so each must exist in the scene.
	/// </summary>
	void Start() {
		pm = FindObjectOfType<POIModule>();
		tm = FindObjectOfType<TrackModule>();
		ym = FindObjectOfType<YouAreHerePOI>();
	}

	#region LOCAL <-> WORLD COORDS CONVERSIONS

	/// <summary>
	/// Maps a scene-local point, in tile units, to world coordinates as origin + stride ×
	/// (gridOrgTileCode + v − gridLocalPos + 0.5). Example at zoom 9: stride is 100000; with code
	/// (0,0), grid at 0 and v = (0,0), the result is origin + 50000, the centre of tile (0,0).
	/// </summary>
	private WorldCoords SceneLocalCoordsToLambert93Coords(Vector2 v, int zoom) {
        double tileStride = GetStrideFromZoom(zoom);

        double realPx = worldOrgCoordsByZoom[zoom].x + tileStride * (gridOrgTileCode.x + v.x - (grid.localPosition.x - 0.5));
        double realPy = worldOrgCoordsByZoom[zoom].y + tileStride * (gridOrgTileCode.y + v.y - (grid.localPosition.z - 0.5));

		return new WorldCoords(realPx, realPy);
	}


	/// <summary>
	/// Takes the grid position as a parameter; expanding the formula gives the same value as the
	/// private overload when gridPos equals grid.localPosition.
	/// </summary>
	public WorldCoords SceneLocalCoordsToLambert93CoordsOld (Vector2 v, int zoom, Vector3 gridPos)
	{
        double tileStride = GetStrideFromZoom(zoom);

        double realPx = worldOrgCoordsByZoom[zoom].x + 0.5 * tileStride;
        double realPy = worldOrgCoordsByZoom[zoom].y + 0.5 * tileStride;

		return new WorldCoords(realPx + (gridOrgTileCode.x + v.x - gridPos.x) * tileStride, realPy + (gridOrgTileCode.y + v.y - gridPos.z) * tileStride);
	}

	/// <summary>
	/// Uses only x and z, because the map lies in the XZ plane.
	/// </summary>
	public WorldCoords SceneLocalCoordsToLambert93Coords(Vector3 v, int zoom)
	{
		return SceneLocalCoordsToLambert93Coords(new Vector2(v.x, v.z), zoom);
	}

	/// <summary>
	/// Inverts the private conversion: v = (x − origin)/stride − gridOrgTileCode + gridPos − 0.5,
	/// using the grid's world position and currentZoom. It first overwrites gridOrgTileCode with
	/// the pending requestedGoto code.
	/// </summary>
	public Vector3 WorldCoordsToScene (double x, double y)
	{
        double tileStride = GetStrideFromZoom(currentZoom);

        gridOrgTileCode = requestedGoto.gridOrgTileCode;

        float vx = (float)((x - gridOrgTileCode.x * tileStride + grid.transform.position.x * tileStride - (worldOrgCoordsByZoom [currentZoom].x + 0.5 * tileStride)) / tileStride);
        float vy = (float)((y - gridOrgTileCode.y * tileStride + grid.transform.position.z * tileStride - (worldOrgCoordsByZoom [currentZoom].y + 0.5 * tileStride))  / tileStride);

		return new Vector3 (vx, 0, vy);
	}

	/// <summary>
	/// Treats longitude as x and latitude as y. It takes the stride from currentZoom and the origin
	/// from zoom; Update passes currentZoom for both.
	/// </summary>
	public Vector3 WorldCoordsToScene(GPSCoords worldCoord, int zoom, Vector3 gridPos) {
        double tileStride = GetStrideFromZoom(currentZoom);

		gridOrgTileCode = requestedGoto.gridOrgTileCode;
		
		float vx = (float)((worldCoord.longitude - gridOrgTileCode.x * tileStride + gridPos.x * tileStride - (worldOrgCoordsByZoom [zoom].x + 0.5 * tileStride)) / tileStride);
		float vy = (float)((worldCoord.latitude - gridOrgTileCode.y * tileStride + gridPos.z * tileStride - (worldOrgCoordsByZoom [zoom].y + 0.5 * tileStride))  / tileStride);
		
		return new Vector3 (vx, 0, vy);
	}

    /// <summary>
    /// The int cast truncates toward zero: with stride 100, a point 150 units past the origin gives
    /// tile 1, and one 50 units before it gives tile 0.
    /// </summary>
    private Vector2 WorldCoordsToGlobalTileCode(double x, double y, int zoom)
	{
        double xp = x - worldOrgCoordsByZoom[zoom].x;
        double yp = y - worldOrgCoordsByZoom[zoom].y;
        double tileStride = GetStrideFromZoom(zoom);

		return new Vector2((int)(xp/tileStride), (int)(yp/tileStride));
	}

	private Vector2 WorldCoordsToLocalTileCode(double x, double y, int zoom)
	{
        return WorldCoordsToGlobalTileCode(x, y, zoom) - this.gridOrgTileCode;
	}

	#endregion

	#region DATA IMPORT

	/// <summary>
	/// Reads "key = value" lines; only datadir, xmin, xmax, ymin and ymax are used and other keys
	/// are ignored. For example, "xmin = 100" sets xmin to 100. Bounds go through int.Parse, so a
	/// decimal value throws. A matching key with no '=' throws when values[1] is read.
	/// </summary>
	private void ReadConfig ()
	{
		// File.ReadAllLines throws if the file is absent, which stops Awake before the grid is
		// built.
		string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "config", "carto2d_cfg.txt"));

		foreach (string l in lines) {
            string[] values = l.Split('=');

			if (values [0].Trim () == "datadir") {
				tilesDir = values [1].Trim ();
			} else if (values [0].Trim () == "xmin") {
				xmin = int.Parse (values [1].Trim ());
			} else if (values [0].Trim () == "xmax") {
				xmax = int.Parse (values [1].Trim ());
			} else if (values [0].Trim () == "ymin") {
				ymin = int.Parse (values [1].Trim ());
			} else if (values [0].Trim () == "ymax") {
				ymax = int.Parse (values [1].Trim ());
			}
		}
	}

    /// <summary>
    /// For zoom 0–18, looks for a folder named "zoom" plus two digits, e.g. "zoom09".
    /// </summary>
    private void InitZoomOrigins()
    {
        /*
         * FIND ORIGIN POINT AT EACH ZOOM LEVEL
         */

        worldOrgCoordsByZoom = new WorldCoords[19];
        Directory.GetDirectories(tilesDir);

        for (int i = 0; i < this.worldOrgCoordsByZoom.Length; i++) {
            if (Directory.Exists(Path.Combine(this.tilesDir, "zoom" + i.ToString("00")))) {
                string[] files = Directory.GetFiles(Path.Combine(this.tilesDir, "zoom" + i.ToString("00")));
                System.Array.Sort(files);
                // An existing but empty folder makes files[0] throw.
                string datast = Path.GetFileNameWithoutExtension(files[0]);

                // Names follow the "NN_XXXXXXX_YYYYYYY" pattern that the path builders produce.
                // Because both numbers are padded to seven digits, sorting puts the smallest X
                // first and, among files with that X, the smallest Y.
                string[] xy = datast.Split(new char[] { '_' });
                this.worldOrgCoordsByZoom[i] = new WorldCoords(System.Int32.Parse(xy[1]), System.Int32.Parse(xy[2]));
            } else {
                this.worldOrgCoordsByZoom[i] = new WorldCoords(0, 0);
            }
        }
    }

    #endregion

    #region Control

    /// <summary>
    /// Turns an ortho size into a fractional zoom relative to currentZoomLvl. Each halving of the
    /// size adds one level, and values between powers of two are linear in the size. With level 9:
    /// 1 → 9, 0.75 → 9.5, 0.5 → 10, 1.5 → 8.5, 2 → 8.
    /// </summary>
    private float OrthoSizeToVirtualZoom(float orthoSize, int currentZoomLvl) {
        if (orthoSize <= 1f) {
            int zoompt = currentZoomLvl - 1;
            float thresh = 1;
            while (orthoSize <= thresh) {
                thresh = thresh / 2;
                zoompt++;                
            }

            float distSeg = orthoSize - thresh;
            float zoomSeg = 1 - distSeg / thresh;
            return zoompt + zoomSeg;
        } else {
            int zoompt = currentZoomLvl;
            float val = 1;

            while (orthoSize > val) {
                val *= 2;
                zoompt--;
            }

            float distSeg = orthoSize - val / 2;
            float zoomSeg = 1 - distSeg / (val / 2);
            return zoompt + zoomSeg;
        }
    }

    /// <summary>
    /// Inverts OrthoSizeToVirtualZoom. The fractional part gives a size in (0.5, 1], which is
    /// halved once per level above providedCurrentzoom. Example: 10.5 with level 10 gives 0.75;
    /// with level 9 it gives 0.375. A negative level difference skips the loop.
    /// </summary>
    private float VirtualZoomToOrthoSizeForGivenZoomLvl(float virtualZoom, int providedCurrentzoom) {
        int nbNiveaux = (int)virtualZoom - providedCurrentzoom;
        float segmentOfVirtualZ = virtualZoom - (int)virtualZoom;

        float orthosize = 0.5f + (1 - segmentOfVirtualZ) / 2;

        for (int i = 0; i < nbNiveaux; i++) {
            orthosize /= 2;
        }
        return orthosize;
    }

    void Update()
    {
        //Zoom
        float minOrthoSize = 0.0009765625f;
        float prevOrthoSize = mapCamera.orthographicSize;

        //Do not allow if new zoom level is at max
        bool restraining = currentZoom >= 16 && mapCamera.orthographicSize + zoomCmd < 0.5f;
        bool dezooming = currentZoom <= 11 && mapCamera.orthographicSize + zoomCmd > 1f;

        //smooth zoom toward zoomlvl
        float virtualZoomlvl = OrthoSizeToVirtualZoom(mapCamera.orthographicSize, currentZoom);

        if (!restraining && !dezooming) {
            if ((virtualZoomlvl <= 16f) || (virtualZoomlvl >= 11f)) {
                // The ortho size stays within [1/1024, 3].
                mapCamera.orthographicSize = Mathf.Clamp(mapCamera.orthographicSize + zoomCmd, minOrthoSize, 3f);//ZOOM CMD !!
            }
        }

        virtualZoomlvl = Mathf.Clamp(virtualZoomlvl, 11f, 16f);

        // Truncates the level, so 10.7 requests level 10.
        int realZoomLvl_Req = (int)virtualZoomlvl;

        // World point under the touch centroid; its x and z act as the zoom anchor.
        lastTouchPosition = mapCamera.ScreenToWorldPoint (touchesCentroidPos);

        if (realZoomLvl_Req != currentZoom && !zoomLoadingLock) {
            savedMousePosAtZoom = lastTouchPosition;

            // The +4 equals tileSideCnt / 2. RequestGotoCoords places its target at scene-local
            // (4,4) in this conversion.
            WorldCoords v = SceneLocalCoordsToLambert93Coords (new Vector2(lastTouchPosition.x + 4, lastTouchPosition.z + 4), currentZoom);
            
            ChangeZoom(realZoomLvl_Req, v.x, v.y, true);
        }
        
        //Load texture
        bool exitLoadTryLoop = false;

        // Stops after the first file that exists, so at most one image is decoded per frame;
        // missing files are aliased to the placeholder without ending the loop.
        while (!exitLoadTryLoop && requestedZoomTexturePaths.Count > 0) {
            string path = requestedZoomTexturePaths[0];
            requestedZoomTexturePaths.RemoveAt(0);
            exitLoadTryLoop = LoadTextureFromDisc(path);
        }

        Vector2 savedpos = new Vector2(lastTouchPosition.x, lastTouchPosition.z);

        Vector2 savedposnormal = savedpos.normalized;
        float darad = savedpos.magnitude;
        float ortho_r = mapCamera.orthographicSize / prevOrthoSize;

        // This equals savedpos × (ratio − 1), which moves the grid so the anchor scales about the
        // origin with the ortho size. Example: anchor (2,0) and size going from 1 to 0.5 gives
        // (1,0) − (2,0) = (−1,0).
        Vector2 correctedMove = savedposnormal * darad * ortho_r - savedpos;

        // Adds the pan command; TranslateGrid can still replace either axis to respect the bounds.
        this.TranslateGrid(correctedMove.x + moveCmd.x, correctedMove.y + moveCmd.y);

        // While zoom textures are pending, the frame ends here, with no swap, no shift loading and
        // no eviction. A preemptible plan is rebuilt around the current anchor, and paths already
        // cached are not queued again.
        if (requestedZoomTexturePaths.Count > 0) {
            if (preemptibleZoom) {
                savedMousePosAtZoom = lastTouchPosition;

                WorldCoords v = SceneLocalCoordsToLambert93Coords(new Vector2(savedMousePosAtZoom.x + 4, savedMousePosAtZoom.z + 4), currentZoom);
                ChangeZoom(realZoomLvl_Req, v.x, v.y, true);
            }
            return;
        }

        // Reached once every planned path is cached, so the pending zoom is applied now.
        if (zoomLoadingLock) {
            preemptibleZoom = false;
            zoomLoadingLock = false;

            //unchanged if zoom, != if dezoom

            bool dezoom = currentZoom < requestedZoom;

            currentZoom = requestedZoom;

            //CORRECT ZOOM
            float _orthoSize = VirtualZoomToOrthoSizeForGivenZoomLvl(virtualZoomlvl, currentZoom);
            mapCamera.orthographicSize = _orthoSize;

            for (int i = 0; i < tiles.Length; i++) {
                // Each planned path is in pathToTex because it was either cached when planned or
                // loaded from the queue that has just emptied, and eviction only runs later in a
                // frame that has passed this swap.
                tiles[i].go.GetComponent<MeshRenderer>().material.mainTexture = pathToTex[texPathByTileIdx[i]];
            }

            // Adopts the planned grid position, origin code and corner together, so the coordinate
            // conversions and file names agree again.
            grid.localPosition = requestedGoto.requestedGridLocalPos;
            this.gridOrgTileCode = requestedGoto.gridOrgTileCode;

            this.gridBLCornerWorldXCoords = requestedGoto.requestedGridBLCornerWorldXCoords;
            this.gridBLCornerWorldYCoords = requestedGoto.requestedGridBLCornerWorldYCoords;

            // Looked up by type on every swap.
            FindObjectOfType<Carto2DModule>().SnapPoiAndTracks();

            ym.transform.localPosition = WorldCoordsToScene(FindObjectOfType<Carto2DModule>().ymPosGPS, currentZoom, grid.localPosition);
            // Removes the grid's x and z offset from the position WorldCoordsToScene returned.
            ym.transform.localPosition -= new Vector3(grid.localPosition.x, 0, grid.localPosition.z);

            //Special fix where del points are not centered the "good" way
            if (dezoom)
                this.TranslateGrid(savedMousePosAtZoom.x * 2 - correctedMove.x, savedMousePosAtZoom.z * 2 - correctedMove.y);
            else
                this.TranslateGrid(savedMousePosAtZoom.x / 2 - correctedMove.x, savedMousePosAtZoom.z / 2 - correctedMove.y);
        }

        // Rebuilt every frame from the current corner.
        RequestShiftingTiles();

        //Load texture
        exitLoadTryLoop = false;

        while (!exitLoadTryLoop && requestedShiftTexturePaths.Count > 0) {
            string path = requestedShiftTexturePaths[0];
            requestedShiftTexturePaths.RemoveAt(0);
            exitLoadTryLoop = LoadTextureFromDisc(path);
        }

        // The shift methods read pathToTex directly, so shifting waits until every ring texture is
        // cached.
        if (requestedShiftTexturePaths.Count > 0) {
            return;
        }

        // World positions saved here are written back after ShiftGrid, undoing any movement
        // ShiftGrid causes to these objects.
        Vector3 savePm = pm.transform.position;
        Vector3 saveTm = tm.transform.position;
        Vector3 saveYm = ym.transform.position;

        ShiftGrid();

        //Reset des points au centre
        pm.transform.position = savePm;
        tm.transform.position = saveTm;
        ym.transform.position = saveYm;
        
        string requestedTextureToBeReleased = "";

        //delete textures not needed anymore
        currentNeededTextures.Clear();

        // Covers grid coordinates −1 to 8 on both axes: the 64 tiles plus the surrounding ring.
        for (int i = -1; i < tileSideCnt + 1; i++) {
            for (int j = -1; j < tileSideCnt + 1; j++) {
                string tpath = GetTexturePathFromTilesGridCoords(new Vector2(j, i), currentZoom);
                currentNeededTextures.Add(tpath);
            }
        }

        // Evicts at most one texture per frame. The break also keeps the dictionary unchanged
        // during enumeration, because Remove runs only after the loop. Placeholder aliases leave
        // both maps without the shared texture being destroyed.
        foreach (KeyValuePair<string, Texture2D> kvp in pathToTex) {
            requestedTextureToBeReleased = "";
            string key = kvp.Key;

            if (!currentNeededTextures.Contains(key)) {
                if (!nodataAlias.Contains(key)) {
                    DestroyImmediate(kvp.Value, true);
                }
                requestedTextureToBeReleased = key;
                break;
            }
        }

        if (requestedTextureToBeReleased != "") {
            pathToTex.Remove(requestedTextureToBeReleased);
            nodataAlias.Remove(requestedTextureToBeReleased);
        }
    }

	#endregion

	#region Data Gestion

	/// <summary>
	/// Returns true only when the file exists and was read; a missing file maps the path to the
	/// placeholder and returns false. Either way the path is added with Dictionary.Add, so callers
	/// must not pass a cached path.
	/// </summary>
	private bool LoadTextureFromDisc (string texturePath)
	{
		if (File.Exists(texturePath)) {

			Texture2D tex = new Texture2D (2, 2);

			// LoadImage replaces the 2×2 texture with the decoded image's size.
			tex.LoadImage (File.ReadAllBytes (texturePath));
			// Clamping stops sampling at an edge from wrapping to the opposite edge.
			tex.wrapMode = TextureWrapMode.Clamp;

			pathToTex.Add (texturePath, tex);

			return true;
		}

		pathToTex.Add (texturePath, nodataTex);
		nodataAlias.Add (texturePath);

		return false;
	}

	#endregion

	#region Grid Operations	
    /// <summary>
    /// World units per tile. For example, zoom 9 gives 100000, 14 gives 3125, 15 gives 2000, 16
    /// gives 1000 and 17 gives 500; zoom 18 and above give 200.
    /// </summary>
    public double GetStrideFromZoom(int zoom) {
        if (zoom < 15) {
            return 200000 / System.Math.Pow(2, zoom - 8);
        } else if (zoom < 18) {
            return 2000 / System.Math.Pow(2, zoom - 15);
        }

        return 200;
    }
    /// <summary>
    /// Translate the grid considering the  current camera positon,the  projected newCamera after translation, and the bounds
    /// </summary>
    private void TranslateGrid(float x, float y) {
        Vector3 posOfCamAfterTranslate = mapCamera.transform.localPosition + new Vector3(-x, 0, -y);

        WorldCoords posBeforeTrans = this.SceneLocalCoordsToLambert93Coords(mapCamera.transform.localPosition, this.currentZoom);
        WorldCoords posAfterTrans = this.SceneLocalCoordsToLambert93Coords(posOfCamAfterTranslate, this.currentZoom);

        WorldCoords projPosElementRef = this.SceneLocalCoordsToLambert93Coords(Vector3.zero, this.currentZoom);
        WorldCoords projPosOrigin = this.SceneLocalCoordsToLambert93Coords(Vector3.one, this.currentZoom);

        double longPos = projPosOrigin.x - projPosElementRef.x;

        // The difference between the world positions of scene points (1,1,1) and (0,0,0) equals
        // one stride, so this converts world units to scene units.
        float convMetPos = (float)(1 / longPos);

        if (posAfterTrans.x < xmin) {
            double dist = (posBeforeTrans.x - xmin);
            x = (float)(convMetPos * dist);
        }

        if (posAfterTrans.x > xmax) {
            double dist = (posBeforeTrans.x - xmax);
            x = (float)(convMetPos * dist);
        }

        if (posAfterTrans.y < ymin) {
            double dist = (posBeforeTrans.y - ymin);
            y = (float)(convMetPos * dist);
        }

        if (posAfterTrans.y > ymax) {
            double dist = (posBeforeTrans.y - ymax);
            y = (float)(convMetPos * dist);
        }

        grid.Translate(new Vector3(x, 0, y));
    }

	/// <summary>
	/// Move the grid when it's out of bound
	/// </summary>
	private void ShiftGrid ()
	{
		//RIGHT Direction
		if (grid.transform.localPosition.x > 1) {
			ShiftRight ();

			// Keeps only the fraction after the integer part, so 1.3 becomes 0.3; for negative
			// values truncation toward zero makes −1.2 become −0.2.
			float newXPos = grid.transform.localPosition.x - (int)grid.transform.localPosition.x;
			grid.transform.localPosition = new Vector3 (newXPos, grid.transform.localPosition.y, grid.transform.localPosition.z);

		//LEFT Direction
		} else if (grid.transform.localPosition.x < -1) {
			ShiftLeft ();

			float newXPos = grid.transform.localPosition.x - (int)grid.transform.localPosition.x;
			grid.transform.localPosition = new Vector3 (newXPos, grid.transform.localPosition.y, grid.transform.localPosition.z);
		}

		//TOP Direction
		if (grid.transform.localPosition.z > 1) {
			ShiftTop ();

			float newZPos = grid.transform.localPosition.z - (int)grid.transform.localPosition.z;
			grid.transform.localPosition = new Vector3 (grid.transform.localPosition.x, grid.transform.localPosition.y, newZPos);

		//BOT Direction
		} else if (grid.transform.localPosition.z < -1) {
			ShiftBottom ();

			float newZPos = grid.transform.localPosition.z - (int)grid.transform.localPosition.z;
			grid.transform.localPosition = new Vector3 (grid.transform.localPosition.x, grid.transform.localPosition.y, newZPos);
		}
	}

	/// <summary>
	/// Get required textures for 1 tile shifting
	/// </summary>
	private void RequestShiftingTiles ()
	{
		requestedShiftTexturePaths.Clear ();

		//fill top and bottom
		for (int i = -1; i < tileSideCnt + 1; i++) {
			if (i == -1 || i == tileSideCnt){
				for (int j = -1; j < tileSideCnt + 1; j++) {
					string requestedPath = GetTexturePathFromTilesGridCoords (new Vector2(j, i), currentZoom);
					
					if (!pathToTex.ContainsKey (requestedPath) && !requestedShiftTexturePaths.Contains(requestedPath) && !requestedZoomTexturePaths.Contains(requestedPath)) {
						requestedShiftTexturePaths.Add (requestedPath);
					}
				}
			} else {
				string requestedPath = GetTexturePathFromTilesGridCoords (new Vector2(-1, i), currentZoom);
				
				if (!pathToTex.ContainsKey (requestedPath) && !requestedShiftTexturePaths.Contains(requestedPath) && !requestedZoomTexturePaths.Contains(requestedPath)) {
					requestedShiftTexturePaths.Add (requestedPath);
				}

				requestedPath = GetTexturePathFromTilesGridCoords (new Vector2(tileSideCnt, i), currentZoom);
				
				if (!pathToTex.ContainsKey (requestedPath) && !requestedShiftTexturePaths.Contains(requestedPath) && !requestedZoomTexturePaths.Contains(requestedPath)) {
					requestedShiftTexturePaths.Add (requestedPath);
				}
			}
		}
	}

	/// <summary>
	/// The corner and code move first, because the retextured tile takes its path from the new
	/// corner.
	/// </summary>
	private void ShiftRight ()
	{
        gridBLCornerWorldXCoords -= GetStrideFromZoom(currentZoom);

        gridOrgTileCode += new Vector2(-1, 0);

		//Shift tiles
		for (int i = 0; i < tiles.Length; i++) {
			// Exact float comparison; it matches only while tile positions stay whole numbers.
			if (tiles [i].transform.localPosition.x == tileSideCnt - 1) {
                tiles[i].transform.localPosition = new Vector3(0, tiles[i].transform.localPosition.y, tiles[i].transform.localPosition.z);
				// This path lies in the ring that RequestShiftingTiles loaded, so the indexer
				// finds it.
				string texPath = GetTexturePathForTile (tiles [i], currentZoom);

				tiles[i].go.GetComponent<MeshRenderer>().material.mainTexture = pathToTex[texPath];
			} else {
				tiles [i].transform.localPosition += Vector3.right;
			}
		}

		//Shift Indexes
		for (int i = 0; i < tileSideCnt; i++) {
			tmpTile = tiles [i * tileSideCnt + tileSideCnt - 1];

			for (int j = tileSideCnt - 1; j > 0; j--) {
				tiles [i * tileSideCnt + j] = tiles [i * tileSideCnt + j - 1];
			}

			tiles [i * tileSideCnt + 0] = tmpTile;
		}


	}

	/// <summary>
	/// Shift object point of the LEFT
	/// </summary>
	private void ShiftLeft ()
	{
        gridBLCornerWorldXCoords += GetStrideFromZoom(currentZoom);

        gridOrgTileCode += new Vector2(1, 0);

		for (int i = 0; i < tiles.Length; i++) {
			if (tiles [i].transform.localPosition.x == 0) {
                tiles[i].transform.localPosition = new Vector3(tileSideCnt - 1, tiles[i].transform.localPosition.y, tiles[i].transform.localPosition.z);
				string texPath = GetTexturePathForTile (tiles [i], currentZoom);

				tiles[i].go.GetComponent<MeshRenderer>().material.mainTexture = pathToTex[texPath];
			} else {
				tiles [i].transform.localPosition -= Vector3.right;
			}
		}


		for (int i = 0; i < tileSideCnt; i++) {
			tmpTile = tiles [i * tileSideCnt + 0];

			for (int j = 0; j < tileSideCnt - 1; j++) {
				tiles [i * tileSideCnt + j] = tiles [i * tileSideCnt + j + 1];
			}

			tiles [i * tileSideCnt + tileSideCnt - 1] = tmpTile;
		}
	}

	/// <summary>
	/// Shift tile up
	/// </summary>
	/// 
	private void ShiftTop ()
	{
        gridBLCornerWorldYCoords -= GetStrideFromZoom(currentZoom);

        this.gridOrgTileCode += new Vector2(0, -1);

        for (int i = 0; i < tiles.Length; i++) {
            if (tiles[i].transform.localPosition.z == tileSideCnt - 1) {
                tiles[i].transform.localPosition = new Vector3(tiles[i].transform.localPosition.x, tiles[i].transform.localPosition.y, 0);
                string texPath = GetTexturePathForTile(tiles[i], currentZoom);

                tiles[i].go.GetComponent<MeshRenderer>().material.mainTexture = pathToTex[texPath];
            } else {
                tiles[i].transform.localPosition += Vector3.forward;
            }
        }

        Tile[] lastLine = new Tile[tileSideCnt];

        for (int i = 0; i < tileSideCnt; i++) {
            lastLine[i] = tiles[(tileSideCnt - 1) * tileSideCnt + i];
        }

        for (int i = tileSideCnt - 1; i >= 0; i--) {
            if (i != 0) {
                for (int j = 0; j < tileSideCnt - 1; j++) {
                    tiles[i * tileSideCnt + j] = tiles[(i - 1) * tileSideCnt + j];
                }
            } else {
                for (int j = 0; j < tileSideCnt - 1; j++) {
                    tiles[i * tileSideCnt + j] = lastLine[j];
                }
            }
        }
    }

    /// <summary>
    /// Shift tile down
    /// </summary>
    private void ShiftBottom() {
        gridBLCornerWorldYCoords += GetStrideFromZoom(currentZoom);

        this.gridOrgTileCode += new Vector2(0, 1);

        for (int i = 0; i < tiles.Length; i++) {
            if (tiles[i].transform.localPosition.z == 0) {
                tiles[i].transform.localPosition = new Vector3(tiles[i].transform.localPosition.x, tiles[i].transform.localPosition.y, tileSideCnt - 1);
                string texPath = GetTexturePathForTile(tiles[i], currentZoom);

                tiles[i].go.GetComponent<MeshRenderer>().material.mainTexture = pathToTex[texPath];
            } else {
                tiles[i].transform.localPosition -= Vector3.forward;
            }
        }

        Tile[] lastLine = new Tile[tileSideCnt];

        for (int i = 0; i < tileSideCnt; i++) {
            lastLine[i] = tiles[i];
        }

        for (int i = 0; i < tileSideCnt; i++) {
            if (i != tileSideCnt - 1) {
                for (int j = 0; j < tileSideCnt - 1; j++) {
                    tiles[i * tileSideCnt + j] = tiles[(i + 1) * tileSideCnt + j];
                }
            } else {
                for (int j = 0; j < tileSideCnt - 1; j++) {
                    tiles[i * tileSideCnt + j] = lastLine[j];
                }
            }
        }

    }


	#endregion
	
	/// <summary>
	/// Builds the tile path from the planned corner rather than the current one, e.g.
	/// tilesDir/zoom09/09_0100000_6700000.png. The "0000000" format rounds to an integer and pads
	/// to seven digits.
	/// </summary>
	private string GetTexturePathForTile (Tile t, int zoom, RequestedTranslation translationData)
	{
        double loc_baseX = translationData.requestedGridBLCornerWorldXCoords;
		double loc_baseY = translationData.requestedGridBLCornerWorldYCoords;

        double gridStrideAtZoom = GetStrideFromZoom(zoom);

        Vector2 tileRelativeLocCoords = t.GetGridCoords();

        double globalTileWorldX = loc_baseX + gridStrideAtZoom * tileRelativeLocCoords.x;
        double globalTileWorldY = loc_baseY + gridStrideAtZoom * tileRelativeLocCoords.y;

		string zoomzz = zoom.ToString ("00");
		string dataName = globalTileWorldX.ToString ("0000000") + "_" + globalTileWorldY.ToString ("0000000");

		return Path.Combine (tilesDir, "zoom" + zoomzz, zoomzz + "_" + dataName + ".png");
	}

    /// <summary>
    /// Same name scheme, but built from the current corner.
    /// </summary>
    private string GetTexturePathForTile(Tile t, int zoom) {
        double gridStrideAtZoom = GetStrideFromZoom(zoom);

        Vector2 tileRelativeLocCoords = t.GetGridCoords();

        double globalTileWorldX = gridBLCornerWorldXCoords + gridStrideAtZoom * tileRelativeLocCoords.x;
        double globalTileWorldY = gridBLCornerWorldYCoords + gridStrideAtZoom * tileRelativeLocCoords.y;

		string zoomzz = zoom.ToString ("00");
		string dataName = globalTileWorldX.ToString ("0000000") + "_" + globalTileWorldY.ToString ("0000000");

		return Path.Combine (tilesDir, "zoom" + zoomzz, zoomzz + "_" + dataName + ".png");
	}

	/// <summary>
	/// Takes grid coordinates directly, so it can address the ring at −1 and tileSideCnt.
	/// </summary>
	private string GetTexturePathFromTilesGridCoords (Vector2 tileGridCoords, int zoom)
	{
        double gridStrideAtZoom = GetStrideFromZoom(zoom);

        double globalTileWorldX = gridBLCornerWorldXCoords + gridStrideAtZoom * tileGridCoords.x;
        double globalTileWorldY = gridBLCornerWorldYCoords + gridStrideAtZoom * tileGridCoords.y;

		string zoomzz = zoom.ToString ("00");
		string dataName = globalTileWorldX.ToString ("0000000") + "_" + globalTileWorldY.ToString ("0000000");

		return Path.Combine (tilesDir, "zoom" + zoomzz, zoomzz + "_" + dataName + ".png");
	}

    /// <summary>
    /// Returns a grid state that puts the target at scene-local (4,4) in the private conversion.
    /// Example: stride 1000, origin 0, target 5300: tile 5 gives code 1, corner 1000, middle tile
    /// 5000 and offset 300. The local value is (300 − 500)/1000 = −0.2, so the grid sits at 0.2,
    /// and 1000 × (1 + 4 − (0.2 − 0.5)) = 5300.
    /// </summary>
    private RequestedTranslation RequestGotoCoords(double targetedWorldX, double targetedWorldY, int zoom) {
        double gridStrideAtZoom = GetStrideFromZoom(zoom);

		Vector2 middleTileIndex = new Vector2 (Map2DViewer.tileSideCnt / 2f, Map2DViewer.tileSideCnt / 2f);

        Vector2 _gridOrgTileCode = WorldCoordsToGlobalTileCode(targetedWorldX, targetedWorldY, zoom) - middleTileIndex;
        
        double gridWorld_X_coord = worldOrgCoordsByZoom[zoom].x + _gridOrgTileCode.x * gridStrideAtZoom;
        double gridWorld_Y_coord = worldOrgCoordsByZoom[zoom].y + _gridOrgTileCode.y * gridStrideAtZoom;

		//Get middleTile (of requestedgridOrgTileCode) world coords
        double middleTileWorldXCoord = gridWorld_X_coord + gridStrideAtZoom * middleTileIndex.x;
        double middleTileWorldYCoord = gridWorld_Y_coord + gridStrideAtZoom * middleTileIndex.y;

        //Get real local coords from world to center of middle tile
        double newLocalX = targetedWorldX - middleTileWorldXCoord;
        double newLocalY = targetedWorldY - middleTileWorldYCoord;

        Vector3 newLocalCoords = new Vector3((float)((newLocalX - gridStrideAtZoom * 0.5) / gridStrideAtZoom), 0, (float)((newLocalY - gridStrideAtZoom * 0.5) / gridStrideAtZoom));

		// Zero, because middleTileIndex is tileSideCnt / 2.
		Vector3 newGridPos = new Vector3 (Map2DViewer.tileSideCnt / 2f - middleTileIndex.x, 0, Map2DViewer.tileSideCnt / 2f - middleTileIndex.y);
		
		return new RequestedTranslation (-newLocalCoords + newGridPos, _gridOrgTileCode, gridWorld_X_coord, gridWorld_Y_coord);
	}
}
