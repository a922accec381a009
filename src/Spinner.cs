/*
 * Runs a prize wheel that can be spun once per interval. Start uses a saved timestamp to decide
 * whether a spin is allowed, remaps the eight wheel segments to the powerups that are available,
 * and sets up touch or joystick controls. A drag (ActionDragEnd), a held and released OK button
 * (CheckJoypadInput) or ActionSpin gives the wheel a starting speed and sets iSpinState to 1.
 * Update then steps a state machine that slows the wheel, nudges it onto a segment centre and
 * calls ShowReward. ShowReward grants the item and saves the new spin timestamp, and ActionBack
 * ignores back input while the wheel is moving.
 */
using UnityEngine;

public sealed class Spinner : ScreenBase
{
	public Transform trWheel;
	public Transform trTicker;
	public UILabel lbPrompt;
	public GameObject goHand;
	public scSimpleDrag scDrag;
	public GameObject goPressure;
	public UISprite spPressureRail;
	public UISprite spPressureLevel;
	public GameObject goRewardBox;
	public UILabel lbReward;
	public UITexture txReward;
	public GameObject goRewardEffect;
	public GameObject goPlayButton;
	public JoystickNav navBack;
	public GameObject goNextSpin;
	public UILabel lbNextSpinTime;
	public GameObject goFullScreenBackBtn;	
	public AnimationCurve TickerCurve;	//how the spin slows down

	//special rewards
	public GameObject goDyna;
	public GameObject goDynaScore;
	public GameObject goDynaSpy;
	public GameObject goDynaScoreFrz;
	public GameObject goDynaScoreSpy;
	public GameObject goDynaScoreSpyFrz;

	public AudioSource auTicker;
	public AudioSource auKaboom;

	/// <summary>
	/// Wheel yaw in degrees, accumulated without wrapping; Start replaces this initial value with
	/// 112.
	/// </summary>
	float fWheelRot		= 157.5f;

	float fWheelSpeed;
	float fDragStart;
	float fDragEnd;
	float fDragTimeStart;

	/// <summary>
	/// Spin phase: 0 idle, 1 free spin, 2 backing onto a segment, 3 pushing forward onto a segment,
	/// 4 settling, 5 award pending, 6 finished. Input checks use a value below 1 to mean no spin
	/// has started.
	/// </summary>
	int iSpinState;
	/// <summary>
	/// Cleared in Start when the saved spin is still within the interval, and in ShowReward after a
	/// win; Update handles input and spin phases only while it is true.
	/// </summary>
	bool bCanPlay		= true;
	bool bAllowClick;
	float fClickTimer;

	AudioSource auPlayer;

	/// <summary>
	/// The three arrays are parallel and indexed by wheel segment 0 to 7, each segment covering 45
	/// degrees of wheel yaw. sRewardTelem also selects what ShowReward grants, so remapping it
	/// changes the actual reward, not just the picture and text.
	/// </summary>
	string[] sRewardFile	= {"chest", "power-up_freeze", "store_item_goldbar_medium", "power-up_freefloat",
												"chest_med", "power-up_x2", "store_item_goldbar_small", "power-up_dynamite"};

	string[] sRewardList	= {"STR_TREASURECHESTS", "STR_POWERUP1", "STR_CURRENCY", "STR_POWERUP4",
												"STR_TREASURECHESTS", "STR_POWERUP2", "STR_CURRENCY", "STR_POWERUP3"};
	string[] sRewardTelem	= {"chest", "freeze", "goldbar_lg", "spyglass", "chest_lg", "scorex2", "goldbar", "dynamite"};

	/// <summary>
	/// Time the next spin becomes available: the saved last-spin time plus iSpinInterval hours.
	/// </summary>
	System.DateTime dtNextSpin;
	int iSpinInterval;

	public Material[] mtHackMaterial;
	public Shader shHackShader;

	float fWaitForInputTimer = 0.5f;		// gets overriden in Start()

	float fStickMag;
	bool bStickDir	= true;	//true = down, false = up
	bool bStickDown;
	float fStickTime;

	/// <summary>
	/// Set once state 2 snaps the ticker to zero, so that state 4 stops re-animating it.
	/// </summary>
	bool bLockTicker;

