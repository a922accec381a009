using StandIn;
using UnityEngine;

/// <summary>The game's scenes as the engine would load them: the objects and the components they carry.</summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.RegisterScene(0, "GameLoader", () => Scene(new GameObject("GameLoader").AddComponent<GameLoader>()));
        Engine.RegisterScene(1, "Preload", () => Scene(new GameObject("Preload").AddComponent<Preload>()));
        Engine.RegisterScene(2, "BD_MainScene", MainScene);
    }

    /// <summary>The main scene: the objects that the game's code finds by name or is handed in the inspector, with
    /// the components it takes from them.</summary>
    static void MainScene()
    {
        // The background camera, the places it pans to and its vignettes.
        GameObject titleRoot = Child(new GameObject("PIV"), "TitleRoot");
        GameObject mainCamera = Child(titleRoot, "Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        CameraController backgroundCamera = Scene(mainCamera.AddComponent<CameraController>());
        Child(mainCamera, "SpyglassEdge");
        Child(titleRoot, "CameraPanTarget_Title").transform.position = new Vector3(0f, 0f, -10f);
        Child(titleRoot, "CameraPanTarget_WorldSelect").transform.position = new Vector3(0f, -20f, -10f);
        Child(titleRoot, "CameraPanTarget_LevelSelect").transform.position = new Vector3(0f, -40f, -10f);
        Child(titleRoot, "DarkenedCorners").AddComponent<MeshRenderer>();
        new GameObject("UIFX");

        // The UI: its root, the HUD camera that turns input into NGUI's messages, the panel screens go under.
        GameObject uiRoot = new GameObject("UI Root (2D)");
        uiRoot.AddComponent<UIRoot>();
        uiRoot.AddComponent<DetectLanguage>();
        GameObject hudCamera = Child(uiRoot, "Camera (HUD)");
        hudCamera.AddComponent<Camera>();
        hudCamera.AddComponent<UICamera>();
        UIPanel rootPanel = Scene(Child(uiRoot, "Panel").AddComponent<UIPanel>());
        GameObject scrim = Child(uiRoot, "Fade Scrim");
        scrim.AddComponent<UISprite>();
        Scene(scrim.AddComponent<ScreenScrim>());
        GameObject loadProgress = Child(uiRoot, "Loading");
        GameObject advert = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/Advert"));
        advert.name = "Advert";
        advert.transform.parent = rootPanel.transform;

        // The game: its controllers on one object, the managers, the inventory and the services.
        GameObject game = new GameObject("Game");
        Scene(game.AddComponent<Controller>());
        Scene(game.AddComponent<GameController>());
        UIController ui = game.AddComponent<UIController>();
        ui.goFadeScrim = scrim;
        ui.goLoadProgress = loadProgress;
        ui.trLoadProgressSpinner = Child(loadProgress, "Spinner").transform;
        ui.BackgroundCamera = backgroundCamera;
        ui.RootPanel = rootPanel;
        Scene(game.AddComponent<InputCtrl>());
        GameObject managers = new GameObject("Managers");
        Scene(managers.AddComponent<GachaManager>());
        Scene(managers.AddComponent<CharacterManager>());
        Scene(managers.AddComponent<EventManager>());
        Scene(managers.AddComponent<VFXPoolManager>()).DirtBurst = (GameObject)Resources.Load("VFX/DirtBurst");
        Scene(new GameObject("Inventory").AddComponent<Inventory>());
        GameObject social = new GameObject("Social");
        Scene(social.AddComponent<scVars>());
        Scene(social.AddComponent<scParse>());
        Scene(social.AddComponent<scFacebook>());
        Scene(social.AddComponent<scTwitter>());
        Scene(social.AddComponent<scGooglePlay>());
        Scene(social.AddComponent<scAmazon>());
        Scene(social.AddComponent<scTapjoy>());
        Scene(social.AddComponent<scFyber>());
        Scene(social.AddComponent<MATControl>());
        social.GetComponent<scFacebook>().txAIMugshots = new Texture2D[9];
        Scene(social.AddComponent<scGameCenter>());
        Scene(social.AddComponent<StoreKitListener>());
        // Nothing in the game's code starts the analytics wrapper: the scene does.
        scGameAnalytics.InitGameAnalytics();
        new GameObject("Audio (SFX)").AddComponent<AudioSource>();
        new GameObject("MogaControllerManager").AddComponent<Moga_ControllerManager>();
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>A component placed in a scene: its unset inspector fields get what the engine gives them.</summary>
    static T Scene<T>(T component) where T : Component
    {
        View.FillInspectorDefaults(component);
        return component;
    }
}
