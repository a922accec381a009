/*
 * Screen with empty Start and Update, adding nothing beyond ScreenBase.
 */
using UnityEngine;

public sealed class ScreenEpisodeSelect : ScreenBase
{
	void Start()
	{
    }
    
    void Update()
    {
    }
}
