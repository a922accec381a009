/// <summary>
/// Where the background camera pans to (CameraController.StartPan): the menu anchors found in the
/// scene, or the player in a level.
/// </summary>
public enum PanTarget
{
    TitleScreen,
    WorldSelect,
    LevelSelect,
    Player,
    FreeFloat,
}
