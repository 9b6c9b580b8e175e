/*
 * Shows a video in a full-screen popup that closes itself when the video reaches its end. Init
 * attaches it to the main canvas, looks up the clip through MediaManager using the data node's
 * content, and applies the position and size from the style to the player. Closing happens in one
 * of two ways: the hidden button destroys the object at once, or the loop-point event runs
 * OnClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Video;

public class VideoPopup : MonoBehaviour, IMenu<VideoPopupStyle, VideoPopupData>
{
    #region IMenu

    public RectTransform RectTr { get; set; }

    public void Init(DataNode pDesc, Transform pParent, Style pStyle)
    {
        RectTr = GetComponent<RectTransform>();
        RectTr.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
        // Setting both offsets to zero makes the rect match its anchors, so with stretch anchors
        // the popup covers the whole canvas.
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
        CurrentData = pDesc;
        Button lHiddenCloseButton = RectTr.Find("HiddenCloseButton").GetComponent<Button>();
        // Closing through this button skips OnClose and destroys the popup immediately.
        lHiddenCloseButton.onClick.AddListener(() => { Destroy(this.gameObject); });

        UIVideoPlayer lVideoPlayer = GetComponentInChildren<UIVideoPlayer>();
        lVideoPlayer.Init(false);

        // The VideoPopupData.Video entry's Value is the key into ContentNode, and the string
        // stored there names the clip passed to MediaManager.
        lVideoPlayer.SetVideo(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[VideoPopupData.Video.Value].Value));
        
        // The player raises loopPointReached when playback reaches the last frame, so the popup
        // closes after a single play-through.
        lVideoPlayer.Player.loopPointReached += Player_loopPointReached;
        lVideoPlayer.PlayPause(false);
        
        // LAYOUT
        RectTransform lImageRectTr = lVideoPlayer.GetComponent<RectTransform>();
        lImageRectTr.anchoredPosition3D = pStyle.GetVec2(VideoPopupStyle.Position);
        Vector2 lSize = pStyle.GetVec2(VideoPopupStyle.Size);
        lImageRectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, lSize.x);
        lImageRectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lSize.y);
    }

    private void Player_loopPointReached(VideoPlayer source)
    {
        StartCoroutine(OnClose());
    }

    public IEnumerator OnOpen()
    {
        yield return null;
    }

    public IEnumerator OnClose()
    {
        // Waits one frame so that Destroy runs outside the VideoPlayer event that started this
        // coroutine.
        yield return null;
        try
        {
            Destroy(this.gameObject);
        }
        catch {}
    }

    public DataNode CurrentData { get; set; }
    #endregion

    #region ISelectable

    public bool IsPopup { get { return true; } }
    public bool IsSelected { get; set; }

    public void Select(DataNode pNode)
    {
        
    }

    public void Deselect(DataNode pNode)
    {
        
    }
    #endregion
}
