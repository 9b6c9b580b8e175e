/*
 * Builds one list tile for a record. Init fills the title and city from the DataNode, tints the
 * pin square from the style, starts the SetImage coroutine and sets the availability tag. SetImage
 * looks for the first entry that is not a video, in Images first and then in the Medias URL
 * fields. It fades in that entry's cached thumbnail, or shows the style's placeholder texture.
 * Resize animates between two layouts: a full tile when the target height is 210 scaled units, and
 * a compact row for any other height. In the compact row the pin circle takes the availability
 * tag's colour. OnClose releases the displayed texture through FreeTexture.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using System.IO.Compression;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class DptFicheListItem : MonoBehaviour, IMenu<DptFicheListItemStyle, DptFicheListItemData>, IResizable
{
	/// <summary>
	/// Kept from Init because SetImage and SetAvailability read colours and the placeholder texture
	/// from it after Init has moved on.
	/// </summary>
	private Style currentStyle;
	/// <summary>
	/// Assigned by SetImage before its first yield, so it is already set when Init returns;
	/// FreeTexture reads it.
	/// </summary>
	private RawImage itemImage;

	#region Imenu implementation
	public RectTransform RectTr { get; set; }
	public DataNode CurrentData { get; set; }
	public bool IsSelected { get; set; }
	public bool IsPopup => false;
	public void Init( DataNode pDesc, Transform pParent, Style pStyle )
    {
        RectTr = GetComponent<RectTransform>();
        CurrentData = pDesc;
		currentStyle = pStyle;

        if ( RectTr != null )
		{
            #region Image
            RawImage lItemImage = transform.Find("WhiteBackground/MediaMask/Image")?.GetComponent<RawImage>();

			if ( lItemImage != null )
			{
				// Cleared so the tile shows no previous picture while SetImage is still working.
				lItemImage.texture = null;
			}
			#endregion

            #region PinSquare
            Image lItemPinSquare = transform.Find("PinSquare")?.GetComponent<Image>();
            if (lItemPinSquare != null && currentStyle != null)
            {
                lItemPinSquare.color = currentStyle.GetColor(DptFicheListItemStyle.Color);
            }
            #endregion

            // Reparenting happens only when the object has a RectTransform; the text steps below
            // run either way.
            RectTr.SetParent(pParent);
        }

        #region Text
        Text lText = transform.Find("Text")?.GetComponent<Text>();
        if (lText != null && CurrentData != null)
        {
            lText.text = CurrentData.Name;
        }
        #endregion

	    #region City
	    Text lCity = transform.Find("City")?.GetComponentInChildren<Text>();
	    if (lCity != null && CurrentData != null)
	    {
		    try
		    {
				// Any exception from the City lookup is caught and logged, so the rest of Init,
				// including image and availability, still runs.
				lCity.text = CurrentData.ContentNode[DptFicheListItemData.City.Value];
			}
		    catch
		    {
			    Debug.LogError("CurrentData.ContentNode ne contient pas " + DptFicheListItemData.City.Value);
		    }
		}
	    #endregion
	    
		// Text is looked up again without the CurrentData check, so the title style is applied
		// even when there is no data.
		Style.ApplyOnText( "FicheItemTitle", transform.Find("Text")?.GetComponent<Text>() );

		// StartCoroutine runs SetImage up to its first yield right away; SetAvailability does not
		// wait for the picture.
		StartCoroutine( SetImage() );
		SetAvailability();
	}
	#endregion

	/// <summary>
	/// Images comes first; Medias is searched only if no usable image was found. For example,
	/// Images = [clip, photo] picks photo, while Images = [clip] falls through to Medias. If
	/// neither list yields a path, imagePath stays null and the placeholder branch runs.
	/// </summary>
	private IEnumerator SetImage()
	{
		SimpleJSON.JSONNode imagePath = null;
		
		if(CurrentData.ContentNode[DptFicheListItemData.Images.Value] != null)
		{
			for(int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Images.Value].Count; i++)
			{
				SimpleJSON.JSONNode path = CurrentData.ContentNode[DptFicheListItemData.Images.Value][i];
				if(!MediaManager.GetInstance().IsVideo(path))
				{
					imagePath = path;
					break;
				}
			}
		}
		if(imagePath == null && CurrentData.ContentNode[DptFicheListItemData.Medias.Value] != null)
		{
			for(int i = 0; i < CurrentData.ContentNode[DptFicheListItemData.Medias.Value].Count; i++)
			{
				SimpleJSON.JSONNode path = CurrentData.ContentNode[DptFicheListItemData.Medias.Value][i][DptFicheListItemData.Medias_URL.Value];
				if(!MediaManager.GetInstance().IsVideo(path))
				{
					imagePath = path;
					break;
				}
			}
		}

		itemImage = transform.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>();
		
		// Try to get the thumnbail path first
		String thumbnailPath = MediaManager.GetInstance().GetThumbnailPath(imagePath);
		// Only a thumbnail already on disk is shown. A null path or a missing file leads to the
		// placeholder.
		if(imagePath != null && File.Exists(thumbnailPath))
		{
			// Le texture existe déjà en fichier
			itemImage.color = new Color(1f, 1f, 1f, 0f);
			// The image was made transparent just before this load, so the picture appears only
			// through the fade below.
			yield return TexturesUtils.TextureFromFile_Coroutine(thumbnailPath, itemImage );

			// Runs after the load so the fit uses the new texture, inside the MediaMask
			// RectTransform.
			Utils.FitRectTr(transform.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), transform.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());

			float startTime = Time.time;
			float time = 0;
			Color startColor = itemImage.color;
			WaitForEndOfFrame wait = new WaitForEndOfFrame();
			// Fades over 0.3 s, with time = elapsed / 0.3: after 0.15 s time is 0.5 and the alpha
			// is about half. Color.Lerp clamps t, so the last pass, where time ≥ 1, sets opaque
			// white.
			while(time < 1f)
			{
				time = (Time.time - startTime) / 0.3f;
				itemImage.color = Color.Lerp(startColor, Color.white, time);

				yield return wait;
			}
		}
		else
		{
			// Aucune texture, on affiche le logo de l'application
			itemImage.texture =  currentStyle.GetTexture2D(DptFicheListItemStyle.NoImage, FilterMode.Trilinear, TextureWrapMode.Repeat);

			// The placeholder is fitted the same way as a loaded thumbnail.
			Utils.FitRectTr(transform.Find("WhiteBackground/MediaMask/Image").GetComponent<RawImage>(), transform.Find("WhiteBackground/MediaMask").GetComponent<RectTransform>());
		}
	}

	/// <summary>
	/// Destroys whatever texture the RawImage currently holds; OnClose is its caller here.
	/// </summary>
	public void FreeTexture()
	{
        if (itemImage.texture != null)
        {
            Destroy(itemImage.texture);
        }
    }

	public IEnumerator OnOpen( )
	{
		//on paramètre la taille de la cellule lors de l'arrivée dans le menu par défaut
        yield return Resize(RectTr.rect.size, 0);
    }

	public IEnumerator OnClose( )
	{
		FreeTexture();
		yield break;
	}

	public void Select( DataNode pNode )
	{
	}

	public void Deselect( DataNode pNode )
	{
	}
	
	/// <summary>
	/// The layout is chosen by exact float equality: only a height equal to 210 × ScreenScale gives
	/// the full tile. All animations are added to one group and played together by DoAnimation.
	/// </summary>
	public IEnumerator Resize(Vector2 targetSize, float animDuration)
	{
		UIAnim_Group group = new UIAnim_Group();
		if (targetSize.y == 210f * DepartementalMenuManager.ScreenScale)
		{
			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("WhiteBackground")));
			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("Dispo/Image")));

			// Full layout: the pin becomes 215 × 210 scaled at the origin and the title moves to
			// -70. At ScreenScale 2 that is 430 × 420 and -140.
			group.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform) RectTr.Find("PinSquare"), new Vector2(0f, 0f) * DepartementalMenuManager.ScreenScale));
			group.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform) RectTr.Find("PinSquare"), new Vector2(215f, 210f) * DepartementalMenuManager.ScreenScale));
			
			group.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform) RectTr.Find("Text"), new Vector2(0f, -70f) * DepartementalMenuManager.ScreenScale));
			group.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform) RectTr.Find("Text"), new Vector2(200f, 50f) * DepartementalMenuManager.ScreenScale));

			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("PinSquare/Circle")));

			// City fades in only when it has text; an empty city gets alpha 0 so no blank label
			// shows. The City child must exist here, since there is no null check.
			if (!String.IsNullOrEmpty(transform.Find("City").GetComponentInChildren<Text>().text))
			{
				group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("City")));
			}
			else
			{
				group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("City"), 0f)); //Hide
			}
		}
		else
		{
			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("WhiteBackground"), target: 0));
			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("Dispo/Image"), target: 0));
			// Compact layout: a 48 × 48 scaled pin at x = -83, left of a 160-wide title at x = 31.
			group.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform) RectTr.Find("PinSquare"), new Vector2(-83f, 0f) *  DepartementalMenuManager.ScreenScale));
			group.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform) RectTr.Find("PinSquare"), new Vector2(48f, 48f) *  DepartementalMenuManager.ScreenScale));
			group.AddAnimation(new UIAnim_GoToPosition(animDuration, (RectTransform) RectTr.Find("Text"), new Vector2(31f, 0) *  DepartementalMenuManager.ScreenScale));
			group.AddAnimation(new UIAnim_ChangeSize(animDuration, (RectTransform) RectTr.Find("Text"), new Vector2(160f, 50f) *  DepartementalMenuManager.ScreenScale));

			
			AvailablityModule availabilityModule;
			// Without the module, as in SetAvailability, the lookup is skipped.
			if (BaseApplication.GetModule<AvailablityModule>(out availabilityModule))
			{
				availabilityModule.GetAvailablity(CurrentData);
			}
			// Dispo's active state was set by SetAvailability. When the tag is active, the pin
			// circle copies its colour, so the state stays visible after the tag fades out above.
			if (RectTr.Find("Dispo").gameObject.activeInHierarchy)
			{
				Image dispoImage = (RectTr.Find("Dispo").Find("Image")).GetComponent<Image>();
				Image pinCircle = (RectTr.Find("PinSquare/Circle")).GetComponent<Image>();
				group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("PinSquare/Circle")));
				pinCircle.color = dispoImage.color;
			}
			else
			{
				group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("PinSquare/Circle"), target: 0));
			}
			
			// City is hidden in every compact row.
			group.AddAnimation(new UIAnim_ChangeAlphaGroup(animDuration, (RectTransform) RectTr.Find("City"), target: 0));
			
		}

		yield return group.DoAnimation();
	}


	/// <summary>
	/// Dispo is activated first. It ends up hidden when the module is absent, when the record is
	/// missing, when today's status is Unknown, or when the parent has no availability. Only
	/// today's entry is read. A record without today's key keeps ColorUnknown and "-" and can still
	/// be shown.
	/// </summary>
	private void SetAvailability()
	{
		Transform availabilityTr = RectTr.Find("Dispo");
		if (availabilityTr != null)
		{
			availabilityTr.gameObject.SetActive(true);
			
			AvailablityModule availablityModule;
			if (BaseApplication.GetModule<AvailablityModule>(out availablityModule))
			{
				AvailablityModule.AvailableInfos availability = availablityModule.GetAvailablity(CurrentData);

				Image im = availabilityTr.Find("Image").GetComponent<Image>();
				Text text = availabilityTr.Find("Image/Text").GetComponent<Text>();
				
				Style.ApplyOnText( "FicheItem_dispo", text );
				Color imColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
				string desc = "-";

				Sprite stateSprite = Resources.Load<Sprite>("tag_dispo_nonrenseigné");

				bool unknown = false;
				
				if (availability != null)
				{
					// The key is the local date in year-month-day form and must match the keys of
					// statusByDate.
					string dateToday = DateTime.Now.ToString("yyyy-MM-dd");
					if (availability.statusByDate.ContainsKey(dateToday))
					{
						switch ( availability.statusByDate[dateToday] )
						{
							case AvailablityModule.Status.Open:
								imColor = currentStyle.GetColor(DptFicheListItemStyle.ColorOpen);
								desc = LanguageManager.GetValue("Availability_Open");
								break;
							case AvailablityModule.Status.Close:
								imColor = currentStyle.GetColor(DptFicheListItemStyle.ColorClose);
								desc = LanguageManager.GetValue("Availability_Close");
								break;
							case AvailablityModule.Status.Unknown:
								imColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
								desc = LanguageManager.GetValue("Availability_Unavailable");
								availabilityTr.gameObject.SetActive(false);
								unknown = true;
								break;
						}
					}
				}
				else
				{
					imColor = currentStyle.GetColor(DptFicheListItemStyle.ColorUnknown);
					desc =  LanguageManager.GetValue("Availability_Unavailable");
					unknown = true;
					availabilityTr.gameObject.SetActive(false);
				}

				text.text = desc;
				im.color = imColor;
				
				// on fait apparaitre le tag dispo seulement si le menu racine possède des disponibilités
				bool rootHavePdl = availablityModule.FatherHaveAvailbity(CurrentData);
				// This SetActive decides the final visibility: for example, an Open status still
				// hides the tag when FatherHaveAvailbity is false.
				availabilityTr.gameObject.SetActive(rootHavePdl && !unknown);

				// The fitters are refreshed on the tag and its image after the text and visibility
				// are final.
				availabilityTr.GetComponent<ContentFitterRefresh>().RefreshContentFitters();
				
				im.GetComponent<ContentFitterRefresh>().RefreshContentFitters();
			}
			else
			{
				availabilityTr.gameObject.SetActive(false);
			}
		}
	}
}