	void Start()
	{
		fWheelRot	= 112f;

		goHand.SetActive(true);
		auPlayer	= GetComponent<AudioSource>();
		bCanPlay	= true;
		// The play button starts invisible and fades in over the last half second of this
		// one-second delay; see Update.
		fWaitForInputTimer	= 1f;
		goPlayButton.GetComponent<UISprite>().alpha	= 0f;

		UISprite spFadeScrim	= UIController.GetInstance().goFadeScrim.GetComponent<UISprite>();
		// Stretch this screen to the fade scrim's size so it covers the same area.
		GetComponent<UIWidget>().width	= spFadeScrim.width;
		GetComponent<UIWidget>().height	= spFadeScrim.height;

		//check timer
		iSpinInterval	= scVars.spin_interval;
		// SPI holds the last spin time as DateTime.ToBinary text, written by ShowReward. Example:
		// with an interval of 24, a last spin at 10:00 yesterday and the time now 09:00, now is
		// before 10:00 today, so the spin is locked and the countdown targets 10:00 today.
		if(PlayerPrefs.HasKey("SPI"))
		{
			long temp	= System.Convert.ToInt64(PlayerPrefs.GetString("SPI"));
			dtNextSpin	= System.DateTime.FromBinary(temp);

			if(System.DateTime.Now <= dtNextSpin.AddHours(iSpinInterval))
			{
				bCanPlay	= false;
			}

			dtNextSpin	= dtNextSpin.AddHours(iSpinInterval);					//start counting down after game expires
		}


		if(bCanPlay)	//display message
		{
			lbPrompt.text	= Localization.Get("STR_SPIN_PROMPT");
			goNextSpin.SetActive(false);
			lbNextSpinTime.gameObject.SetActive(false);
			goPlayButton.SetActive(false);
			goPressure.SetActive(false);

			// With a joystick, the play button and pressure bar replace the drag hand, and focus
			// starts on the play button instead of back.
			if(InputCtrl.IsJoystickConnected())
			{
				goPlayButton.SetActive(true);
				goPlayButton.GetComponent<JoystickNav>().Activate();
				goPlayButton.GetComponent<JoystickNav>().StartHere	= true;
				navBack.Deactivate();
				navBack.StartHere	= false;
				goPressure.SetActive(true);
				goHand.SetActive(false);
				lbPrompt.text	= Localization.Get("STR_SPIN_PROMPT_STICK");
			}
		}
		else	//have you played it?
		{
			goHand.SetActive(false);
			goPressure.SetActive(false);
			goPlayButton.SetActive(false);

			goNextSpin.SetActive(true);
			lbNextSpinTime.gameObject.SetActive(true);
			lbPrompt.text	= string.Format(Localization.Get("STR_SPIN_PROMPT_TRY"), iSpinInterval);
			navBack.Activate();
		}

		//check to see what powerups are activated
		PowerUpManager mp			= GameController.GetInstance().GetPowerUpManager();
		bool isDynaAvailable		= mp.CheckAvailable(TileId.Dynamite);
		bool isFreezeAvailable		= mp.CheckAvailable(TileId.StopTime);
		bool isXAvailable			= mp.CheckAvailable(TileId.Score2x);
		bool isSpyglassAvailable	= mp.CheckAvailable(TileId.FreeFloat);
		// Slots 1, 3 and 5 hold freeze, spyglass and score x2, and slot 7 holds dynamite. Each
		// branch copies an available reward over the unavailable ones in all three arrays and
		// shows the wheel-face object for that combination.
		if( isDynaAvailable && !isFreezeAvailable && !isXAvailable && !isSpyglassAvailable)	//dyna only
		{
			//replace everything with dyna
			sRewardFile[1]	= sRewardFile[7];
			sRewardFile[5]	= sRewardFile[7];
			sRewardFile[3]	= sRewardFile[7];

			sRewardList[1]	= sRewardList[7];
			sRewardList[5]	= sRewardList[7];
			sRewardList[3]	= sRewardList[7];

			sRewardTelem[1]	= sRewardTelem[7];
			sRewardTelem[5]	= sRewardTelem[7];
			sRewardTelem[3]	= sRewardTelem[7];

			goDyna.SetActive(true);
		}
		else if( isDynaAvailable && !isFreezeAvailable && isXAvailable && !isSpyglassAvailable)	//dyna & score
		{
			//replace freeze and spyglass
			sRewardFile[1]	= sRewardFile[5];
			sRewardFile[3]	= sRewardFile[7];

			sRewardList[1]	= sRewardList[5];
			sRewardList[3]	= sRewardList[7];

			sRewardTelem[1]	= sRewardTelem[5];
			sRewardTelem[3]	= sRewardTelem[7];

			goDynaScore.SetActive(true);
		}
		else if( isDynaAvailable && !isFreezeAvailable && !isXAvailable && isSpyglassAvailable)	//dyna & spyglass
		{
			//replace freeze and score
			sRewardFile[1]	= sRewardFile[7];
			sRewardFile[5]	= sRewardFile[3];

			sRewardList[1]	= sRewardList[7];
			sRewardList[5]	= sRewardList[3];

			sRewardTelem[1]	= sRewardTelem[7];
			sRewardTelem[5]	= sRewardTelem[3];

			goDynaSpy.SetActive(true);
		}
		else if( isDynaAvailable && isFreezeAvailable && isXAvailable && !isSpyglassAvailable)	//dyna & freeze & score
		{
			//replace spyglass with dyna
			sRewardFile[3]	= sRewardFile[7];

			sRewardList[3]	= sRewardList[7];

			sRewardTelem[3]	= sRewardTelem[7];

			goDynaScoreFrz.SetActive(true);
		}
		else if( isDynaAvailable && !isFreezeAvailable && isXAvailable && isSpyglassAvailable)	//dyna & score & spyglass
		{
			//replace freeze with score
			sRewardFile[1]	= sRewardFile[5];

			sRewardList[1]	= sRewardList[5];

			sRewardTelem[1]	= sRewardTelem[5];

			goDynaScoreSpy.SetActive(true);
		}
		else	//dyna, score, freeze & spyglass
		{
			goDynaScoreSpyFrz.SetActive(true);
		}

		// This subscribes to a static event, so every exit path removes ActionBack before calling
		// MoveBackward.
		InputCtrl.backPressedEvent	+=	ActionBack;
		goFullScreenBackBtn.SetActive(!bCanPlay);	//only active if you can't play


		//audio
		auTicker.volume	= SoundManager.GetSfxVolume();
		auKaboom.volume	= SoundManager.GetSfxVolume();

		for(int i = 0; i < mtHackMaterial.Length; i++)
		{
			mtHackMaterial[i].shader		= shHackShader;
		}
		scGameAnalytics.GAnaEventWithTimeElapsed("screen:spin");
	}

