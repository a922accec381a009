// Stand-in for the haptics plug-in wrapper (vibration presets): no motor here, nothing to feel. It keeps
// the player's on/off choice (PlayerPrefs "sysHaptic", on by default).
using UnityEngine;

public static class sysHaptic
{
	public enum HapticPreset
	{
		BD_DYNAMITE_SPAWN,
		BD_DYNAMITE_PU_EXPLODE,
		BD_DYNAMITE_PU_EXPLODE66,
		BD_DYNAMITE_PU_EXPLODE33,
		BD_PLAYER_DEATH_SPIN,
		ShortRampDown_LowPower,
		ShortRampDown_MedPower,
		SharpSingleClick_MedPower,
		Tick_LowPower,
		Bounce_HighPower
	}

	public static bool HapticsEnabled
	{
		get { return 1 == PlayerPrefs.GetInt( "sysHaptic", 1 ); }
		set
		{
			PlayerPrefs.SetInt( "sysHaptic", value ? 1 : 0 );
			PlayerPrefs.Save();
		}
	}

	public static void CueHapticPreset( HapticPreset preset, int iStrength, float fDuration, bool bOverride = false, float fDelay = 0f )
	{
	}
}
