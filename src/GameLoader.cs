/*
 * Turns on immersive mode when the object wakes, then loads scene index 1 on Start.
 */
using UnityEngine;

public sealed class GameLoader : MonoBehaviour
{
  void Awake()
  {
    EtceteraAndroid.enableImmersiveMode( true );
  }

  void Start()
  {
        Application.LoadLevel(1);
  }
}
