/*
 * Runs a multi-line character dialog chosen by a tutorial name string. StartTutorial hides the
 * pointer hands, sets the line to 0 and calls Setup. Setup dispatches on the name to a
 * per-tutorial method that sets the line count, the speaker and a localization key built from a
 * prefix and the line number. PlayLine fills the labels, swaps the portrait when the speaker
 * changes and picks the button text. OK or the back event calls ActionOk, which moves to the next
 * line or closes through ActionSkip, and Update destroys the popup if the screen leaves InGame.
 */
using UnityEngine;

public sealed class TutorialPopup : MonoBehaviour {
	public UILabel Next;
	public UILabel Name;
	public UILabel Message;
	public UITexture Character;
	public TutorialHand ChestHand;
	public TutorialHand DiamondHand;
	public TutorialHand PowerupHand;
	public TutorialHand ScoreHand;
	public TutorialHand TimeHand;
	public TutorialHand StarsHand;
	public GameObject DpadAnimation;
	
	public AudioClip sfxButtonClick;
	
	/// <summary>
	/// _line is the zero-based index of the line being shown; each Setup method sets _numLines, and
	/// the dialog ends when _line reaches it.
	/// </summary>
	private int    _line;
	private string _name;
	private string _message;
	/// <summary>
	/// _nextCharacter is the portrait file chosen for the line being built, and _currentCharacter
	/// is the one on screen; PlayLine reloads only when they differ.
	/// </summary>
	private string _nextCharacter;
	private string _currentCharacter;
	private int    _numLines;
	private string _tutorial;
	/// <summary>
	/// Holds the texture loaded through Resources for the current portrait; it is released when
	/// replaced and in OnDestroy.
	/// </summary>
	private Texture2D _portrait;

	private void Start()
	{
		// Back presses advance the dialog just like OK; the handler is removed again in OnDestroy.
		InputCtrl.backPressedEvent += ActionOk;
	}
	
	public void StartTutorial(string tutorial)
	{
		InputCtrl.TutorialIsActive();
		
		// Clearing both names means that, when a Setup method picks a speaker, it differs from the
		// current one, so PlayLine loads that portrait for the first line.
		_currentCharacter = null;
		_nextCharacter = null;
		HideHand(ChestHand);
		HideHand(DiamondHand);
		HideHand(PowerupHand);
		HideHand(ScoreHand);
		HideHand(TimeHand);
		HideHand(StarsHand);
		DpadAnimation.SetActive(false);
		
		_tutorial = tutorial;
		_line     = 0;
		Setup(_tutorial);
	}

	private void Update()
	{
		if( InputCtrl.GetButtonDown("OK") )
		{
			InputCtrl.Consume("OK");
			InputCtrl.Consume("PowerupGreen");
			ActionOk();
		}
		// This is checked every frame: leaving InGame resumes time and destroys the popup, ending
		// the dialog on whatever line it is showing.
		if( UIController.GetInstance().GetCurrentScreenState() != UIController.State.InGame )
		{
			Controller.GetInstance().ResumeTime();
			Destroy(this.gameObject);
		}
	}
	
	private void ActionOk()
	{
		InputCtrl.Consume("OK");
		InputCtrl.Consume("PowerupGreen");
		
		_line++;
		if( _line < _numLines )
		{
			Setup(_tutorial);
		}
		else
		{
			ActionSkip();
		}
	}
	
	private void ActionOkClick()
	{
		#region Play sound if necessary
		// PlayerPrefs "Sound" defaults to 0.0 when unset, so the click plays only once a value
		// above 0.5 has been stored. The clip plays on the AudioSource of the "/Audio (SFX)"
		// object.
		if( 0.5f < PlayerPrefs.GetFloat("Sound",0.0f) )
		{
			GameObject go = GameObject.Find("/Audio (SFX)");
			AudioSource audio = go.GetComponent<AudioSource>();
			audio.clip = sfxButtonClick;
			audio.volume = SoundManager.GetSfxVolume();
			audio.Play();
		}
		#endregion
		
		ActionOk();
	}
	
	/// <summary>
	/// Marks the tutorial inactive in InputCtrl and asks UIController to unload it. When a HUD
	/// exists, it then removes any emphasis that lines such as Move or Tokens set.
	/// </summary>
	private void ActionSkip()
	{
		InputCtrl.TutorialIsInactive();
		
		UIController.GetInstance().UnloadTutorial();
		
		if( null != UIController.GetInstance().GetHud() )
		{
			UIController.GetInstance().GetHud().DeemphasizeAll();
		}
	}
	
