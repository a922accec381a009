using UnityEngine;

public sealed class ZalnotiaAds : ScreenBase
{
	public UISprite spFaderPanel;
	
	public GameObject	goFaderPanel;
	public GameObject	goArtPanel;
	
	public UITexture	txArtwork;
	public GameObject	goLogo;
	public UITexture	txSprite;
	public UILabel lbVersion;
	public UILabel lbMessage;
	
	public GameObject[] goBanner;

	float fTimer;
	float fOverrideTimer;
	
	bool	bFadeIn;
	bool	bFadeOut;
	// Use this for initialization
	void Start ()
	{
		goFaderPanel.SetActive(false);
		goArtPanel.SetActive(false);
		lbVersion.text = string.Empty;
	}
	
	public void FadeIn()
	{
		// The fade out switches the splash off; showing it again (back at the title) switches it on.
		gameObject.SetActive(true);
		goFaderPanel.SetActive(true);
		goArtPanel.SetActive(true);

		// Both fades last one second, because fTimer counts down from 1 to 0 and drives the alpha.
		fTimer = 1.0f;
		
		bFadeIn = true;
		bFadeOut = false;
		
		// Auto-dismisses after 12 seconds if the user never taps.
		fOverrideTimer = 12;

		spFaderPanel.alpha = 1.0f;
		
		// Fade from black only (no alpha) VERY FInICKY, CHANGE WITH CAUTION
		UIController.GetInstance().goFadeScrim.GetComponent<UISprite>().alpha = 0.0f;
	}
	public void FadeOut()
	{
		fTimer = 1.0f;
		
		bFadeIn = false;
		bFadeOut = true;
		
		// set this to zero and force a timeout
		fOverrideTimer = 0;
	}

	public bool ShowPromo(bool bShowBackgroundOnly = false)
	{
		bool bReturn = false;
		int i;
		
		txSprite.gameObject.SetActive(false);	// Start with the promo sprite off, show only if present.
		goLogo.SetActive(false);
		
		// Assumes goBanner holds at least 5 entries.
		for(i=0; i<5; i++)
		{
			goBanner[i].SetActive(false);
		}
		
		// Request artwork data
		scParse parse = GameObject.Find("/Social").GetComponent<scParse>();
		byte[] bytes = parse.ParseGetPromoImage();
		
		// Payloads of 10 bytes or fewer are treated as having no image, and the default localized
		// banners are shown instead.
		if(10 < bytes.Length)
		{
			goFaderPanel.SetActive(true);
			goArtPanel.SetActive(true);
			goLogo.SetActive(true);
			
			txArtwork.mainTexture = null;
			
			// Make texture
			Texture2D newTex =  new Texture2D(2, 2, TextureFormat.RGB24, false, false);
			newTex.LoadImage(bytes);
			
			// Load data into sprite
			txArtwork.mainTexture = newTex;
			
			if(!bShowBackgroundOnly)
			{
				// Load Sprite if any
				string promoMessage = PlayerPrefs.GetString("promsg");
				string spriteName = PlayerPrefs.GetString("prospr");
				int iX = PlayerPrefs.GetInt("prospx");
				int iY = PlayerPrefs.GetInt("prospy");
				
				// Do we use the sprite for the advert or the text banner
				if(string.Empty != spriteName)		// Use the sprite image for the advert
				{
					txSprite.mainTexture = (Texture2D) Resources.Load("DE_Default/Tutorial/UD/" + spriteName, typeof (Texture2D));
					
					if(null != txSprite.mainTexture)
					{
						txSprite.gameObject.SetActive(true);
						txSprite.transform.localPosition = new Vector3(iX, iY, 0);
						
						// Reduce width of message
						lbMessage.width -= 384;
						if(0 > iX)
						{
							// On right hand side
							lbMessage.transform.localPosition = new Vector3(192, 0, 0);
						}
						else
						{
							// On left
							lbMessage.transform.localPosition = new Vector3(-192, 0, 0);
						}
					}
					
					lbMessage.text = promoMessage;
				}
				else							// Use the default banner image with advert message
				{
					// Add next slide string if there is one.
					string[] slides = promoMessage.Split('|');
					
					if(0 < slides.Length)
					{
						for(i=0; i<slides.Length && i<goBanner.Length; i++)
						{
							// Banner message
							goBanner[i].SetActive(true);
							goBanner[i].transform.FindChild("lbText").GetComponent<UILabel>().text = slides[i];
						}
					}
					else
					{
						// Point at banner
						goBanner[0].SetActive(true);
						goBanner[0].transform.FindChild("lbText").GetComponent<UILabel>().text = promoMessage;
					}
				}
			}
			
			txArtwork.alpha = 1.0f;
			
			FadeIn();
			
			bReturn = true;
		}
		else	// No image show default
		{
			goFaderPanel.SetActive(true);
			goArtPanel.SetActive(true);
			goLogo.SetActive(true);

			for(i=0; i<5; i++)
			{
				goBanner[i].SetActive(true);
				goBanner[i].transform.FindChild("lbText").GetComponent<UILabel>().text = Localization.Get("STR_ADVERT_B"+(i+1));
			}

			txArtwork.alpha = 1.0f;
			
			FadeIn();
			
			bReturn = true;
		}

		return bReturn;
	}
	
	void OnUserClick()
	{
		// Taps are ignored while either fade is running.
		if(!bFadeIn && !bFadeOut)
		{
			FadeOut();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(bFadeIn)
		{
			spFaderPanel.alpha = fTimer;
			fTimer -= Time.deltaTime;
			
			if(0.0f >= fTimer)
			{
				bFadeIn = false;
				spFaderPanel.alpha = 0.0f;
			}
		}
		else if(bFadeOut)
		{
			// Alpha rises from 0 toward 1 as fTimer counts down.
			spFaderPanel.alpha = 1.0f - fTimer;
			fTimer -= Time.deltaTime;
			
			if(0.0f >= fTimer)
			{
				// The title screen is told the advert is done, and is found by its clone name
				// under the same parent.
				base.transform.parent.FindChild("Title Screen(Clone)").GetComponent<ScreenTitle>().OnAdvertDone();
				
				bFadeOut = false;
				goFaderPanel.SetActive(false);
				goArtPanel.SetActive(false);
				
				if(txSprite.mainTexture != null)
				{
					Resources.UnloadAsset(txSprite.mainTexture);
					txSprite.mainTexture = null;
				}
				
				// Done with artwork
				txArtwork.mainTexture = null;

				gameObject.SetActive(false);
			}
		}
		else
		{
			// Allow to return to main menu
			if(InputCtrl.GetButtonDown("OK"))
			{
				// consume
				InputCtrl.Consume("OK");
				
				FadeOut();
			}
		}
		
		// This countdown runs whatever the fade state is.
		if(0 < fOverrideTimer)
		{
			fOverrideTimer -= Time.deltaTime;
			if(0 >= fOverrideTimer)
			{
				FadeOut();
			}
		}
	}
}
