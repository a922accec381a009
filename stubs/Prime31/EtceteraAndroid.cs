// Stand-in for the Prime31 Etcetera plug-in (Android): no phone here, the calls only keep their state.
using System;

public static class EtceteraAndroid
{
	// the last value asked for; nothing to hide on a desktop
	public static bool ImmersiveMode { get; private set; }

	// how many times the store review page was asked for (a test may look)
	public static int ReviewPageRequests { get; private set; }

	public static void enableImmersiveMode( bool shouldEnable )
	{
		ImmersiveMode = shouldEnable;
	}

	public static void openReviewPageInPlayStore( bool openInBrowser )
	{
		ReviewPageRequests++;
		Console.WriteLine( "EtceteraAndroid: review page asked for (no store here)" );
	}
}
