/*
 * Shows a webcam feed in a popup. The feed is either a still picture downloaded with
 * UnityWebRequest and shown as a sprite on PanoImg, or a stream played through LibVLC and copied
 * each frame into a RenderTexture shown on m_CanvasScreen. Init reads the URL from the data node
 * and passes it to SetPano, which picks one of the two paths from the URL scheme and file
 * extension. mIsLoading blocks a second load and full-screen switching until the chosen path has
 * finished. OnClose frees the media and deactivates the object instead of destroying it, so the
 * same instance can open another feed later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Networking;
using LibVLCSharp;

/// <summary>
/// WEBCAM_POPUP module Id
/// </summary>
public class WebcamPopupStyle : InfosEnum
{
	#region InfosEnum inherited abstract functions

	public override EnumerationType GetEnumType()
    {
        return EnumerationType.Style;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }

	public override MenuType GetMenuType()
	{
		return MenuType.Popup;
	}


    public WebcamPopupStyle(
		string name, 
		InfosType type, 
		string desc
		):
	base(
		name,
		type,
		desc,
		InfosEnum.Template.Jalrobex,
		null)
	{
	}
	#endregion
}


/// <summary>
/// Defines the data keys for the popup. Their Value indexes the popup node's ContentNode.
/// </summary>
public class WebcamPopupData : InfosEnum
{
	#region InfosEnum inherited abstract functions

	public override EnumerationType GetEnumType()
    {
        return EnumerationType.Data;
    }

    public override string GetRefClassName()
    {
        return "WebcamPopup";
    }

	public override MenuType GetMenuType()
	{
		return MenuType.Popup;
	}


    public WebcamPopupData(
		string name, 
		InfosType type, 
		string desc
		):
	base(
		name,
		type,
		desc,
		InfosEnum.Template.Jalrobex,
		null)
	{
	}
	#endregion

    /// <summary>
    /// Init uses this entry's Value as the key for reading the feed address from ContentNode.
    /// </summary>
    public static WebcamPopupData URL = new WebcamPopupData("url", InfosEnum.InfosType.String, "Url de l'image webcam, seule les images sont gérées actuellement.");
}

public class WebcamPopup : MonoBehaviour, IMenu<WebcamPopupStyle, WebcamPopupData>
{
    public Image PanoImg;
    /// <summary>
    /// Width divided by height of the last loaded picture, for example 1.777… for 1920x1080.
    /// SwitchSize multiplies its target heights by this value.
    /// </summary>
    private float mCurrentRatio = 1f;

    private bool mIsFullScreen;
    /// <summary>
    /// The popup's third child. It is looked up by position, so reordering the prefab's children
    /// changes which object gets animated.
    /// </summary>
    private RectTransform mBackground;

    /// <summary>
    /// Set while a picture or stream is being set up, and cleared by SettingVideo, SettingPano and
    /// OnClose.
    /// </summary>
    private bool mIsLoading = false;

    #region IMenu

    public RectTransform RectTr { get; set; }

    public DataNode CurrentData { get; set; }

    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }

    #endregion

    /// <summary>
    /// Builds the shared LibVLC instance once and a media player per popup. Init depends on both,
    /// so this must run before Init.
    /// </summary>
    private void Awake()
    {
        if (m_LibVLC == null)
        {
            CreateLibVLC();
        }
        if (m_CanvasScreen == null)
        {
            m_CanvasScreen = GetComponent<RawImage>();
        }
        // On Android the configured vertical flip is inverted, not forced to a fixed value.
        if(m_AutomaticallyFlipOnAndroid && Application.platform == RuntimePlatform.Android)
        {
            m_FlipTextureY = !m_FlipTextureY;
        }
        CreateMediaPlayer();
        if (m_PlayOnAwake)
        {
            Open();
        }
    }

    /// <summary>
    /// Releases only this popup's player. The static LibVLC stays alive for later instances.
    /// </summary>
    private void OnDestroy()
    {
        DestroyMediaPlayer();
    }

    /// <summary>
    /// Static, so every WebcamPopup shares one LibVLC instance.
    /// </summary>
    public static LibVLC m_LibVLC;
	public MediaPlayer m_MediaPlayer;

	public string m_Path = "";
    public RawImage m_CanvasScreen;

	/// <summary>
	/// Wraps the native texture that LibVLC renders into, and is rebuilt by ResizeOutputTextures.
	/// </summary>
	private Texture2D _vlcTexture = null;
	/// <summary>
	/// The flipped copy of _vlcTexture that the RawImage actually shows.
	/// </summary>
	public RenderTexture m_Texture;

	public bool m_FlipTextureY = true;
	public bool m_FlipTextureX = false;
	public bool m_AutomaticallyFlipOnAndroid = true;
    public bool m_PlayOnAwake = true;

    public bool m_LogToConsole = false;

    /// <summary>
    /// Each frame it makes sure the output textures match the stream size, then copies the newest
    /// decoded frame into m_Texture.
    /// </summary>
    void Update()
    {
        uint px = 0;
        uint py = 0;
        // Reads the size of video track 0. It reports 0x0 until the stream has started decoding,
        // and ResizeOutputTextures ignores that size.
        m_MediaPlayer.Size(0, ref px, ref py);
        // A texture built for a quarter-turned stream has its sides swapped, and still fits.
        if (_vlcTexture == null || ((uint)_vlcTexture.width != px || (uint)_vlcTexture.height != py) && ((uint)_vlcTexture.width != py || (uint)_vlcTexture.height != px))
        {
            ResizeOutputTextures(px, py);
        }

        // Still null while no valid frame has arrived, so nothing is drawn until then.
        if (_vlcTexture != null)
        {
            // updated is false when no new frame has been decoded since the last call, and in that
            // case the previous image stays on screen.
            var vlcPtr = m_MediaPlayer.GetTexture(px, py, out bool updated);
            if (updated)
            {
                _vlcTexture.UpdateExternalTexture(vlcPtr);
                // A scale of -1 on an axis mirrors the image on that axis while it is copied.
                Vector2 scale = new Vector2(m_FlipTextureX ? -1 : 1, m_FlipTextureY ? -1 : 1);
                Graphics.Blit(_vlcTexture, m_Texture, scale, Vector2.zero);
            }
        }
    }

    #region IMenu

    /// <summary>
    /// Fills the main canvas, hides both display surfaces until a feed is ready, and hands the
    /// node's name and URL to SetPano.
    /// </summary>
    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        CurrentData = pDesc;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        RectTr.offsetMin = Vector3.zero;
        RectTr.offsetMax = Vector3.zero;

        PanoImg.enabled = false;
        m_CanvasScreen.enabled = false;
        // Clicking the popup's own Button closes it.
        mBackground = this.transform.GetChild(2) as RectTransform;
        GetComponent<Button>().onClick.AddListener(() => { Close(); });
        SetPano(CurrentData.Name, CurrentData.ContentNode[WebcamPopupData.URL.Value].Value);
    }

    /// <summary>
    /// Calls made while mIsLoading is set are dropped. The method reactivates the object, because
    /// OnClose deactivates it, and snaps the layout back to windowed mode.
    /// </summary>
    public void SetPano(string name, string filePath)
    {
        if (!mIsLoading)
        {
            mIsLoading = true;
            gameObject.SetActive(true);
            GetComponentInChildren<Text>().text = name;
            mIsFullScreen = false;
            // Runs with the default near-zero duration, so the windowed layout is applied almost
            // at once.
            StartCoroutine(SwitchSize());

            FileInfo lFileInfo = new FileInfo(filePath);

            HashSet<string> lVideoExts = new HashSet<string>
            {
                ".m3u8", ".mp4", ".avi"
            };

            HashSet<string> lPictureExts = new HashSet<string>
            {
                ".jpg", ".jpeg", ".png"
            };
            if ((filePath.StartsWith("http") && lVideoExts.Contains(lFileInfo.Extension)) || (filePath.StartsWith("rtsp")))
            {
                SettingVideo(filePath);
            }
            else if (lPictureExts.Contains(lFileInfo.Extension))
            {
                StartCoroutine(SettingPano(filePath));
            }
            else
            {
                Debug.LogError("Le format " + lFileInfo.Extension + " du fichier de la webcam: " + name + " n’est pas géré.");
            }
        }
    }

    /// <summary>
    /// Clears mIsLoading right after Open, because LibVLC starts playback on its own and the
    /// texture appears once Update sees a valid size.
    /// </summary>
    void SettingVideo(string pFilepath)
    {
        Open(pFilepath);
        PanoImg.enabled = false;
        m_CanvasScreen.enabled = true;
        mIsLoading = false;
    }
    /// <summary>
    /// Waits for the download to finish before showing PanoImg. mIsLoading is cleared whether or
    /// not the download succeeded.
    /// </summary>
    IEnumerator SettingPano(string pFilepath)
    {
        yield return StartCoroutine(SpriteFromFile_Coroutine(pFilepath, PanoImg));
        PanoImg.enabled = true;
        m_CanvasScreen.enabled = false;
        mIsLoading = false;
    }
    
    /// <summary>
    /// Downloads the image at pFilePath, turns it into a sprite centred on its pivot and sizes the
    /// image from the picture's aspect ratio. On failure it logs one message built from the request
    /// state.
    /// </summary>
    public IEnumerator SpriteFromFile_Coroutine(string pFilePath, Image pImage)
    {
        // The using declaration disposes the request when the coroutine ends, after the texture
        // has been taken from it.
        using var request = UnityWebRequestTexture.GetTexture(pFilePath, false);
        yield return request.SendWebRequest();

        switch (request.result)
        {
            case UnityWebRequest.Result.Success:
                Texture2D lTexture =  ((DownloadHandlerTexture)request.downloadHandler).texture;
                if (lTexture)
                {
                    lTexture.filterMode = FilterMode.Trilinear;

                    Sprite lSprite = Sprite.Create(
                        lTexture,
                        new Rect(0.0f, 0.0f, lTexture.width, lTexture.height),
                        new Vector2(0.5f, 0.5f)
                        );
                    lSprite.name = Path.GetFileNameWithoutExtension(pFilePath);
                    pImage.sprite = lSprite;
                    // Stored so that SwitchSize can scale the image between the 576 and 1080
                    // heights.
                    mCurrentRatio = (float)lTexture.width / lTexture.height;
                    // Only the width changes. At height 576, a 1920x1080 picture (ratio 1.777…)
                    // becomes 1024 wide.
                    pImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 576f * mCurrentRatio);
                }
                else
                {
                    Debug.LogError("La texture est nulle.");
                }
                break;
            default:
                // The message holds the request error, the download progress as a percentage, the
                // HTTP response code, the matching table text when the code is in the table, and a
                // sentence for the failure kind.
                string lErrMsg = "Code d’erreur UnityWebRequest.Result :\u202f" + request.error + "\n";
                lErrMsg += "Chargement de l’image : " + (request.downloadProgress * 100d).ToString() + " %\n";
                lErrMsg += "Code de la réponse de la requête HTTP : " + request.responseCode.ToString() + "\n";
                var lStatus = new Dictionary<long, string>();

                lStatus.Add(100, "Continue");
                lStatus.Add(101, "Switching Protocols");
                lStatus.Add(102, "Processing");
                lStatus.Add(103, "Early Hints");
                lStatus.Add(200, "La requète a réussie.");
                lStatus.Add(201, "Created");
                lStatus.Add(202, "Accepted");
                lStatus.Add(203, "Non - Authoritative Information");
                lStatus.Add(204, "No Content");
                lStatus.Add(205, "Reset Content");
                lStatus.Add(206, "Partial Content");
                lStatus.Add(207, "Multi - Status");
                lStatus.Add(208, "Already Reported");
                lStatus.Add(226, "IM Used");
                lStatus.Add(300, "Multiple Choices");
                lStatus.Add(301, "Moved Permanently");
                lStatus.Add(302, "Found");
                lStatus.Add(303, "See Other");
                lStatus.Add(304, "Not Modified");
                lStatus.Add(307, "Temporary Redirect");
                lStatus.Add(308, "Permanent Redirect");
                lStatus.Add(400, "Bad Request");
                lStatus.Add(401, "Unauthorized");
                lStatus.Add(402, "Payment Required");
                lStatus.Add(403, "Forbidden");
                lStatus.Add(404, "La ressource demandée n’a pas été trouvée par le serveur.");
                lStatus.Add(405, "Method Not Allowed");
                lStatus.Add(406, "Not Acceptable");
                lStatus.Add(407, "Proxy Authentication Required");
                lStatus.Add(408, "Request Timeout");
                lStatus.Add(409, "Conflict");
                lStatus.Add(410, "Gone");
                lStatus.Add(411, "Length Required");
                lStatus.Add(412, "Precondition Failed");
                lStatus.Add(413, "Content Too Large");
                lStatus.Add(414, "URI Too Long");
                lStatus.Add(415, "Unsupported Media Type");
                lStatus.Add(416, "Range Not Satisfiable");
                lStatus.Add(417, "Expectation Failed");
                lStatus.Add(418, "I'm a teapot");
                lStatus.Add(421, "Misdirected Request");
                lStatus.Add(422, "Unprocessable Content");
                lStatus.Add(423, "Locked");
                lStatus.Add(424, "Failed Dependency");
                lStatus.Add(425, "Too Early");
                lStatus.Add(426, "Upgrade Required");
                lStatus.Add(428, "Precondition Required");
                lStatus.Add(429, "Too Many Requests");
                lStatus.Add(431, "Request Header Fields Too Large");
                lStatus.Add(451, "Unavailable For Legal Reasons");
                lStatus.Add(500, "Le serveur a rencontré un problème inattendu qui l'empêche de répondre à la requête.");
                lStatus.Add(501, "Not Implemented");
                lStatus.Add(502, "Bad Gateway");
                lStatus.Add(503, "Service Unavailable");
                lStatus.Add(504, "Gateway Timeout");
                lStatus.Add(505, "HTTP Version Not Supported");
                lStatus.Add(506, "Variant Also Negotiates");
                lStatus.Add(507, "Insufficient Storage");
                lStatus.Add(508, "Loop Detected");
                lStatus.Add(510, "Not Extended");
                lStatus.Add(511, "Network Authentication Required");

                // Codes that are not in the table add no line.
                if (lStatus.ContainsKey(request.responseCode))
                {
                    lErrMsg += lStatus[request.responseCode] + "\n";
                }

                switch (request.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                        lErrMsg += "Échec de la communication avec le serveur. Par exemple, la requête n'a pas pu se connecter ou n'a pas pu établir un canal sécurisé.";
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        lErrMsg += "Le serveur a renvoyé une réponse d'erreur. La requête a réussi à communiquer avec le serveur, mais a reçu une erreur telle que définie par le protocole de connexion.";
                        break;
                    case UnityWebRequest.Result.DataProcessingError:
                        lErrMsg += "Erreur dans le traitement des données. La demande a réussi à communiquer avec le serveur, mais a rencontré une erreur lors du traitement des données reçues. Par exemple, les données étaient corrompues ou ne se présentaient pas dans le bon format.";
                        break;
                }

                Debug.LogError(lErrMsg);
                break;
        }
    }

    /// <summary>
    /// Stops coroutines started on this component, such as a pending download, before running
    /// OnClose.
    /// </summary>
    public void Close()
    {
        StopAllCoroutines();
        StartCoroutine(OnClose());
    }

    /// <summary>
    /// Ignored while a resize animation is running or a feed is loading. Otherwise it toggles the
    /// mode and animates over 0.3 seconds.
    /// </summary>
    public void SwitchFullScreen()
    {
        if (mIsSwitching || mIsLoading)
        {
            return;
        }
        mIsSwitching = true;
        mIsFullScreen = !mIsFullScreen;
        StartCoroutine(SwitchSize(0.3f));
    }

    private bool mIsSwitching;
    /// <summary>
    /// The default duration is almost zero, so callers that omit it get a near-instant jump. The
    /// background and the picture are animated as one group, and mIsSwitching is cleared when the
    /// group completes.
    /// </summary>
    public IEnumerator SwitchSize(float pDuration = 0.00001f)
    {
        UIAnim_Group lGroup = new UIAnim_Group();

        // The picture's rect is resized only when PanoImg is showing. For a stream only the
        // background moves and resizes.
        RectTransform lBigImageTr = PanoImg.enabled? PanoImg.rectTransform : m_CanvasScreen.rectTransform;
        if (mIsFullScreen)
        {
            lGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(0f, 0f, 0f)));
            lGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(1920, 1080)));
            if (PanoImg.enabled)
            {
                lGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, lBigImageTr, new Vector2(1080 * mCurrentRatio, 1080)));
                // The aspect ratio cancels, so x is multiplied by 1080/576 = 1.875. For example,
                // 100 becomes 187.5, and the windowed branch maps it back to 100.
                float lImgPosX = lBigImageTr.anchoredPosition3D.x / (576 * mCurrentRatio) * (1080 * mCurrentRatio);
                lGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, lBigImageTr, new Vector3(lImgPosX, 0f, 0f)));
            }
        }
        else
        {
            // The windowed background is 1024x576, shifted 200 units to the right.
            lGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, mBackground, new Vector3(200f, 0f, 0f)));
            lGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, mBackground, new Vector2(1024, 576)));
            if (PanoImg.enabled)
            {
                lGroup.AddAnimation(new UIAnim_ChangeSize(pDuration, lBigImageTr, new Vector2(576 * mCurrentRatio, 576)));
                float lImgPosX = lBigImageTr.anchoredPosition3D.x / (1080 * mCurrentRatio) * (576 * mCurrentRatio);
                lGroup.AddAnimation(new UIAnim_GoToPosition(pDuration, lBigImageTr, new Vector3(lImgPosX, 0f, 0f)));
            }
        }

        // The animation runs on CoroutineObject and not on this component, so it is not tied to
        // this object's coroutines.
        yield return CoroutineObject.GetInstance().StartCoroutine(lGroup.DoAnimation());
        mIsSwitching = false;
    }

    public IEnumerator OnOpen()
    {
        yield return null;
    }

    /// <summary>
    /// Stops the stream and drops its textures, destroys the sprite and its texture, resets the
    /// positions, and hides the object so that SetPano can reuse it.
    /// </summary>
    public IEnumerator OnClose()
    {
        Stop();
        Sprite lOldSprite = PanoImg.sprite;
        PanoImg.sprite = null;
        if (lOldSprite != null)
        {
            // The texture was created by the download, so it is destroyed along with the sprite to
            // free its memory.
            Destroy(lOldSprite.texture);
        }
        Destroy(lOldSprite);
        PanoImg.enabled = false;
        m_CanvasScreen.enabled = false;
        PanoImg.rectTransform.anchoredPosition3D = Vector3.zero;
        m_CanvasScreen.rectTransform.anchoredPosition3D = Vector3.zero;
        gameObject.SetActive(false);
        mIsLoading = false;
        mIsFullScreen = false;
        // This object is already inactive and cannot run coroutines, so the layout reset runs on
        // CoroutineObject.
        CoroutineObject.GetInstance().StartCoroutine(SwitchSize());
        yield return null;
    }

    public void Select(DataNode pNode)
    {
        
    }

    public void Deselect(DataNode pNode)
    {
        
    }

    #endregion

    #region VLC
    public void Open(string path)
    {
        Log($"VLCPlayerExample Open {path}");
        this.m_Path = path;
        Open();
    }

    /// <summary>
    /// Disposes the previous Media before replacing it, then starts playback right away.
    /// </summary>
    public void Open()
    {
        Log($"VLCPlayerExample Open");
        if (m_MediaPlayer.Media != null)
        {
            m_MediaPlayer.Media.Dispose();
        }

        // Strips surrounding double quotes. System.Uri needs an absolute URI and throws on a
        // relative path.
        string path = m_Path.Trim('"');
        m_MediaPlayer.Media = new Media(new System.Uri(path));
        Play();
    }

    public void Play()
    {
        Log("VLCPlayerExample Play");
        m_MediaPlayer.Play();
    }

    public void Pause()
    {
        Log("VLCPlayerExample Pause");
        m_MediaPlayer.Pause();
    }

    /// <summary>
    /// Destroying and dropping both textures releases them and makes the next Update rebuild them
    /// at the next stream's size.
    /// </summary>
    public void Stop()
    {
        Log("VLCPlayerExample Stop");
        m_MediaPlayer?.Stop();
        Destroy(_vlcTexture);
        _vlcTexture = null;
        Destroy(m_Texture);
        m_Texture = null;
    }

    /// <summary>
    /// Moves relative to the current time, in milliseconds, so a negative delta seeks backwards.
    /// </summary>
    public void Seek(long timeDelta)
    {
        Log($"VLCPlayerExample Seek {timeDelta}");
        m_MediaPlayer.SetTime(m_MediaPlayer.Time + timeDelta);
    }

    public void SetTime(long time)
    {
        Log($"VLCPlayerExample SetTime {time}");
        m_MediaPlayer.SetTime(time);
    }

    public void SetVolume(int volume = 100)
    {
        Log($"VLCPlayerExample SetVolume {volume}");
        m_MediaPlayer.SetVolume(volume);
    }

    /// <summary>
    /// This and the following properties return 0 or false once the player has been destroyed,
    /// instead of throwing.
    /// </summary>
    public int Volume
    {
        get
        {
            if (m_MediaPlayer == null)
            {
                return 0;
            }

            return m_MediaPlayer.Volume;
        }
    }

    public bool IsPlaying
    {
        get
        {
            if (m_MediaPlayer == null)
            {
                return false;
            }

            return m_MediaPlayer.IsPlaying;
        }
    }

    public long Duration
    {
        get
        {
            if (m_MediaPlayer == null || m_MediaPlayer.Media == null)
            {
                return 0;
            }

            return m_MediaPlayer.Media.Duration;
        }
    }

    public long Time
    {
        get
        {
            if (m_MediaPlayer == null)
            {
                return 0;
            }

            return m_MediaPlayer.Time;
        }
    }

    public List<MediaTrack> Tracks(TrackType type)
    {
        Log($"VLCPlayerExample Tracks {type}");

        return ConvertMediaTrackList(m_MediaPlayer?.Tracks(type));
    }

    public MediaTrack SelectedTrack(TrackType type)
    {
        Log($"VLCPlayerExample SelectedTrack {type}");

        return m_MediaPlayer?.SelectedTrack(type);
    }

    public void Select(MediaTrack track)
    {
        Log($"VLCPlayerExample Select {track.Name}");

        m_MediaPlayer?.Select(track);
    }

    public void Unselect(TrackType type)
    {
        Log($"VLCPlayerExample Unselect {type}");

        m_MediaPlayer?.Unselect(type);
    }

    /// <summary>
    /// Returns the orientation of the first video track, or null when there is no track.
    /// </summary>
    public VideoOrientation? GetVideoOrientation()
    {
        var videoTracks = m_MediaPlayer?.Tracks(TrackType.Video);
        if (videoTracks == null || videoTracks.Count == 0)
        {
            return null;
        }

        var videoTrack = videoTracks[0];
        if (videoTrack == null)
        {
            return null;
        }

        return videoTrack.Data.Video.Orientation;
    }

    #region privates

    /// <summary>
    /// Replaces any existing shared instance. Awake calls it only when none exists.
    /// </summary>
    private void CreateLibVLC()
    {
        Log("VLCPlayerExample CreateLibVLC");
        if (m_LibVLC != null)
        {
            m_LibVLC.Dispose();
            m_LibVLC = null;
        }
        // Points LibVLCSharp's native library loading at the application's data folder. This must
        // happen before the LibVLC constructor runs.
        Core.Initialize(Application.dataPath);
        m_LibVLC = new LibVLC(true);
        // Removes stack traces from Log-level messages, which keeps libVLC's frequent log lines
        // short.
        Application.SetStackTraceLogType(LogType.Log, StackTraceLogType.None);
        // libVLC messages are forwarded only when m_LogToConsole is set. Exceptions are caught so
        // they do not propagate back into libVLC's callback.
        m_LibVLC.Log += (s, e) =>
        {
            try
            {
                if (m_LogToConsole)
                {
                    Log(e.FormattedLog);
                }
            }
            catch(System.Exception ex)
            {
                Log($"Exception caught in libVLC.Log: \n{ex.ToString()}");
            }
        };
    }

    /// <summary>
    /// Disposes any previous player first, so at most one player per popup holds native resources.
    /// </summary>
    private void CreateMediaPlayer()
    {
        Log("VLCPlayerExample CreateMediaPlayer");
        if (m_MediaPlayer != null)
        {
            DestroyMediaPlayer();
        }

        m_MediaPlayer = new MediaPlayer(m_LibVLC);
    }

    /// <summary>
    /// The null-conditional calls make a second call do nothing beyond setting the field to null
    /// again.
    /// </summary>
    private void DestroyMediaPlayer()
    {
        Log("VLCPlayerExample DestroyMediaPlayer");
        m_MediaPlayer?.Stop();
        m_MediaPlayer?.Dispose();

        m_MediaPlayer = null;
    }

    /// <summary>
    /// Builds new textures only when the size is non-zero, a frame has been updated and the pointer
    /// is valid. Otherwise Update tries again on the next frame.
    /// </summary>
    private void ResizeOutputTextures(uint px, uint py)
    {
        var vlcPtr = m_MediaPlayer.GetTexture(px, py, out bool updated);

        // A null orientation compares as false here, so a stream without tracks keeps its reported
        // size.
        if (px != 0 && py != 0 && updated && vlcPtr != System.IntPtr.Zero)
        {
            var orientation = GetVideoOrientation();
            // A quarter turn (LeftTop to RightBottom) swaps the dimensions, so 1920x1080 becomes
            // 1080x1920. A 180° turn (BottomRight) keeps them.
            if (orientation >= LibVLCSharp.VideoOrientation.LeftTop)
            {
                var tmp = px;
                px = py;
                py = tmp;
            }
            Destroy(_vlcTexture);
            Destroy(m_Texture);
            // Wraps LibVLC's native texture instead of allocating new pixel data, with mipmaps off
            // and linear colour.
            _vlcTexture = Texture2D.CreateExternalTexture((int)px, (int)py, TextureFormat.RGBA32, false, true, vlcPtr);
            // Same size as the source and without a depth buffer. It is the flipped target for
            // Graphics.Blit.
            m_Texture = new RenderTexture(_vlcTexture.width, _vlcTexture.height, 0, RenderTextureFormat.ARGB32);

            if (m_CanvasScreen != null)
            {
                m_CanvasScreen.texture = m_Texture;
            }
        }
    }

    /// <summary>
    /// Copies the native track list into a List, and returns an empty list when there is no player.
    /// </summary>
    private List<MediaTrack> ConvertMediaTrackList(MediaTrackList tracklist)
    {
        if (tracklist == null)
        {
            return new List<MediaTrack>();
        }

        var list = new List<MediaTrack>((int)tracklist.Count);

        for (uint i = 0; i < tracklist.Count; i++)
        {
            list.Add(tracklist[i]);
        }

        return list;
    }

    /// <summary>
    /// All of this class's diagnostic output goes through here, so setting m_LogToConsole to false
    /// silences it.
    /// </summary>
    private void Log(object message)
    {
        if (m_LogToConsole)
        {
            Debug.Log(message);
        }
    }

    #endregion
    #endregion

}
