/*
 * Reveals the prize objects one after another, half a second apart. StartPrizePlayback hides every
 * prize through Reset and starts the run. Update then calls PlayEffect on each entry in order,
 * which grows the txPrize child with its TweenScale, restarts the ptVfx particles and plays a
 * pick-up sound. Each prize needs children named txPrize and ptVfx.
 */
using UnityEngine;

public sealed class VFX_GatchaPrize : MonoBehaviour
{
    //-----------------------------------------------
	public GameObject[] goPrizes;

    int iCurrent;
    float fTimer;
    bool bRunning;

	//-----------------------------------------------
	// Use this for initialization
	//-----------------------------------------------
	void Start()
	{
		for( int i = 0; i < goPrizes.Length; i++ )
		{
			if( null != goPrizes[ i ] )
			{
				Reset( goPrizes[ i ] );
			}

		}
	}

    //-----------------------------------------------
    public void StartPrizePlayback ()
    {
        // A zero timer lets the first prize play on the next Update rather than after a delay.
        fTimer = 0f;
        iCurrent = 0;
		for( int i = 0; i < goPrizes.Length; i++ )
		{
			if( null != goPrizes[ i ] )
			{
				Reset( goPrizes[ i ] );
			}
			
		}
        bRunning = true;
    }

    //-----------------------------------------------
	void Reset( GameObject goPrize )
	{
		Transform txPrize = goPrize.transform.FindChild( "txPrize" );
		TweenScale twScale = txPrize.GetComponent<TweenScale>();
		ParticleSystem ptVfx = goPrize.transform.FindChild( "ptVfx" ).GetComponent<ParticleSystem>();
		
		// Zero scale keeps the prize hidden until its tween plays.
		txPrize.localScale = Vector3.zero;
		twScale.enabled = false;
		twScale.ResetToBeginning();
		
		ptVfx.Stop();
	}

    //-----------------------------------------------
	void PlayEffect ( GameObject goPrize )
    {
		Transform txPrize = goPrize.transform.FindChild( "txPrize" );
		TweenScale twScale = txPrize.GetComponent<TweenScale>();
		ParticleSystem ptVfx = goPrize.transform.FindChild( "ptVfx" ).GetComponent<ParticleSystem>();
		
		twScale.enabled = true;
		twScale.ResetToBeginning();
		twScale.PlayForward();
		
		ptVfx.Stop ();
		ptVfx.Play ();

        //-----------------------------------------------
        SoundManager.PlaySfx ( "DE_Default/SFX/DE_PickUp_Simple007-06" );
    }
	
	//-----------------------------------------------
	//	Update
	//  Called by Unity
	//-----------------------------------------------    
	void Update()
	{
        if ( bRunning )
        {
            fTimer -= Time.deltaTime;
            if ( 0f > fTimer )
            {
                // Playback stops after the last entry or at the first null entry, so prizes after
                // a null slot are never shown.
                if ( iCurrent >= goPrizes.Length )
                {
                    bRunning = false;
                }
                else if ( null != goPrizes[ iCurrent ] )
                {
                    PlayEffect ( goPrizes[ iCurrent ] );
                    fTimer = 0.5f;
                    iCurrent++;
                }
                else
                {
                    bRunning = false;
                }
            }
        }
	}
}
