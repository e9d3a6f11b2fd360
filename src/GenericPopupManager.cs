/*
 * A single shared popup panel is driven by this component through two families of layouts. In the
 * first, a frame of edge and corner sprites is sized around the texts, image and buttons that are
 * shown, and scaled up from zero. In the second, a fixed background sprite is used with preset
 * label positions, settling from POPUP_BASE_SCALE down to one. Every show path hides earlier
 * widgets through ResetPopupValues, stores callbacks in single-slot private events, fills and lays
 * out the labels, and animates PopupPanel. When an iTween tween finishes, it sends OnPopupOpen or
 * OnPopupClosed to this GameObject. Button handlers run their stored callback once, or close the
 * popup when no callback is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GenericPopupManager : MonoBehaviour
{
	/// <summary>
	/// Added to the tween time when a coroutine waits out the opening animation. For the default
	/// time of 0.3 seconds, the wait is 0.3 + 0.1 = 0.4 seconds.
	/// </summary>
	public const float DEFAULT_POPUP_TIME = 0.1f;

	/// <summary>
	/// Set in Awake only while still null, so the first instance to wake stays the shared one and
	/// later instances never replace it.
	/// </summary>
	public static GenericPopupManager instance = null;

	/// <summary>
	/// The root that every show path activates and scales; OnPopupClosed and HidePopupUnanimated
	/// deactivate it again.
	/// </summary>
	public Transform PopupPanel;
  
  /// <summary>
  /// The frame pieces below are laid out by AdjustBorders around Center. GenericBackground is
  /// switched on by the frame-style popups and switched off by ResetPopupValues.
  /// </summary>
  public GameObject GenericBackground;
	public UI2DSprite NewPopupBackground;
	public UI2DSprite TopCorner, TopLeftCorner, TopRightCorner;
	public UI2DSprite Center, LeftCorner, RightCorner;
	public UI2DSprite BottomCorner, BottomLeftCorner, BottomRightCorner;
	public UILabel Text;
	/// <summary>
	/// These individual buttons belong to the frame-style popups. ResetPopupValues does not
	/// deactivate them, so each show path turns on the ones it needs, and some also turn others off
	/// explicitly.
	/// </summary>
	public Transform OKButton, YesButton, NoButton, StoreButton, UpgradeButton;

  public GameObject BackgroundSprite;
  
  /// <summary>
  /// The open and close callbacks. Each is used as a one-shot slot: it is replaced with = and set
  /// back to null after it fires.
  /// </summary>
  private event System.Action onPopupOpen;
  private event System.Action onPopupClosed;
  
  /// <summary>
  /// One click callback per button. When a slot is null, the matching OnClick handler closes the
  /// popup instead.
  /// </summary>
  private event System.Action onClickOK;
  private event System.Action onClickYes;
  private event System.Action onClickNo;
  private event System.Action onClickStore;
  private event System.Action onClickUpgrade;
  
  public Transform unlockedMoveTransform;

	/// <summary>
	/// Background images for the fixed-layout popups; each Show...Popup method assigns one of them
	/// to NewPopupBackground.
	/// </summary>
	public Sprite bgConfirmExit;
	public Sprite bgErrorInvalidName;
	public Sprite bgGeneric;
	public Sprite bgDailyRewardClaim;
	public Sprite bgGamble;
	public Sprite bgInsufficientCash;
	public Sprite bgNewDistrict;
	public Sprite bgNewTroopRecruited;
	public Sprite bgNoAvailableSlot;
	public Sprite bgRecommendedStat;
	public Sprite bgPromotionGoldSale;
	public Sprite bgWarningDeleteTroop;
	public Sprite bgExtortionSuccess;
	public Sprite bgExtortionFailed;
	public Sprite bgExtortionTutorial;

	public UILabel UpperText;
	public UILabel LowerText;
	public UILabel HeaderText;
	public UI2DSprite CustomSprite;

	/// <summary>
	/// These button groups and their labels serve the fixed-layout popups. ResetPopupValues turns
	/// every group off, and each popup turns on exactly one group and relabels it.
	/// </summary>
	public GameObject okButton;
	public UILabel okButtonOkLabel;

	public GameObject yesNoButton;
	public UILabel yesNoButtonYesLabel;
	public UILabel yesNoButtonNoLabel;

	public GameObject yesNoUpgradeButton;
	public UILabel yesNoUpgradeButtonYesLabel;
	public UILabel yesNoUpgradeButtonNoLabel;
	public UILabel yesNoUpgradeButtonUpgradeLabel;

  /// <summary>
  /// Set true by most show paths and false by OnPopupClosed and HidePopupUnanimated.
  /// </summary>
  public bool isShown = false;
  /// <summary>
  /// Chooses the branch in AdjustPopupSizeWithImage; it keeps the last value set by the sprite-path
  /// overload of ShowPopupWithImage.
  /// </summary>
  private SpritePos spritePos;
  /// <summary>
  /// The duration of the last opening tween. HidePopup reuses it for the closing tween, so the
  /// close runs as long as the last recorded open.
  /// </summary>
  private float time;
  
	/// <summary>
	/// The starting scale in AnimatePopup and the end scale in HidePopup. Opening therefore settles
	/// from 1.02 down to 1, and closing grows slightly before the panel is deactivated.
	/// </summary>
	public static readonly Vector3 POPUP_BASE_SCALE = new Vector3(1.02f, 1.02f, 1.02f);

  void Awake(){
    if(instance == null)
      instance = this;
  }
  
  /// <summary>
  /// Shows a header-and-body yes/no popup at full scale with no tween. Because no iTween completion
  /// will send OnPopupOpen, the open callback is called directly at the end, and then cleared.
  /// </summary>
  public void ShowPopupUnanimated(string header, string body,
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupOpen, System.Action OnPopupClosed, 
    Color headerColor)
  {
    ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupOpen = OnPopupOpen;
    this.onPopupClosed = OnPopupClosed;

    this.UpperText.gameObject.SetActive(true);
    this.LowerText.gameObject.SetActive(true);
    this.YesButton.gameObject.SetActive(true);
    this.NoButton.gameObject.SetActive(true);
    this.GenericBackground.SetActive(true);

    // ResizeFreely lets the label size itself to its text, and AdjustPopupSizeUnanimated reads
    // that size to build the frame.
    this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
    this.UpperText.fontSize = 50;
    this.LowerText.fontSize = 30;
    this.UpperText.color = headerColor;
    this.UpperText.text = header;
    this.LowerText.text = body;
    this.PopupPanel.gameObject.SetActive(true);

    this.AdjustPopupSizeUnanimated();

    if(this.onPopupOpen != null) {
      this.onPopupOpen();
      this.onPopupOpen = null;
    }
  }

  /// <summary>
  /// Stores the open and close callbacks first. The overload it calls goes through
  /// ResetPopupValues, which leaves callbacks alone, so the callbacks survive.
  /// </summary>
  public void ShowPopup(string msg, System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupOpen, System.Action OnPopupClosed, float time = 0.3f) {
    this.onPopupOpen = OnPopupOpen;
    this.onPopupClosed = OnPopupClosed;
    
    this.ShowPopup(msg, OnClickYes, OnClickNo, time);
  }
  
  /// <summary>
  /// The same pattern as the overload above, but with the single OK button.
  /// </summary>
  public void ShowPopup(string msg, System.Action OnClickOK, System.Action OnPopupOpen, System.Action OnPopupClosed, float time = 0.3f) {
    this.onPopupOpen = OnPopupOpen;
    this.onPopupClosed = OnPopupClosed;
    
    this.ShowPopup(msg, OnClickOK, time);
  }
  
  /// <summary>
  /// A Text-only popup with Yes and No. Yes and No are switched on here because ResetPopupValues
  /// does not touch those Transforms.
  /// </summary>
  public void ShowPopup(string msg, System.Action OnClickYes, System.Action OnClickNo, float time = 0.3f)
  {
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;

    ResetPopupValues();

    this.YesButton.gameObject.SetActive(true);
    this.NoButton.gameObject.SetActive(true);
    
    this.time = time;
    // This repeats the StopAllCoroutines already done inside ResetPopupValues, just before the new
    // coroutine starts.
    this.StopAllCoroutines();
    this.StartCoroutine(_ShowPopup(msg, time));
  }
  
  /// <summary>
  /// A Text-only popup with OK. The click callback runs on OK; with no callback, OK closes the
  /// popup.
  /// </summary>
  public void ShowPopup(string msg, System.Action OnClickOK, float time = 0.3f)
  {
    this.onClickOK = OnClickOK;

    ResetPopupValues();
    
    this.OKButton.gameObject.SetActive(true);

    this.time = time;
    this.StopAllCoroutines();
    this.StartCoroutine(_ShowPopup(msg, time));
  }
  
  /// <summary>
  /// A Text-only popup with an OK button and no callback, so OK falls through to HidePopup.
  /// </summary>
  public void ShowPopup(string msg, float time = 0.3f)
  {
    ResetPopupValues();

    this.OKButton.gameObject.SetActive(true);

    this.time = time;
    this.StopAllCoroutines();
    this.StartCoroutine(_ShowPopup(msg, time));
  }
  
	/// <summary>
	/// Lays the popup out at its current scale and then collapses it to zero before tweening to
	/// one. On completion, iTween sends OnPopupOpen to this GameObject.
	/// </summary>
	private IEnumerator _ShowPopup(string msg, float time)
	{
    this.Text.gameObject.SetActive(true);
    this.GenericBackground.SetActive(true);
		this.Text.text = msg;
		this.isShown = true;
    this.BackgroundSprite.SetActive(true);
		this.PopupPanel.gameObject.SetActive(true);
		this.AdjustPopupSize();
    
    PopupPanel.localScale = Vector3.zero;
    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
		
    // The coroutine ends after this wait. A later show call stops it through StopAllCoroutines.
    yield return new WaitForSeconds(time + 
    GenericPopupManager.DEFAULT_POPUP_TIME);
	}
  
  /// <summary>
  /// Frame popup with a header and body and Yes/No buttons. The fonts are fixed at 60 for the
  /// header and 40 for the body.
  /// </summary>
  public void ShowPopupWithHeader(string header, string body, Color headerColor, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupOpen, System.Action OnPopupClosed, 
    float time = 0.3f)
  {
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupOpen = OnPopupOpen;
    this.onPopupClosed = OnPopupClosed;

    ResetPopupValues();

    this.YesButton.gameObject.SetActive(true);
    this.NoButton.gameObject.SetActive(true);
    
    // The shared builder below does the text setup, the layout and the tween for every
    // ShowPopupWithHeader overload.
    this._ShowPopupWithHeader(header, body, headerColor, 60, 40, time);
  }
  
  public void ShowPopupWithHeader(string header, string body, Color headerColor, 
    System.Action OnClickOK, 
    float time = 0.3f)
  {
    this.onClickOK = OnClickOK;

    ResetPopupValues();
    
    this.OKButton.gameObject.SetActive(true);
    
    this._ShowPopupWithHeader(header, body, headerColor, 60, 40, time);
  }
  
  /// <summary>
  /// Goes to the font-size overload with 60 and 40, so the result is an OK-only header popup.
  /// </summary>
  public void ShowPopupWithHeader(string header, string body, Color headerColor, float time = 0.3f)
  {
    this.ShowPopupWithHeader(header, body, headerColor, 60, 40, time);
  }
  
  /// <summary>
  /// An OK-only header popup with caller-chosen font sizes. It sets no OK callback, so OK runs
  /// whatever onClickOK is already stored, or closes the popup when none is.
  /// </summary>
  public void ShowPopupWithHeader(string header, string body, Color headerColor, 
    int headerFontSize, int bodyFontSize,
    float time = 0.3f)
  {
    ResetPopupValues();

    this.OKButton.gameObject.SetActive(true);
    
    this._ShowPopupWithHeader(header, body, headerColor, headerFontSize, bodyFontSize, time);
  }
  
  /// <summary>
  /// The PopupPanel scale is set to zero before activation and layout, then tweened to one. The
  /// layout code reads widget sizes, not the panel scale, so the order of these steps does not
  /// change the measured sizes.
  /// </summary>
  private void _ShowPopupWithHeader(string header, string body, Color headerColor, 
    int headerFontSize, int bodyFontSize,
    float time = 0.3f)
  {
    this.UpperText.gameObject.SetActive(true);
    this.LowerText.gameObject.SetActive(true);
    this.GenericBackground.SetActive(true);
    
    this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
    this.UpperText.fontSize = headerFontSize;
    this.LowerText.fontSize = bodyFontSize;
    this.UpperText.color = headerColor;
    
    this.UpperText.text = header;
    this.LowerText.text = body;
    
    this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);
    
    this.PopupPanel.localScale = Vector3.zero;
    this.PopupPanel.gameObject.SetActive(true);
    
    this.AdjustPopupSizeWithHeader();

    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
  }

  /// <summary>
  /// Frame popup with header, body, an image loaded from Resources, and Store and No buttons. It
  /// has no open callback slot, so OnPopupOpen runs only what an earlier call left stored.
  /// </summary>
  public void ShowPopupWithImageAndStore(string header, string body, string spritePath, Color headerColor, 
    int headerFontSize, int bodyFontSize,
    System.Action OnClickStore, System.Action OnClickNo, System.Action OnPopupClosed,
    float time = 0.3f) {

    this.onClickStore = OnClickStore;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;

    ResetPopupValues();

    this.NoButton.gameObject.SetActive(true);
    this.CustomSprite.gameObject.SetActive(true);
    this.StoreButton.gameObject.SetActive(true);
    this.UpperText.gameObject.SetActive(true);
    this.LowerText.gameObject.SetActive(true);
    this.GenericBackground.gameObject.SetActive(true);

    this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
    this.UpperText.fontSize = headerFontSize;
    this.LowerText.fontSize = bodyFontSize;
    this.UpperText.color = headerColor;
    this.UpperText.text = header;
    this.LowerText.text = body;

    // The sprite is loaded only for a non-empty path. A missing resource is logged, and
    // CustomSprite keeps its previous sprite.
    if(spritePath != null && spritePath != string.Empty) {
      Sprite mySprite = Resources.Load<Sprite>(spritePath);
      if(mySprite != null) {
        this.CustomSprite.sprite2D = mySprite;
      } else {
        Debug.LogError("Invalid File Path " + spritePath);
      }
    }

    // Pixel-perfect first restores the native size. Locking the aspect ratio to width and setting
    // the width to 160 then scales the height in proportion, so a 320x200 sprite becomes 160x100.
    // Switching back to Free releases that lock for later popups.
    this.CustomSprite.MakePixelPerfect();
    this.CustomSprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
    this.CustomSprite.width = 160;
    this.CustomSprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;

    this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);

    this.PopupPanel.gameObject.SetActive(true);
          
    this.AdjustPopupSizeWithImageAndStore();

    this.PopupPanel.localScale = Vector3.zero;
    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
  }
  
  /// <summary>
  /// Like the store variant, but with an OK button and the sprite at its native size. It reuses the
  /// image-and-store layout, which also places the Store and No buttons, whether or not they are
  /// active.
  /// </summary>
  public void ShowPopupWithImage(string header, string body, string spritePath, Color headerColor, 
    int headerFontSize, int bodyFontSize,
    float time = 0.3f)
  {
    ResetPopupValues();

    this.OKButton.gameObject.SetActive(true);
    this.CustomSprite.gameObject.SetActive(true);
    
    this.UpperText.gameObject.SetActive(true);
    this.LowerText.gameObject.SetActive(true);
    this.GenericBackground.SetActive(true);
    
    this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
    this.UpperText.fontSize = headerFontSize;
    this.LowerText.fontSize = bodyFontSize;
    this.UpperText.color = headerColor;
    this.UpperText.text = header;
    this.LowerText.text = body;
    
    if(spritePath != null && spritePath != string.Empty) {
      Sprite mySprite = Resources.Load<Sprite>(spritePath);
      if(mySprite != null) {
        this.CustomSprite.sprite2D = mySprite;
      } else {
        Debug.LogError("Invalid File Path " + spritePath);
      }
    }
    
    this.CustomSprite.MakePixelPerfect();
    
    this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);
    
    this.PopupPanel.gameObject.SetActive(true);
    
    this.AdjustPopupSizeWithImageAndStore();

    this.PopupPanel.localScale = Vector3.zero;
    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
  }
  
	/// <summary>
	/// Stores the open and close callbacks, then goes on through the overload chain that ends in
	/// the SpritePos layout.
	/// </summary>
	public void ShowPopupWithImage(string spritePath, GenericPopupManager.SpritePos pos, string msg1, string msg2, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupOpen, System.Action OnPopupClosed, 
    float time = 0.3f)
	{
    this.onPopupOpen = OnPopupOpen;
    this.onPopupClosed = OnPopupClosed;
    
    this.ShowPopupWithImage(spritePath, pos, msg1, msg2, OnClickYes, OnClickNo, time);
	}
  
  /// <summary>
  /// Sets Yes/No explicitly and hides OK, Store and Upgrade, because ResetPopupValues further down
  /// the chain does not touch these Transforms.
  /// </summary>
  public void ShowPopupWithImage(string spritePath, GenericPopupManager.SpritePos pos, string msg1, string msg2, 
    System.Action OnClickYes, System.Action OnClickNo, 
    float time = 0.3f)
  {
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;

    this.YesButton.gameObject.SetActive(true);
    this.NoButton.gameObject.SetActive(true);
    this.OKButton.gameObject.SetActive(false);
    this.StoreButton.gameObject.SetActive(false);
    this.UpgradeButton.gameObject.SetActive(false);
    
    this.ShowPopupWithImage(spritePath, pos, msg1, msg2, time);
  }

  /// <summary>
  /// Loads the sprite if a path is given. It records the position that AdjustPopupSizeWithImage
  /// will switch on.
  /// </summary>
  public void ShowPopupWithImage(string spritePath, GenericPopupManager.SpritePos pos, string msg1, string msg2, 
    float time = 0.3f)
  {
    if(spritePath != null && spritePath != string.Empty) {
      Sprite mySprite = Resources.Load<Sprite>(spritePath);
      if(mySprite != null) {
        this.CustomSprite.sprite2D = mySprite;
      } else {
        Debug.LogError("Invalid File Path " + spritePath);
      }
    }
    
    this.spritePos = pos;
    this.ShowPopupWithImage(msg1, msg2, time);
  }
  
	/// <summary>
	/// Font sizes and colours are not set here, so the labels keep whatever the previous popup gave
	/// them. UpperText is switched to ResizeFreely so its size can drive the frame.
	/// </summary>
	public void ShowPopupWithImage(string msg1, string msg2, float time = 0.3f)
	{
    ResetPopupValues();
    
    this.UpperText.gameObject.SetActive(true);
    this.LowerText.gameObject.SetActive(true);
    this.CustomSprite.gameObject.SetActive(true);
    this.GenericBackground.SetActive(true);

		this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
		this.UpperText.text = msg1;
		this.LowerText.text = msg2;

    this.time = time;
    this.isShown = true;

    this.StopAllCoroutines();
    this.StartCoroutine(_ShowPopupWithImage(time));
	}

	/// <summary>
	/// The panel is activated at zero scale and laid out for spritePos, then tweened to one. The
	/// wait uses CoroutineUtil.WaitForRealSeconds for the tween time plus DEFAULT_POPUP_TIME.
	/// </summary>
	private IEnumerator _ShowPopupWithImage(float time)
	{
    this.BackgroundSprite.SetActive(true);
    this.PopupPanel.localScale = Vector3.zero;
    this.PopupPanel.gameObject.SetActive(true);
    this.AdjustPopupSizeWithImage();
    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
    yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(time + GenericPopupManager.DEFAULT_POPUP_TIME));
	}
	
	/// <summary>
	/// Header/body frame popup with OK and Store buttons. The header font is 50 and the body font
	/// is 30.
	/// </summary>
	public void ShowPopupWithStore(string header, string body, System.Action OnClickOK, System.Action OnClickStore, System.Action OnPopupClosed, Color headerColor, float time = 0.3f) {
    this.onClickOK = OnClickOK;
    this.onClickStore = OnClickStore;
    this.onPopupClosed = OnPopupClosed;

    ResetPopupValues();
    
    this.OKButton.gameObject.SetActive(true);
    this.StoreButton.gameObject.SetActive(true);
		this.UpperText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		this.GenericBackground.SetActive(true);

		this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
		this.UpperText.fontSize = 50;
		this.LowerText.fontSize = 30;
		this.UpperText.color = headerColor;
		this.UpperText.text = header;
		this.LowerText.text = body;

		this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);

    this.PopupPanel.localScale = Vector3.zero;
		this.PopupPanel.gameObject.SetActive(true);

		this.AdjustPopupSizeWithStore();

		iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
			"oncomplete", "OnPopupOpen", 
			"oncompletetarget", this.gameObject, 
			"ignoretimescale", true));
	}
  
  /// <summary>
  /// Header/body frame popup with Yes, No and Upgrade buttons in one row, laid out by
  /// AdjustPopupSizeWithUpgrade.
  /// </summary>
  public void ShowPopupWithUpgrade(string header, string body, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnClickUpgrade, System.Action OnPopupClosed,
    Color headerColor, float time = 0.3f) {

		this.onClickYes = OnClickYes;
		this.onClickNo = OnClickNo;   
		this.onClickUpgrade = OnClickUpgrade;   
    this.onPopupClosed = OnPopupClosed;
    
    ResetPopupValues();
    
    this.YesButton.gameObject.SetActive(true);
    this.NoButton.gameObject.SetActive(true);
    this.UpgradeButton.gameObject.SetActive(true);
		this.UpperText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		this.GenericBackground.SetActive(true);
    
		this.UpperText.overflowMethod = UILabel.Overflow.ResizeFreely;
		this.UpperText.fontSize = 50;
		this.LowerText.fontSize = 30;
		this.UpperText.color = headerColor;
		this.UpperText.text = header;
		this.LowerText.text = body;
    
		this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);

    this.PopupPanel.gameObject.SetActive(true);
    
    this.AdjustPopupSizeWithUpgrade();

    this.PopupPanel.localScale = Vector3.zero;
    iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject, 
      "ignoretimescale", true));
  }
	
	/// <summary>
	/// Builds the frame around the single Text label. Yes and No keep their x and only move down to
	/// the bottom edge, while OK is centred.
	/// </summary>
	private void AdjustPopupSize()
	{
		this.Center.width = this.Text.width;
		this.Center.height = this.Text.height;
		this.AdjustBorders();

		// The text sits 30 units above the panel's centre, however often the popup is shown.
		this.Text.transform.localPosition = new Vector3(0, 30f, 0);
		this.OKButton.transform.localPosition = new Vector3(0f, this.BottomCorner.transform.localPosition.y, 0);
		this.YesButton.transform.localPosition = new Vector3(this.YesButton.transform.localPosition.x, BottomCorner.transform.localPosition.y, 0);
		this.NoButton.transform.localPosition = new Vector3(this.NoButton.transform.localPosition.x, BottomCorner.transform.localPosition.y, 0);
	}
	
	/// <summary>
	/// Same layout as AdjustPopupSizeWithHeader, except OK is not positioned. Center takes the
	/// wider label's width and the sum of both heights; for example, labels of 300x60 and 400x120
	/// give 400x180.
	/// </summary>
	private void AdjustPopupSizeUnanimated()
	{
    this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
    this.Center.height = this.UpperText.height + this.LowerText.height;
    
    this.AdjustBorders();
    
    // The header sits a quarter of the top edge's height above that edge's centre;
    // TopCorner.height is an int, so the quarter rounds down. LowerText goes 20 units below the
    // header's height.
    this.UpperText.transform.localPosition = new Vector3(0, 
      this.TopCorner.transform.localPosition.y + (this.TopCorner.height / 4), 
      0);
    
    this.LowerText.transform.localPosition = new Vector3(0, 
      this.UpperText.transform.localPosition.y - (this.UpperText.height + 20), 
      0);
    
    this.YesButton.transform.localPosition = new Vector3(-65f, this.BottomCorner.transform.localPosition.y, 0);
    this.NoButton.transform.localPosition = new Vector3(65f, BottomCorner.transform.localPosition.y, 0);
	}
	
	/// <summary>
	/// For labels of 300x60 and 400x120, Center is 400x180, so AdjustBorders puts the top edge at y
	/// 110 and the bottom edge at -110. The body is placed 60 + 20 = 80 below the header, and the
	/// buttons sit on y -110, with Yes at -65 and No at 65.
	/// </summary>
	private void AdjustPopupSizeWithHeader()
	{
    this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
    this.Center.height = this.UpperText.height + this.LowerText.height;
    
    this.AdjustBorders();
    
    this.UpperText.transform.localPosition = new Vector3(0, 
      this.TopCorner.transform.localPosition.y + (this.TopCorner.height / 4), 
      0);
    
    this.LowerText.transform.localPosition = new Vector3(0, 
      this.UpperText.transform.localPosition.y - (this.UpperText.height + 20), 
      0);
    
    this.OKButton.localPosition = new Vector3(0f, BottomCorner.transform.localPosition.y, this.OKButton.localPosition.z);
    this.YesButton.transform.localPosition = new Vector3(-65f, this.BottomCorner.transform.localPosition.y, 0);
    this.NoButton.transform.localPosition = new Vector3(65f, this.BottomCorner.transform.localPosition.y, 0);
	}

	/// <summary>
	/// Stacks header, image and body, with 10 units between them, inside a frame whose height is
	/// the sum of all three. The Store, No and OK buttons are all positioned, and only the ones
	/// that are active show.
	/// </summary>
	private void AdjustPopupSizeWithImageAndStore() {
		this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
		this.Center.height = this.UpperText.height + this.LowerText.height + this.CustomSprite.height;

		this.AdjustBorders();

		this.UpperText.transform.localPosition = new Vector3(this.TopCorner.transform.localPosition.x, 
			this.TopCorner.transform.localPosition.y + (this.TopCorner.height / 4), 
      this.TopCorner.transform.localPosition.z);

		this.CustomSprite.transform.localPosition = new Vector3(0, 
			this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
			0);

		this.LowerText.transform.localPosition = new Vector3(0, 
			this.CustomSprite.transform.localPosition.y - (this.CustomSprite.height + 10), 
			0);

		this.StoreButton.localPosition = new Vector3(-65f, this.BottomCorner.transform.localPosition.y, this.StoreButton.localPosition.z);
		this.NoButton.localPosition = new Vector3(65f, this.BottomCorner.transform.localPosition.y, this.NoButton.localPosition.z);

		this.OKButton.localPosition = new Vector3(0f, BottomCorner.transform.localPosition.y, this.OKButton.localPosition.z);
	}

	/// <summary>
	/// Lays out header, body and CustomSprite according to spritePos. Center, Top and Bottom stack
	/// the three pieces vertically with 50 extra height. Left and Right widen the frame by the
	/// sprite's width and use the taller of the text stack and the sprite as the height.
	/// </summary>
	private void AdjustPopupSizeWithImage()
	{
    switch(this.spritePos) {
    case SpritePos.Center:
      this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
      this.Center.height = this.UpperText.height + this.LowerText.height + this.CustomSprite.height + 50;
      
      this.AdjustBorders();

      // Center: the header sits on the top edge, the image 20 below the header, and the body 20
      // below the image.
      this.UpperText.transform.localPosition = new Vector3(this.TopCorner.transform.localPosition.x, 
        this.TopCorner.transform.localPosition.y, 
        this.TopCorner.transform.localPosition.z);
      
      this.CustomSprite.transform.localPosition = new Vector3(0, 
        this.UpperText.transform.localPosition.y - (this.UpperText.height + 20), 
        0);
      
      this.LowerText.transform.localPosition = new Vector3(0, 
        this.CustomSprite.transform.localPosition.y - (this.CustomSprite.height + 20), 
        0);

      break;

    case SpritePos.Top:
      this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
      this.Center.height = this.UpperText.height + this.LowerText.height + this.CustomSprite.height + 50;

      this.AdjustBorders();

      // Top: the image sits on the top edge, the header sits below the image's height plus 20, and
      // the body sits 10 below the header.
      this.CustomSprite.transform.localPosition = new Vector3(this.TopCorner.transform.localPosition.x, 
        this.TopCorner.transform.localPosition.y, 
        this.TopCorner.transform.localPosition.z);

      this.UpperText.transform.localPosition = new Vector3(0, 
        this.CustomSprite.transform.localPosition.y - (this.CustomSprite.height + 20), 
        0);

      this.LowerText.transform.localPosition = new Vector3(0, 
        this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
        0);

      break;

    case SpritePos.Bottom:
      this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
      this.Center.height = this.UpperText.height + this.LowerText.height + this.CustomSprite.height + 50;

      this.AdjustBorders();

      // Bottom: the header sits 10 above the top edge, followed by the body and then the image,
      // which is 20 below the body's height.
      this.UpperText.transform.localPosition = new Vector3(this.TopCorner.transform.localPosition.x, 
        this.TopCorner.transform.localPosition.y + 10f, 
        this.TopCorner.transform.localPosition.z);

      this.LowerText.transform.localPosition = new Vector3(0, 
        this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
        0);

      this.CustomSprite.transform.localPosition = new Vector3(0, 
        this.LowerText.transform.localPosition.y - (this.LowerText.height + 20), 
        0);

      break;

    case SpritePos.Left:
      // For a 100-wide sprite with labels 300 and 200 wide, Center is 400 wide. The left edge
      // lands at -220, the sprite at -180, and the header centre at -180 + 100 + 150 = 70.
      this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width) + this.CustomSprite.width;
      this.Center.height = Mathf.Max(this.UpperText.height + this.LowerText.height, this.CustomSprite.height);

      this.AdjustBorders();

      this.CustomSprite.transform.localPosition = new Vector3(this.LeftCorner.transform.localPosition.x + 40f, 
        this.LeftCorner.transform.localPosition.y + this.CustomSprite.height / 2 + 20f,
        this.LeftCorner.transform.localPosition.z);

      // The wider label sets the text column: its half-width is added past the sprite's right
      // side. With the wider header, both labels share the header's x.
      if(this.UpperText.width > this.LowerText.width) {
        this.UpperText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x + this.CustomSprite.width + this.UpperText.width / 2, 
          this.TopCorner.transform.localPosition.y + 10f,
          this.TopCorner.transform.localPosition.z);

        this.LowerText.transform.localPosition = new Vector3(this.UpperText.transform.localPosition.x, 
          this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
          0);
      }
      else {
        // This first header placement only gives the body its y. The header is then moved to the
        // body's x and dropped back to the top edge's y, without the 10-unit lift.
        this.UpperText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x + this.CustomSprite.width + this.UpperText.width / 2, 
          this.TopCorner.transform.localPosition.y + 10f,
          this.TopCorner.transform.localPosition.z);
        
        this.LowerText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x + this.CustomSprite.width + this.LowerText.width / 2, 
          this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
          0);

        this.UpperText.transform.localPosition = new Vector3(this.LowerText.transform.localPosition.x, 
          this.TopCorner.transform.localPosition.y,
          this.TopCorner.transform.localPosition.z);
      }

      break;

    case SpritePos.Right:
      this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width) + this.CustomSprite.width;
      this.Center.height = Mathf.Max(this.UpperText.height + this.LowerText.height, this.CustomSprite.height);

      this.AdjustBorders();

      // The sprite sits 40 inside the right edge. Its y comes from LeftCorner, which AdjustBorders
      // puts at Center's y, plus 25.
      this.CustomSprite.transform.localPosition = new Vector3(this.RightCorner.transform.localPosition.x - 40f, 
        this.LeftCorner.transform.localPosition.y + 25f,
        this.LeftCorner.transform.localPosition.z);

      if(this.UpperText.width > this.LowerText.width) {
        // The text column sits to the left of the sprite: the label's half-width and the sprite's
        // width are subtracted from the sprite's x.
        this.UpperText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x - this.CustomSprite.width - this.UpperText.width / 2, 
          this.TopCorner.transform.localPosition.y,
          this.TopCorner.transform.localPosition.z);

        this.LowerText.transform.localPosition = new Vector3(this.UpperText.transform.localPosition.x, 
          this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
          0);
      }
      else {
        // The x set on this line is replaced two steps later. Only its y carries on, into the
        // body's position, after which the header takes the body's x.
        this.UpperText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x + this.CustomSprite.width + this.UpperText.width / 2, 
          this.TopCorner.transform.localPosition.y,
          this.TopCorner.transform.localPosition.z);
        
        this.LowerText.transform.localPosition = new Vector3(this.CustomSprite.transform.localPosition.x - this.CustomSprite.width - this.LowerText.width / 2, 
          this.UpperText.transform.localPosition.y - (this.UpperText.height + 10), 
          0);

        this.UpperText.transform.localPosition = new Vector3(this.LowerText.transform.localPosition.x, 
          this.TopCorner.transform.localPosition.y,
          this.TopCorner.transform.localPosition.z);
      }

      break;
    }
    
		// The same button placement runs for every SpritePos: OK is centred on the bottom edge,
		// and Yes and No keep their x.
		this.OKButton.transform.localPosition = new Vector3(0f, BottomCorner.transform.localPosition.y, 0);
		this.YesButton.transform.localPosition = new Vector3(this.YesButton.transform.localPosition.x, BottomCorner.transform.localPosition.y, 0);
		this.NoButton.transform.localPosition = new Vector3(this.NoButton.transform.localPosition.x, BottomCorner.transform.localPosition.y, 0);
	}

	/// <summary>
	/// Header/body layout with OK at -65 and Store at 65 on the bottom edge. The z values are kept
	/// from the current transforms.
	/// </summary>
	private void AdjustPopupSizeWithStore()
	{
    this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
    this.Center.height = this.UpperText.height + this.LowerText.height;
    
    this.AdjustBorders();
    
    this.UpperText.transform.localPosition = new Vector3(0, 
      this.TopCorner.transform.localPosition.y + (this.TopCorner.height / 4), 
      0);
    
    this.LowerText.transform.localPosition = new Vector3(0, 
      this.UpperText.transform.localPosition.y - (this.UpperText.height + 20), 
      0);
    
    this.OKButton.transform.localPosition = new Vector3(-65f, BottomCorner.transform.localPosition.y, OKButton.transform.localPosition.z);
    this.StoreButton.transform.localPosition = new Vector3(65f, this.BottomCorner.transform.localPosition.y, this.StoreButton.localPosition.z);
	}
  
  /// <summary>
  /// Three buttons spaced 130 apart on the bottom edge: Yes at -130, No at 0, Upgrade at 130.
  /// </summary>
  private void AdjustPopupSizeWithUpgrade()
  {
    this.Center.width = Mathf.Max(this.UpperText.width, this.LowerText.width);
    this.Center.height = this.UpperText.height + this.LowerText.height;
    
    this.AdjustBorders();
    
    this.UpperText.transform.localPosition = new Vector3(0, 
      this.TopCorner.transform.localPosition.y + (this.TopCorner.height / 4), 
      0);
    
    this.LowerText.transform.localPosition = new Vector3(0, 
      this.UpperText.transform.localPosition.y - (this.UpperText.height + 20), 
      0);
    
    this.YesButton.transform.localPosition = new Vector3(-130f, BottomCorner.transform.localPosition.y, 0);
    this.NoButton.transform.localPosition = new Vector3(0, this.BottomCorner.transform.localPosition.y, 0);
    this.UpgradeButton.localPosition = new Vector3(130f, this.BottomCorner.transform.localPosition.y, 0);
  }
  
  /// <summary>
  /// Stretches the top and bottom edges to Center's width and the side edges to its height. Each
  /// piece is placed 20 units beyond Center's half-size. For a 400x201 Center, integer division
  /// gives 100, so the top is at y 120, the bottom at -120, the sides at x ±220, and the corners at
  /// (±220, ±120).
  /// </summary>
  private void AdjustBorders() {
    this.TopCorner.width = this.Center.width;
    this.BottomCorner.width = this.Center.width;
    this.LeftCorner.height = this.Center.height;
    this.RightCorner.height = this.Center.height;
    
    this.TopCorner.transform.localPosition = new Vector3(this.Center.transform.localPosition.x, 
      this.Center.height / 2 + 20,
      0f);
    
    this.BottomCorner.transform.localPosition = new Vector3(this.Center.transform.localPosition.x, 
      -(this.Center.height / 2 + 20),
      0f);
    
    this.LeftCorner.transform.localPosition = new Vector3(-(this.Center.width / 2 + 20), 
      this.Center.transform.localPosition.y,
      0f);
    
    this.RightCorner.transform.localPosition = new Vector3(this.Center.width / 2 + 20, 
      this.Center.transform.localPosition.y,
      0f);
    
    this.TopLeftCorner.transform.localPosition = new Vector3(-(this.TopCorner.width / 2 + 20), 
      this.TopCorner.transform.localPosition.y,
      0f);
    
    this.TopRightCorner.transform.localPosition = new Vector3(this.TopCorner.width / 2 + 20, 
      this.TopCorner.transform.localPosition.y,
      0f);
    
    this.BottomLeftCorner.transform.localPosition = new Vector3(-(this.BottomCorner.width / 2 + 20), 
      this.BottomCorner.transform.localPosition.y,
      0f);
    
    this.BottomRightCorner.transform.localPosition = new Vector3(this.BottomCorner.width / 2 + 20, 
      this.BottomCorner.transform.localPosition.y,
      0f);
  }

	/// <summary>
	/// Closes through a tween to POPUP_BASE_SCALE over the last stored time. isShown stays true
	/// until the tween ends and iTween sends OnPopupClosed.
	/// </summary>
	public void HidePopup()
	{  
		iTween.ScaleTo(this.PopupPanel.gameObject, iTween.Hash("scale", POPUP_BASE_SCALE, "time", time, 
			"oncomplete", "OnPopupClosed", 
			"oncompletetarget", this.gameObject,
			"ignoretimescale", true));
	}
  
  /// <summary>
  /// Closes at once with no tween. The close callback runs before its slot is cleared.
  /// </summary>
  public void HidePopupUnanimated()
  {
    this.isShown = false;
    this.BackgroundSprite.SetActive(false);

    this.PopupPanel.gameObject.SetActive(false);
    
    if(this.onPopupClosed != null) {
      this.onPopupClosed();
      this.onPopupClosed = null;
    }
  }

  /// <summary>
  /// iTween calls this by name when an opening tween completes. The open callback fires at most
  /// once per assignment.
  /// </summary>
  public void OnPopupOpen()
  {  
    if(this.onPopupOpen != null) {
      this.onPopupOpen();
      this.onPopupOpen = null;
    }
  }
  
  /// <summary>
  /// The close callback is cleared before it runs, so it fires once and may show the next popup.
  /// </summary>
  public void OnPopupClosed()
  {  
    // Deactivating the panel and clearing isShown happen before the callback runs, so the callback
    // sees the popup as closed.
    this.isShown = false;
    this.BackgroundSprite.SetActive(false);

    this.PopupPanel.gameObject.SetActive(false);
    
    if(this.onPopupClosed != null) {
      System.Action onClosed = this.onPopupClosed;
      this.onPopupClosed = null;
      onClosed();
    }
  }

  /// <summary>
  /// With a callback stored, the callback runs and the popup stays open unless the callback closes
  /// it. With no callback, OK simply closes the popup.
  /// </summary>
  public void OnClickOK()
  {
    AudioManager.instance.play_sfx("Audio/SFX/Button1");

    if(this.onClickOK != null) {
      this.onClickOK();
      this.onClickOK = null;
    }
    else {
      this.HidePopup();
    }
  }

  /// <summary>
  /// Same rule as OnClickOK, for the Yes slot. Fixed-layout popups use this slot for their yes/no
  /// group, and ShowInsufficientCashPopup uses it for STORE.
  /// </summary>
  public void OnClickYes()
  {
    AudioManager.instance.play_sfx("Audio/SFX/Button1");
    
    if(this.onClickYes != null) {
      this.onClickYes();
      this.onClickYes = null;
    }
    else {
      this.HidePopup();
    }
  }

  /// <summary>
  /// Same rule for the No slot. A popup that sets no No callback gets whichever one an earlier
  /// popup left, or a plain close when none remains.
  /// </summary>
  public void OnClickNo()
  {
    AudioManager.instance.play_sfx("Audio/SFX/Button1");
    
    if(this.onClickNo != null) {
      this.onClickNo();
      this.onClickNo = null;
    }
    else {
      this.HidePopup();
    }
  }
  
  /// <summary>
  /// Same rule for the Store slot, which is set only by the frame-style store popups.
  /// </summary>
  public void OnClickStore() {
    AudioManager.instance.play_sfx("Audio/SFX/Button1");
    
    if(this.onClickStore != null) {
      this.onClickStore();
      this.onClickStore = null;
    }
    else {
      this.HidePopup();
    }
  }
  
  /// <summary>
  /// Same rule for the Upgrade slot, used by ShowPopupWithUpgrade and ShowRecommendedStatPopup.
  /// </summary>
  public void OnClickUpgrade()
  {
    AudioManager.instance.play_sfx("Audio/SFX/Button1");
    
    if(this.onClickUpgrade != null) {
      this.onClickUpgrade();
      this.onClickUpgrade = null;
    }
    else {
      this.HidePopup();
    }
  }
  
  /// <summary>
  /// Stops running show coroutines and hides the button groups, the three labels and both
  /// backgrounds. It leaves the stored callbacks, the individual Transform buttons, Text,
  /// CustomSprite and label overflow settings as they were.
  /// </summary>
  private void ResetPopupValues()
  {
    this.StopAllCoroutines();
    
    this.okButton.SetActive(false);
    this.yesNoButton.SetActive(false);
    this.yesNoUpgradeButton.SetActive(false);
    this.UpperText.gameObject.SetActive(false);
    this.LowerText.gameObject.SetActive(false);
    this.HeaderText.gameObject.SetActive(false);
    this.GenericBackground.SetActive(false);
    this.NewPopupBackground.gameObject.SetActive(false);
  }

  /// <summary>
  /// The fixed-layout popups from here on share one pattern: reset, fill LowerText and sometimes
  /// other labels, pick a button group and a background, set fixed label positions, then animate.
  /// This one has only an OK button and sets no OK callback.
  /// </summary>
  public void ShowInvalidNamePopup(string lower, float time = 0.1f) {
    this.ResetPopupValues();
    
    this.LowerText.text = lower;
    
    this.LowerText.fontSize = 38;
    this.LowerText.color = Color.white;
    
    this.LowerText.gameObject.SetActive(true);
    this.okButton.SetActive(true);
    
    this.NewPopupBackground.gameObject.SetActive(true);
    this.NewPopupBackground.sprite2D = this.bgErrorInvalidName;
    
    this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);
    
    this.AnimatePopup(time);
  }

	public void ShowDailyRewardClaimPopup(string header, string upper, string lower, float time = 0.1f) {
		this.ResetPopupValues();

		// ShrinkContent inside a fixed 526x56 box scales long text down to fit instead of growing
		// the label. The setting stays until a frame-style popup sets ResizeFreely again.
		this.UpperText.overflowMethod = UILabel.Overflow.ShrinkContent;
		this.UpperText.width = 526;
		this.UpperText.height = 56;

		this.HeaderText.text = header;
		this.HeaderText.fontSize = 52;
		this.HeaderText.color = new Color32(238, 127, 42, 255);

		this.UpperText.text = upper;
		this.UpperText.fontSize = 44;
		this.UpperText.color = Color.white;

		this.LowerText.text = lower;
		this.LowerText.fontSize = 36;
		this.LowerText.color = Color.white;

		this.HeaderText.gameObject.SetActive(true);
		this.UpperText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);

		this.okButton.SetActive(true);

		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgDailyRewardClaim;

		// These label positions are fixed offsets tied to the background image, not values
		// computed from text sizes.
		this.HeaderText.transform.localPosition = new Vector3(40f, 122f, 0f);
		this.UpperText.transform.localPosition = new Vector3(0f, 44f, 0f);
		this.LowerText.transform.localPosition = new Vector3(0f, -4f, 0f);

		this.AnimatePopup(time);
	}

	/// <summary>
	/// Success and failure differ only in their background sprite; both put the body 50 above
	/// centre and use an OK button.
	/// </summary>
	public void ShowExtortionPopup(string lower, float time = 0.1f) {
		this.ResetPopupValues();

		this.LowerText.text = lower;

		this.LowerText.fontSize = 40;
		this.LowerText.color = Color.white;

		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);

		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgExtortionSuccess;

		this.LowerText.transform.localPosition = new Vector3(0f, 50f, 0f);

		this.AnimatePopup(time);
	}

	public void ShowExtortionFailedPopup(string lower, float time = 0.1f) {
		this.ResetPopupValues();

		this.LowerText.text = lower;

		this.LowerText.fontSize = 40;
		this.LowerText.color = Color.white;

		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);

		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgExtortionFailed;

		this.LowerText.transform.localPosition = new Vector3(0f, 50f, 0f);

		this.AnimatePopup(time);
	}

	/// <summary>
	/// Animation is inline here instead of through AnimatePopup, so the panel grows from zero
	/// rather than settling from POPUP_BASE_SCALE.
	/// </summary>
	public void ShowExtortionTutorialPopup(string lower, float time = 0.1f) {
		this.ResetPopupValues();

		this.LowerText.text = lower;

		this.LowerText.fontSize = 40;
		this.LowerText.color = Color.white;

		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);

		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgExtortionTutorial;

		this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);

		this.time = time;
		this.isShown = true;
		this.BackgroundSprite.SetActive(true);

		this.PopupPanel.localScale = Vector3.zero;
		this.PopupPanel.gameObject.SetActive(true);

		iTween.ScaleTo(PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
			"oncomplete", "OnPopupOpen", 
			"oncompletetarget", this.gameObject, 
			"ignoretimescale", true));
	}
  
	/// <summary>
	/// Only the Yes slot is set. CANCEL therefore runs any onClickNo left by an earlier popup, or
	/// closes the popup when none is stored.
	/// </summary>
	public void ShowGamblePopup(string lower, System.Action OnClickYes, System.Action OnPopupClosed, float time = 0.1f) {
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onPopupClosed = OnPopupClosed;
    
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 36;
		this.LowerText.color = Color.white;
    
		this.yesNoButtonYesLabel.text = "GAMBLE";
		this.yesNoButtonNoLabel.text = "CANCEL";

		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);

		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgGamble;
		
		this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);
		
		this.AnimatePopup(time);
  }
  
	/// <summary>
	/// BUY maps to the Yes slot and DECLINE to the No slot. Each runs its callback, or closes the
	/// popup when its slot is empty.
	/// </summary>
	public void ShowPromotionPopup(string lower, System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, float time = 0.1f) {
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;
    
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 42;
		this.LowerText.color = Color.white;
		
		this.yesNoButtonYesLabel.text = "BUY";
		this.yesNoButtonNoLabel.text = "DECLINE";
		
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgPromotionGoldSale;
		
		this.LowerText.transform.localPosition = new Vector3(0f, 42f, 0f);
		
		this.AnimatePopup(time);
  }
	
	/// <summary>
	/// Uses the three-button group. YES, NO and UPGRADE map to the Yes, No and Upgrade slots.
	/// </summary>
	public void ShowRecommendedStatPopup(string lower, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnClickUpgrade, 
    System.Action OnPopupClosed, float time = 0.1f) {

    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onClickUpgrade = OnClickUpgrade;
    this.onPopupClosed = OnPopupClosed;
		
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 34;
		this.LowerText.color = Color.white;
		
		this.yesNoUpgradeButtonYesLabel.text = "YES";
		this.yesNoUpgradeButtonNoLabel.text = "NO";
		this.yesNoUpgradeButtonUpgradeLabel.text = "UPGRADE";
		
		this.LowerText.gameObject.SetActive(true);
		this.yesNoUpgradeButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgRecommendedStat;
		
		this.LowerText.transform.localPosition = new Vector3(0f, 37f, 0f);
		
		this.AnimatePopup(time);
	}
	
	/// <summary>
	/// OK-only popup with a large 60-point body placed 30 above centre.
	/// </summary>
	public void ShowNewDistrictPopup(string lower, float time = 0.1f) {
    this.ResetPopupValues();
    
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 60;
		this.LowerText.color = Color.white;
		
		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgNewDistrict;
		
		this.LowerText.transform.localPosition = new Vector3(0f, 30f, 0f);
		
		this.AnimatePopup(time);
	}
	
	/// <summary>
	/// Shown at full scale with no tween and without setting time. No OnPopupOpen fires, and a
	/// later HidePopup reuses the last stored duration.
	/// </summary>
	public void ShowExitInGamePopup(string lower, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed) {

    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;
		
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 34;
		this.LowerText.color = Color.white;
		
		this.yesNoButtonYesLabel.text = "EXIT";
		this.yesNoButtonNoLabel.text = "RETURN";
		
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.gameObject.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgConfirmExit;
		
    this.LowerText.transform.localPosition = new Vector3(0f, 37f, 0f);

		this.isShown = true;
		this.BackgroundSprite.SetActive(true);
		
    this.PopupPanel.localScale = Vector3.one;
    this.PopupPanel.gameObject.SetActive(true);
  }
	
	/// <summary>
	/// ResetPopupValues runs, and stops any coroutine, before this coroutine starts, so it is not
	/// stopped by its own reset. Any show call made before it reaches AnimatePopup stops it, along
	/// with its callback setup.
	/// </summary>
	public void ShowInsufficientCashPopup(string lower, 
    System.Action OnClickOK, System.Action OnClickStore, System.Action OnPopupClosed,
    float time = 0.1f) {
    
    this.ResetPopupValues();
    
    this.time = time;
    this.StartCoroutine(this.ShowInsufficientCashPopupCoroutine(lower, OnClickOK, OnClickStore, OnPopupClosed));
  }
  
  private IEnumerator ShowInsufficientCashPopupCoroutine(string lower, 
    System.Action OnClickOK, System.Action OnClickStore, System.Action OnPopupClosed) {
    // Waits one end of frame before filling the popup, and a second before animating.
    yield return new WaitForEndOfFrame();
    
    // The yes/no group is relabelled STORE and OK. The OK callback therefore goes in the No slot,
    // and the Store callback goes in the Yes slot.
    this.onClickNo = OnClickOK;
    this.onClickYes = OnClickStore;
    this.onPopupClosed = OnPopupClosed;
		
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 38;
		this.LowerText.color = Color.white;
		
		this.yesNoButtonYesLabel.text = "STORE";
		this.yesNoButtonNoLabel.text = "OK";
		
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgInsufficientCash;
		
    this.LowerText.transform.localPosition = new Vector3(0f, 30f, 0f);

		yield return new WaitForEndOfFrame();
		
		this.AnimatePopup(time);
  }
	
	/// <summary>
	/// SELL/CANCEL popup over the delete-troop background. Yes and No get their own callbacks, and
	/// a close callback is stored.
	/// </summary>
	public void ShowConfirmDeleteTroopPopup(string lower, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed,
    float time = 0.1f) {
    
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;
		
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 38;
		this.LowerText.color = Color.white;
		
		this.yesNoButtonYesLabel.text = "SELL";
		this.yesNoButtonNoLabel.text = "CANCEL";
		
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgWarningDeleteTroop;
		
    this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);
		
		this.AnimatePopup(time);
  }
  
	/// <summary>
	/// OK-only popup with two white labels at fixed offsets, the upper 46 above centre and the
	/// lower 8 below it.
	/// </summary>
	public void ShowNewTroopRecruitedPopup(string upper, string lower, float time = 0.1f) {
    this.ResetPopupValues();
    
    this.UpperText.text = upper;
		this.UpperText.fontSize = 46;
		this.UpperText.color = Color.white;
		
		this.LowerText.text = lower;
		this.LowerText.fontSize = 42;
		this.LowerText.color = Color.white;
		
    this.UpperText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		
		this.okButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgNewTroopRecruited;
		
    this.UpperText.transform.localPosition = new Vector3(0f, 46f, 0f);
    this.LowerText.transform.localPosition = new Vector3(0f, -8f, 0f);
		
		this.AnimatePopup(time);
  }
  
	public void ShowNoAvailableSlotPopup(string lower, float time = 0.1f) {
    this.ResetPopupValues();
    
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 38;
		this.LowerText.color = Color.white;
		
		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgNoAvailableSlot;
		
    this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);

		this.AnimatePopup(time);
  }
	
	/// <summary>
	/// Uses the same background and labels as ShowConfirmDeleteTroopPopup, but stores only the Yes
	/// callback. CANCEL falls through to any leftover No callback, or to HidePopup.
	/// </summary>
	public void ShowConfirmSellTroop(string lower, System.Action OnClickYes, float time = 0.1f) {
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    
		this.LowerText.text = lower;
		
		this.LowerText.fontSize = 38;
		this.LowerText.color = Color.white;
		
    this.yesNoButtonYesLabel.text = "SELL";
    this.yesNoButtonNoLabel.text = "CANCEL";

		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgWarningDeleteTroop;
		
    this.LowerText.transform.localPosition = new Vector3(0f, 40f, 0f);
		
		this.AnimatePopup(time);
	}
	
	/// <summary>
	/// Header, upper and lower labels over the generic background. WATCH ADS maps to Yes and RETRY
	/// to No.
	/// </summary>
	public void ShowConfirmWatchAdsPopup(string header, string upper, string lower,
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, float time = 0.1f) {
		
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;
    
		this.HeaderText.text = header;
		this.HeaderText.fontSize = 52;
		this.HeaderText.color = Color.red;
		
		this.UpperText.text = upper;
		this.UpperText.fontSize = 44;
		this.UpperText.color = Color.white;
    
		this.LowerText.text = lower;
		this.LowerText.fontSize = 36;
		this.LowerText.color = Color.white;
		
    this.yesNoButtonYesLabel.text = "WATCH ADS";
    this.yesNoButtonNoLabel.text = "RETRY";

    this.HeaderText.gameObject.SetActive(true);
    this.UpperText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgGeneric;
		
    this.HeaderText.transform.localPosition = new Vector3(0f, 122f, 0f);
    this.UpperText.transform.localPosition = new Vector3(0f, 44f, 0f);
    this.LowerText.transform.localPosition = new Vector3(0f, -4f, 0f);

		this.AnimatePopup(time);
	}
  
	/// <summary>
	/// Stores the OK callback before going to the overload below; the reset there leaves it in
	/// place.
	/// </summary>
	public void ShowGenericOKPopup(string header, string lower, Color headerColor, System.Action OnClickOK, float time = 0.1f) {
    this.onClickOK = OnClickOK;
    
    this.ShowGenericOKPopup(header, lower, headerColor, time);
	}
	
	/// <summary>
	/// OK-only popup with a coloured header and a body 30 above centre over the generic background.
	/// </summary>
	public void ShowGenericOKPopup(string header, string lower, Color headerColor, float time = 0.1f) {
    this.ResetPopupValues();
    
		this.HeaderText.text = header;
		this.HeaderText.fontSize = 52;
		this.HeaderText.color = headerColor;
    
		this.LowerText.text = lower;
		this.LowerText.fontSize = 36;
		this.LowerText.color = Color.white;
		
    this.HeaderText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		this.okButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgGeneric;
		
    this.HeaderText.transform.localPosition = new Vector3(0f, 122f, 0f);
    this.LowerText.transform.localPosition = new Vector3(0f, 30f, 0f);

		this.AnimatePopup(time);
	}
	
	/// <summary>
	/// YES/NO popup with a red header over the generic background; the header sits 122 and the body
	/// 30 above centre.
	/// </summary>
	public void ShowGenericYesNoPopup(string header, string lower, 
    System.Action OnClickYes, System.Action OnClickNo, System.Action OnPopupClosed, float time = 0.1f) {
		
    this.ResetPopupValues();
    
    this.onClickYes = OnClickYes;
    this.onClickNo = OnClickNo;
    this.onPopupClosed = OnPopupClosed;
    
		this.HeaderText.text = header;
		this.HeaderText.fontSize = 52;
		this.HeaderText.color = Color.red;
        
		this.LowerText.text = lower;
		this.LowerText.fontSize = 36;
		this.LowerText.color = Color.white;
		
    this.yesNoButtonYesLabel.text = "YES";
    this.yesNoButtonNoLabel.text = "NO";

    this.HeaderText.gameObject.SetActive(true);
		this.LowerText.gameObject.SetActive(true);
		this.yesNoButton.SetActive(true);
		
		this.NewPopupBackground.gameObject.SetActive(true);
		this.NewPopupBackground.sprite2D = this.bgGeneric;
		
    this.HeaderText.transform.localPosition = new Vector3(0f, 122f, 0f);
		this.LowerText.transform.localPosition = new Vector3(0f, 30f, 0f);

		this.AnimatePopup(time);
	}
	
  /// <summary>
  /// Records time for HidePopup, marks the popup shown, and tweens from POPUP_BASE_SCALE to one.
  /// When the tween completes, iTween sends OnPopupOpen.
  /// </summary>
  private void AnimatePopup(float time) {
    this.time = time;
    this.isShown = true;
    this.BackgroundSprite.SetActive(true);
    
    this.PopupPanel.localScale = GenericPopupManager.POPUP_BASE_SCALE;
    this.PopupPanel.gameObject.SetActive(true);
    
    iTween.ScaleTo(this.PopupPanel.gameObject, iTween.Hash("scale", Vector3.one, "time", time, 
      "oncomplete", "OnPopupOpen", 
      "oncompletetarget", this.gameObject,
      "ignoretimescale", true));
  }
  
  /// <summary>
  /// Selects which branch of AdjustPopupSizeWithImage places the image relative to the header and
  /// body.
  /// </summary>
  public enum SpritePos {
    Center,
    Top,
    Bottom,
    Left,
    Right
  }
}