	/// <summary>
	/// A name that matches no branch leaves _numLines, _name and _message as they were before; the
	/// OK activation and PlayLine still run.
	/// </summary>
	private void Setup(string tutorial)
	{
		if( tutorial == "Tutorial Amoeba" )
		{
			SetupAmoeba();
		}
		else if( tutorial == "Tutorial Boulders" )
		{
			SetupBoulders();
		}
		else if( tutorial == "Tutorial Butterflies" )
		{
			SetupButterflies();
		}
		else if( tutorial == "Tutorial Fireflies" )
		{
			SetupFireflies();
		}
		else if( tutorial == "Tutorial Move" )
		{
			SetupMove();
		}
		else if( tutorial == "Tutorial Dynamite Intro" )
		{
			SetupDynamiteIntro();
		}
		else if( tutorial == "Tutorial Dynamite Outro" )
		{
			SetupDynamiteOutro();
		}
		else if( tutorial == "Tutorial Freeze Intro" )
		{
			SetupFreezeIntro();
		}
		else if( tutorial == "Tutorial Freeze Outro" )
		{
			SetupFreezeOutro();
		}
		else if( tutorial == "Tutorial Score2x Intro" )
		{
			SetupScore2xIntro();
		}
		else if( tutorial == "Tutorial Spyglass Intro" )
		{
			SetupSpyglassIntro();
		}
		else if( tutorial == "Tutorial Dig Intro" )
		{
			SetupDigIntro();
		}
		else if( tutorial == "Tutorial Grab Intro" )
		{
			SetupGrabIntro();
		}
		else if( tutorial == "Tutorial Ramps" )
		{
			SetupRamps();
		}
		else if( tutorial == "Tutorial Tokens" )
		{
			SetupTokens();
		}
		else if( tutorial == "Tutorial Dragon" )
		{
			SetupDragon();
		}
		else if( tutorial == "Tutorial Oni" )
		{
			SetupOni();
		}
		else if( tutorial == "Tutorial Event Start" )
		{
			SetupEventStart();
		}
		else if( tutorial == "Tutorial Event Legend" )
		{
			SetupEventLegend();
		}
		else if( tutorial == "Tutorial Event PowerSet" )
		{
			SetupEventPowerSet();
		}
		else if( tutorial == "Tutorial Event Dynamite10Set" )
		{
			SetupEventDynamite10Set();
		}
		else if( tutorial == "Tutorial Event GoldSet" )
		{
			SetupEventGoldSet();
		}
		else if( tutorial == "Tutorial Event GrandSet" )
		{
			SetupEventGrandSet();
		}
		else if( tutorial == "Tutorial Event Dig" )
		{
			SetupEventDig();
		}

		transform.FindChild("AnimateOn/Sprite - OK").GetComponent<JoystickNav>().Activate();
		
		PlayLine();
	}
	
	private void SetupAmoeba()
	{
		// One-line tutorials handle only case 0, and their default case is not reached, because
		// Setup is called only while _line is below _numLines.
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_AMOEBA_" + _line;
	}