	public void ActionDragStart()
	{
		fDragTimeStart	= Time.timeSinceLevelLoad;
	}

	public void ActionDragEnd()
	{
		// Ignores the drag once a spin has begun, and ignores drags shorter than 0.1 seconds
		// measured from ActionDragStart.
		if(bCanPlay && iSpinState < 1 && 0.1f < Time.timeSinceLevelLoad -fDragTimeStart)
		{
			fDragStart	= scDrag.vDragStartPos.y;
			fDragEnd	= scDrag.vDragEndPos.y;

			float fDistance	= Mathf.Abs(fDragStart -fDragEnd);

			// Only vertical travel counts. Example: a 150-unit drag gives 150/15 plus 5 to 10, a
			// speed of 15 to 20 degrees per frame.
			if(10f < fDistance)
			{
				goHand.SetActive(false);
				goPressure.SetActive(false);
				fWheelSpeed	= fDistance /15f +Random.Range(5f, 10f);
				iSpinState	= 1;

				// Rotation advances by fWheelSpeed each frame rather than per second, so pinning
				// the frame rate keeps the spin length steady; ShowReward sets it back to -1.
				Application.targetFrameRate	= 30;
			}

			// Zeroing the start time also stops Update from resizing the pressure bar.
			fDragTimeStart	= 0;
		}
	}

