// Stand-in for the Prime31 Etcetera plug-in (Android): no phone here, nothing to hide and no store to open.
using System;

public static class EtceteraAndroid
{
	public static void enableImmersiveMode( bool shouldEnable )
	{
	}

	public static void openReviewPageInPlayStore( bool openInBrowser )
	{
		Console.WriteLine( "EtceteraAndroid: review page asked for (no store here)" );
	}
}