	private void SetupBoulders()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseRockford();
			break;
		}
		
		_message = "TUTORIAL_BOULDERS_" + _line;
	}
		
	private void SetupButterflies()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_BUTTERFLIES_" + _line;
	}
		
	private void SetupFireflies()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseFirefly();
			break;
		}
		
		_message = "TUTORIAL_FIREFLIES_" + _line;
	}
	
	private void SetupMove()
	{
		ScreenHUD hud = UIController.GetInstance().GetHud();
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseRockford();
			hud.EmphasizeDiamonds();
			// The hand is activated without restarting its tweens, unlike ShowHand, and stays on
			// until the next StartTutorial hides it or the popup is destroyed.
			DiamondHand.gameObject.SetActive(true);
			break;
		}
		
		_message = "TUTORIAL_MOVE_" + _line;
	}
		
	private void SetupDynamiteIntro()
	{
		_numLines = 3;
		
		switch( _line )
		{
		case 0:
			ChooseCrystal();
			break;
		case 1:
			ChooseCrystal();
			break;
		case 2:
			ChooseCrystal();
			break;
		}
		
		_message = "TUTORIAL_DYNAMITE_INTRO_" + _line;
	}
		
	private void SetupDynamiteOutro()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseCrystal();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_DYNAMITE_OUTRO_" + _line;
	}
	
	private void SetupFreezeIntro()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseCrystal();
			break;
		}
		
		_message = "TUTORIAL_FREEZE_INTRO_" + _line;
	}
	
	private void SetupFreezeOutro()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseCrystal();
			break;
		}
		
		_message = "TUTORIAL_FREEZE_OUTRO_" + _line;
	}
	
	private void SetupScore2xIntro()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ShowHand(ScoreHand);
			ChooseRockford();
			break;
		case 1:
			HideHand(ScoreHand);
			ChooseRockford();
			break;
		}
		
		_message = "TUTORIAL_SCORE2X_INTRO_" + _line;
	}
	
	private void SetupSpyglassIntro()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_SPYGLASS_INTRO_" + _line;
	}
	
	private void SetupDigIntro()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_DIG_INTRO_" + _line;
	}
	
	private void SetupGrabIntro()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_GRAB_INTRO_" + _line;
	}

	private void SetupRamps()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_RAMPS_" + _line;
	}
	
	private void SetupTokens()
	{
		ScreenHUD hud = UIController.GetInstance().GetHud();
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseCrystal();
			break;
		case 1:
			ChooseRockford();
			hud.EmphasizeTreasureChests();
			ChestHand.gameObject.SetActive(true);
			break;
		}
		
		_message = "TUTORIAL_TOKENS_" + _line;
	}
	
	private void SetupDragon()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseDragon();
			break;
		}
		
		_message = "TUTORIAL_DRAGON_" + _line;
	}
	
	private void SetupOni()
	{
		_numLines = 3;
		
		switch( _line )
		{
		case 0:
			ChooseOni();
			break;
		case 1:
			ChooseRockford();
			break;
		case 2:
			ChooseOni();
			break;
		}
		
		_message = "TUTORIAL_ONI_" + _line;
	}
	
	private void SetupEventStart()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseRockford();
			break;
		}
		
		_message = "TUTORIAL_EVENT_START_" + _line;
	}
	
	private void SetupEventLegend()
	{
		_numLines = 2;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		case 1:
			ChooseRockford();
			break;
		}
		
		_message = "TUTORIAL_EVENT_LEGEND_" + _line;
	}
	
	private void SetupEventPowerSet()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_EVENT_POWERSET_" + _line;
	}

	private void SetupEventDynamite10Set()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_EVENT_DYNAMITE_" + _line;
	}

	private void SetupEventDig()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_EVENT_DIG_" + _line;
	}
	
	private void SetupEventGoldSet()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_EVENT_GOLDSET_" + _line;
	}
	
	private void SetupEventGrandSet()
	{
		_numLines = 1;
		
		switch( _line )
		{
		case 0:
			ChooseRockford();
			break;
		default:
			break;
		}
		
		_message = "TUTORIAL_EVENT_GRANDSET_" + _line;
	}
	
	/// <summary>
	/// Only records the speaker; the name key in _name and the portrait file in _nextCharacter take
	/// effect in PlayLine.
	/// </summary>
	private void ChooseCharacter(string name, string file)
	{
		_name          = name;
		_nextCharacter = file;
	}
	
	private void ChooseRockford()
	{
		ChooseCharacter("STR_ROCKFORD", "Rockford");
	}
		
	private void ChooseCrystal()
	{
		ChooseCharacter("STR_CRYSTAL", "Crystal");
	}

	private void ChooseFirefly()
	{
		ChooseCharacter("STR_FIREFLY", "firefly");
	}
	
	private void ChooseDragon()
	{
		ChooseCharacter("STR_DRAGON", "dragon");
	}

	private void ChooseOni()
	{
		ChooseCharacter("STR_ONI", "oni");
	}
	
	private void PlayLine()
	{
		Name.text    = Localization.Get(_name);
		Message.text = Localization.Get(_message);
		if( _currentCharacter != _nextCharacter )
		{
			if( _currentCharacter != null )
			{
				Resources.UnloadAsset(this.Character.mainTexture);
			}
			if( null != _portrait )
			{
				Resources.UnloadAsset(_portrait);
			}

			// Portraits are loaded from this Resources folder by file name, for example "Rockford"
			// or "oni".
			_portrait = (Texture2D)Resources.Load("DE_Default/Tutorial/UD/" + _nextCharacter, typeof(Texture2D));
			this.Character.mainTexture = _portrait;
			_currentCharacter = _nextCharacter;
			_nextCharacter    = null;
		}
		
		// Restarting the message tweens from the beginning replays the label's animation for each
		// new line.
		UITweener[] tweens = Message.GetComponents<UITweener>();
		for(int i=0; i<tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
		
		// The last line (index _numLines - 1) labels the button STR_PLAY, and earlier lines label
		// it STR_NEXT.
		if( _line == (_numLines - 1) )
		{
			Next.text = Localization.Get("STR_PLAY");
		}
		else
		{
			Next.text = Localization.Get("STR_NEXT");
		}
	}
	
	/// <summary>
	/// Does the same tween restart as TutorialOverlay.ShowHand, but for TutorialHand components.
	/// </summary>
	private void ShowHand(TutorialHand hand)
	{
		hand.gameObject.SetActive(true);
		
		UITweener[] tweens=hand.gameObject.GetComponents<UITweener>();

		for(int i=0; i<tweens.Length; i++)
		{
			tweens[i].ResetToBeginning();
			tweens[i].PlayForward();
		}
	}
	
	private void HideHand(TutorialHand hand)
	{
		hand.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Releases the portrait and detaches the back handler added in Start.
	/// </summary>
	private void OnDestroy()
	{
		if( null != _portrait )
		{
			Resources.UnloadAsset(_portrait);
			_portrait = null;
		}
		InputCtrl.backPressedEvent -= ActionOk;
	}
}