	/// <summary>
	/// Joystick launch: holding OK swings fStickMag between 0 and 1 and shows it on the pressure
	/// bar. On release the wheel launches if the hold lasted over 0.3 seconds or the magnitude is
	/// over 0.3; a release at 0.8 gives 0.8*5 plus 5 to 10, so 9 to 14. fStickMag keeps its value
	/// between holds.
	/// </summary>
	void CheckJoypadInput()
	{
		if(iSpinState < 1 && goPlayButton.GetComponent<JoystickNav>().IsSelected() && InputCtrl.IsJoystickConnected())
		{

			if(Input.GetButton("OK") && !bStickDown)
			{
				bStickDown	= true;
			}
			else if(!Input.GetButton("OK") && bStickDown)
			{
				bStickDown	= false;

				if(0.3f < fStickTime || 0.3f< fStickMag)
				{
					goPressure.SetActive(false);

					fWheelSpeed	= fStickMag *5f +Random.Range(5f, 10f);
					iSpinState	= 1;
				}

				fStickTime	= 0f;
			}

			if(bStickDown)
			{
				fStickTime	+= Time.deltaTime;

				//bounce back/forth like a sin wave
				if(bStickDir)
				{
					// Rises and falls at one unit per second, so a full swing from 0 to 1 and back
					// takes two seconds.
					fStickMag	+= Time.deltaTime;

					if(1f < fStickMag)
					{
						fStickMag	= 1f;
						bStickDir	= false;
					}
				}
				else
				{
					fStickMag	-= Time.deltaTime;

					if(0f > fStickMag)
					{
						fStickMag	= 0f;
						bStickDir	= true;
					}
				}

				spPressureLevel.width	= (int) (spPressureRail.width *fStickMag);
			}
		}
	}

	/// <summary>
	/// Launches with a random speed of 10 to 20, whatever the drag or hold strength, and hands
	/// focus to the back button.
	/// </summary>
	void ActionSpin()
	{
		if(iSpinState < 1)
		{
			goPressure.SetActive(false);
			goPlayButton.SetActive(false);
			navBack.Activate();

			fWheelSpeed	= Random.Range(10f, 20f);
			iSpinState	= 1;
		}
	}

