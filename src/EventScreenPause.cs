/*
 * Pause menu for an event level. Start shows the level name and registers ActionResume for the
 * back button; pressing Pause also resumes. ActionRestart asks for confirmation and shows the
 * event's restart energy cost. On OK it resumes time, fades to black and moves to "level",
 * removing the back handler before leaving. ActionResume resumes through UIController and removes
 * the back handler.
 */
using UnityEngine;

public sealed class EventScreenPause : ScreenBase
{
    public UILabel LevelName;

    private void Start()
    {
        LevelName.text = scVars.sCurrentLevelName;

        InputCtrl.backPressedEvent += ActionResume;

    }

    private void Update()
    {
        if ( InputCtrl.GetButtonDown( "Pause" ) )
        {
            InputCtrl.Consume( "Pause" );
            ActionResume();
        }
    }

    public void ActionRestart()
    {      
        string msg = string.Format(Localization.Get("STR_EVENT_ENERGY_WARNING_MESSAGE_RESTARTLEVEL"), EventManager.GetInstance().Event.restartEnergyRequired );
        UIController.GetInstance().LoadEventPopup( Localization.Get("STR_EVENT_STARS_WARNING_TITLE"), msg, Localization.Get("STR_OK"), Localization.Get("STR_BACK"),
            delegate( bool success )
           {
              if ( success )
              {
                Controller controller = GetController();
                TilePlayer player = controller.GetGameController().GetPlayer();
                IntVector2 levelCoords = player.tileGridPosition;

                controller.ResumeTime();

                UIController.GetInstance().FadeToBlack( delegate()
                {                    
                     // The back handler is removed just before leaving, so it does not stay
                     // registered after this screen is gone.
                     InputCtrl.backPressedEvent -= ActionResume;
                     MoveForward( "level" );
                });
              }
           },false);
    }

    private void Retry()
    {
        Controller controller = GetController();
        
        // The restart goes through the controller first; resuming afterwards closes the pause
        // screen and removes the back handler.
        controller.RestartLevel();

        ActionResume();
    }

    public void ActionOptions()
    {
        MoveForward( "options" );
    }

    public void ActionResume()
    {
        UIController.GetInstance().Resume( true );
        InputCtrl.backPressedEvent -= ActionResume;
    }
}