	void Update()
	{
		// No input is read until the delay ends. Example: with 0.25 seconds left, the button alpha
		// is 1 - 0.5 = 0.5.
		if(0f < fWaitForInputTimer && bCanPlay)
		{
			fWaitForInputTimer	-= Time.unscaledDeltaTime;

			if(fWaitForInputTimer < 0.5f)
			{
				goPlayButton.GetComponent<UISprite>().alpha	= 1f -fWaitForInputTimer *2f;
			}
		}
		else if(bCanPlay)
		{
			CheckJoypadInput();

			if(0f < fDragTimeStart)
			{
				// Drag length maps onto the pressure bar and is clamped at 400, so a 200-unit drag
				// fills half the rail.
				float mag	= Mathf.Abs(scDrag.vDragLength.y) ;

				if(400f < mag)	//max pressure
				{
					mag	= 400f;
				}

				spPressureLevel.width	= (int) (spPressureRail.width * (mag /400f));
			}

			if(iSpinState == 1)	//dynamic wheel
			{
				goPlayButton.SetActive(false);
				navBack.Activate();

				// Speed decays by a factor of 1 - deltaTime each frame, about 0.967 at 30 fps.
				fWheelSpeed	*= 1 -Time.deltaTime;
				fWheelRot	+= fWheelSpeed;
				trWheel.localRotation	= Quaternion.Euler(0, fWheelRot, 0);

				// fGear is the segment index plus the fraction travelled through that segment.
				// eulerAngles.y lies in 0 to 360, so fGear stays below 8 and fSubRot runs from 0
				// to 1 within a segment.
				float fGear			= trWheel.localRotation.eulerAngles.y /45f;
				float fSubRot		= fGear -Mathf.Floor(fGear);
				trTicker.localRotation	= Quaternion.Euler(0, -29.4f *TickerCurve.Evaluate(fSubRot), 0);

				//stop spin
				if(0.1f > Mathf.Abs(fWheelSpeed) && (fSubRot < 0.290f || 0.82f < fSubRot))
				{
					iSpinState	= 2;
					fWheelSpeed	= -0.1f;
				}
				else if(0.1f > Mathf.Abs(fWheelSpeed) && 0.29f <= fSubRot && 0.82f > fSubRot)	//in the middle
				{
					iSpinState	= 3;
					fWheelSpeed	= 0.5f;
				}
				else if(0.02f > Mathf.Abs(fWheelSpeed))
				{
					iSpinState	= 5;
				}

				//sfx
				fClickTimer	-= Time.deltaTime;
				// Gives one click per segment: the flag rearms while the fraction is below 0.29
				// and fires on crossing it, with at least 50 ms between clicks.
				if(fSubRot < 0.290f)
				{
					bAllowClick	= true;
				}

				if(bAllowClick && 0.29f < fSubRot && 0 > fClickTimer)	//slow down time a little
				{
					bAllowClick	= false;
					fClickTimer	= 50 *0.001f;

					auPlayer.Play();
					sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.SharpSingleClick_MedPower, 10, 0.1f, true, 0.08f);
				}
			}
			else if(iSpinState == 2)	//correct wheel to the center of the reward
			{
				// Speed starts at -0.1 and grows in size by 1 + deltaTime per frame, turning the
				// wheel backward. Example: stopped at fraction 0.9, it backs down to 0.81 in the
				// same segment. Stopped at 0.1, it wraps into the previous segment, and state 4
				// begins once the fraction is between 0.4 and 0.82.
				fWheelSpeed	*= 1 +Time.deltaTime;
				fWheelRot	+= fWheelSpeed;
				trWheel.localRotation	= Quaternion.Euler(0, fWheelRot, 0);

				float fGear			= trWheel.localRotation.eulerAngles.y /45f;
				float fSubRot		= fGear -Mathf.Floor(fGear);
				if(0.4f > fSubRot || 0.81 < fSubRot)
				{
					trTicker.localRotation	= Quaternion.Euler(0, -29.4f *TickerCurve.Evaluate(fSubRot), 0);
				}
				else
				{
					trTicker.localRotation	= Quaternion.Euler(0, 0, 0);
					bLockTicker		= true;
				}

				if(0.4f < fSubRot && 0.82f > fSubRot)
				{
					iSpinState	= 4;
				}
			}
			else if(iSpinState == 3)	//give little bit of slam to click into the center
			{
				// Moves at a constant 0.5 degrees, about 0.011 of a segment per frame, until the
				// fraction passes 0.44; starting from 0.3 that takes about 13 frames.
				fWheelRot	+= fWheelSpeed;
				trWheel.localRotation	= Quaternion.Euler(0, fWheelRot, 0);

				float fGear			= trWheel.localRotation.eulerAngles.y /45f;
				float fSubRot		= fGear -Mathf.Floor(fGear);

				trTicker.localRotation	= Quaternion.Euler(0, -29.4f *TickerCurve.Evaluate(fSubRot), 0);

				if(0.44f < fSubRot)	//after centering
				{
					iSpinState	= 4;

					auPlayer.Play();
					sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.SharpSingleClick_MedPower, 10, 0.1f, true, 0.08f);
				}
			}
			else if(iSpinState == 4)
			{
				fWheelSpeed	*= 1 -Time.deltaTime;
				fWheelRot	+= fWheelSpeed;
				trWheel.localRotation	= Quaternion.Euler(0, fWheelRot, 0);

				if(!bLockTicker)
				{
					float fGear			= trWheel.localRotation.eulerAngles.y /45f;
					float fSubRot		= fGear -Mathf.Floor(fGear);
					if(0.4f > fSubRot || 0.81 < fSubRot)
					{
						trTicker.localRotation	= Quaternion.Euler(0, -29.4f *TickerCurve.Evaluate(fSubRot), 0);
					}
					else
					{
						trTicker.localRotation	= Quaternion.Euler(0, 0, 0);
					}
				}

				// Below a speed of 1 the segment is final; when entered from state 3 at 0.5, this
				// passes on the first frame.
				if(1f > Mathf.Abs(fWheelSpeed))
				{
					iSpinState	= 5;
				}
			}
			else if(iSpinState == 5)	//reward
			{
				// The segment under the ticker indexes the reward arrays. Example: a yaw of 100
				// gives 100/45 = 2.2, so segment 2.
				float fGear			= trWheel.localEulerAngles.y /45f;

				ShowReward((int) Mathf.Floor(fGear));
				// State 6 is final: with bCanPlay now false, Update does no more spin work, and
				// ActionBack is allowed again.
				iSpinState	= 6;
			}
		}
		else if(iSpinState == 0)
		{
			// Countdown shown while locked out; once the next-spin time has passed, the screen
			// leaves through MoveBackward.
			System.TimeSpan ts			= dtNextSpin.Subtract(System.DateTime.Now);
			lbNextSpinTime.text	= string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
			if(ts.TotalSeconds < 0)
			{
				InputCtrl.backPressedEvent	-=	ActionBack;
				MoveBackward();
			}
		}

		if(iSpinState == 0)		//smooth out ticker after spin
		{
			// eulerAngles reports 0 to 360, so angles above 90 become negative (340 becomes -20)
			// before easing toward zero by 1 - 2*deltaTime per frame.
			float fAngle	= trTicker.localRotation.eulerAngles.y;
			if(90f < fAngle)
			{
				fAngle	-= 360f;
			}

			fAngle	*= 1f -(Time.deltaTime *2f);

			trTicker.localRotation	= Quaternion.Euler(0, fAngle, 0);

            //goto the title
            if(InputCtrl.GetButtonDown("Pause")) {
                ActionBack();
            }
		}
	}

	/// <summary>
	/// Grants the reward for segment iReward (0 to 7) and starts the lockout.
	/// </summary>
	void ShowReward(int iReward)
	{
		bCanPlay	= false;
		// Relies on a root object named Inventory existing in the scene.
		Inventory inv	= GameObject.Find("/Inventory").GetComponent<Inventory>();

		Application.targetFrameRate	= -1;

		goRewardBox.SetActive(true);
		goRewardEffect.SetActive(true);

		lbPrompt.text	= string.Format(Localization.Get("STR_SPIN_PROMPT_TRY"), iSpinInterval);

		//set the display
		txReward.mainTexture	= (Texture2D) Resources.Load("UI/Preview/UD/" +sRewardFile[iReward], typeof(Texture2D));

		//add reward to inventory
		int iRewardCount	= 0;
		// Keyed by sRewardTelem, so after Start's remapping a freeze or spyglass slot may award
		// dynamite or score x2. The two chest cases share a TileId, as do the two gold cases, but
		// each takes a different amount from scVars.
		switch(sRewardTelem[iReward])	//use similar names
		{
		case "dynamite":
			iRewardCount	= scVars.spin_dynamite;
			inv.AddItem(TileId.Dynamite, scVars.spin_dynamite);
			scGameAnalytics.GAnaResourceAdd("Powerup", scVars.spin_dynamite, "SpinDynamite");
			break;
		case "chest":
			iRewardCount	= scVars.spin_chestsm;
			inv.AddItem(TileId.Token_Reward, scVars.spin_chestsm);
			scGameAnalytics.GAnaResourceAdd("Chest", scVars.spin_chestsm, "SpinSm");
			break;
		case "freeze":
			iRewardCount	= scVars.spin_freeze;
			inv.AddItem(TileId.StopTime, scVars.spin_freeze);
			scGameAnalytics.GAnaResourceAdd("Powerup", scVars.spin_freeze, "SpinFreeze");
			break;
		case "goldbar_lg":
			iRewardCount	= scVars.spin_goldlg;
			inv.AddItem(TileId.Premium, scVars.spin_goldlg);
			scGameAnalytics.GAnaResourceAdd("Gold", scVars.spin_goldlg, "SpinLg");
			break;
		case "spyglass":
			iRewardCount	= scVars.spin_spyglass;
			inv.AddItem(TileId.FreeFloat, scVars.spin_spyglass);
			scGameAnalytics.GAnaResourceAdd("Powerup", scVars.spin_spyglass, "SpinSpyglass");
			break;
		case "chest_lg":
			iRewardCount	= scVars.spin_chestlg;
			inv.AddItem(TileId.Token_Reward, scVars.spin_chestlg);
			scGameAnalytics.GAnaResourceAdd("Chest", scVars.spin_chestlg, "SpinLg");
			break;
		case "scorex2":
			iRewardCount	= scVars.spin_score;
			inv.AddItem(TileId.Score2x, scVars.spin_score);
			scGameAnalytics.GAnaResourceAdd("Powerup", scVars.spin_score, "SpinScore");
			break;
		case "goldbar":
			iRewardCount	= scVars.spin_goldsm;
			inv.AddItem(TileId.Premium, scVars.spin_goldsm);
			scGameAnalytics.GAnaResourceAdd("Gold", scVars.spin_goldsm, "SpinSm");
			break;
		}

		lbReward.text	= Localization.Get("STR_SPIN_WIN") + "\nX " +iRewardCount;

		//start the timer
		PlayerPrefs.SetString("SPI", System.DateTime.Now.ToBinary().ToString());
		PlayerPrefs.Save();

		inv.SaveInventory();

		sysHaptic.CueHapticPreset(sysHaptic.HapticPreset.BD_DYNAMITE_PU_EXPLODE, 10, 0.1f, true, 0f);

		goFullScreenBackBtn.SetActive(true);
	}



	//buttons
	void ActionBack()
	{
		// Ignored while the wheel is moving (states 1 to 5).
		if(iSpinState < 1 || iSpinState == 6)
		{
			InputCtrl.backPressedEvent	-=	ActionBack;
			MoveBackward();
		}
	}
}
