using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays one level. ResetLevel builds the grid from a Level: each map symbol names a tile
/// definition whose prefab is placed in the cell, moving tiles on open ground. While enabled and
/// playing, Update reads the player's input, ticks every moving tile, runs the power-ups and the
/// clock, and keeps the HUD it was handed up to date. A failed level hands on to the continue
/// screen, a won one to UIController.FinishLevel after its result is saved.
/// </summary>
public class GameController : MonoBehaviour
{
    public enum State
    {
        Ready,
        Playing,
        ContinueCooldown,
        Failed,
        Won,
    }

    /// <summary>
    /// How touch moves the player: an on-screen d-pad or sliding a finger.
    /// </summary>
    public enum ControlsConfiguration
    {
        DPAD,
        SLIDE,
    }

    /// <summary>
    /// World units per grid cell.
    /// </summary>
    public const float TileSize = 1.0f;

    /// <summary>
    /// Seconds from failing or winning to handing on to the next screen.
    /// </summary>
    private const float EndDelay = 1.0f;

    /// <summary>
    /// Seconds after a continue during which the player cannot be killed.
    /// </summary>
    private const float ContinueCooldownTime = 3.0f;

    // PlayerPrefs keys
    private const string PrefKey_Controls = "Controls";
    private const string PrefKey_DPadOnLeft = "DPadOnLeft";
    private const string PrefKey_VirtualControlVisible = "VirtualControlVisible";

    /// <summary>
    /// The power-ups of the HUD's buttons and the buttons' names, in the order of
    /// EnablePowerUpsInHUD's arguments: green spyglass, blue freeze, yellow score x2, red
    /// dynamite.
    /// </summary>
    private static readonly TileId[] HudPowerUps = { TileId.FreeFloat, TileId.StopTime, TileId.Score2x, TileId.Dynamite };
    private static readonly string[] HudPowerUpButtons = { "PowerupGreen", "PowerupBlue", "PowerupYellow", "PowerupRed" };

    private static GameController _instance;

    public State currentState = State.Ready;
    public bool Results_PrizeToken;
    public bool Results_MasteryToken;

    private Level _level;
    private TileSet[,] _tiles;
    private int _width;
    private int _height;
    private GameObject _levelRoot;
    private List<TileDynamic> _dynamicTiles = new List<TileDynamic>();
    private TilePlayer _player;
    private PowerUpManager _powerUps;

    private int _score;
    private int _diamonds;
    private int _tokens;
    private float _timeLeft;

    // Result of the last win
    private int _stars;
    private int _highScore;
    private bool _firstWin;
    private string _newWorldUnlocked;

    private State _stateSeen = State.Ready;
    private float _stateEndTime;
    private bool _handedOn;

    private bool _grabButton;
    private Vector2 _dpad = Vector2.zero;

    private GameObject _hud;
    private UILabel _lbScore;
    private UILabel _lbTime;
    private UILabel _lbDiamonds;
    private UILabel _lbTokens;
    private ScoreBar _scoreBar;
    private bool[] _powerUpsEnabledInHud = { true, true, true, true };

    private GameObject _mainCamera;

    public static GameController GetInstance()
    {
        return _instance;
    }

    protected void Awake()
    {
        _instance = this;
        _powerUps = new PowerUpManager();
    }

    #region Settings
    public float ScoreMultiplier { get; set; } = 1.0f;

    /// <summary>
    /// True while the freeze power-up runs: the clock stops and enemies stand still.
    /// </summary>
    public bool StopTime { get; set; }

    public TilePlayer PlayerCharacter
    {
        get { return _player; }
    }

    /// <summary>
    /// The current cave's settings (maxDiamondCombo).
    /// </summary>
    public LevelFlow WorldInfo
    {
        get { return Controller.GetInstance().GetLevelFlow(); }
    }

    public GameObject mainCamera
    {
        get
        {
            if (_mainCamera == null)
            {
                _mainCamera = GameObject.Find("Main Camera");
            }
            return _mainCamera;
        }
    }

    public ControlsConfiguration Controls
    {
        get { return (ControlsConfiguration)PlayerPrefs.GetInt(PrefKey_Controls, (int)ControlsConfiguration.DPAD); }
        set { PlayerPrefs.SetInt(PrefKey_Controls, (int)value); PlayerPrefs.Save(); }
    }

    public bool DPadOnLeft
    {
        get { return PlayerPrefs.GetInt(PrefKey_DPadOnLeft, 0) == 1; }
        set { PlayerPrefs.SetInt(PrefKey_DPadOnLeft, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    public bool VirtualControlVisible
    {
        get { return PlayerPrefs.GetInt(PrefKey_VirtualControlVisible, 1) == 1; }
        set { PlayerPrefs.SetInt(PrefKey_VirtualControlVisible, value ? 1 : 0); PlayerPrefs.Save(); }
    }

    /// <summary>
    /// Makes the HUD and the tutorial overlay show the current control scheme.
    /// </summary>
    public void ResetControllerConfig()
    {
        UIController.GetInstance().ResetControllerConfig(Controls, DPadOnLeft);
    }

    public void SetGrabButtonState(bool pressed)
    {
        _grabButton = pressed;
    }

    public bool GetGrabButtonState()
    {
        return _grabButton;
    }

    public void SetDpadState(Vector2 direction)
    {
        _dpad = direction;
    }

    public Vector2 GetDpadState()
    {
        return _dpad;
    }

    public PowerUpManager GetPowerUpManager()
    {
        return _powerUps;
    }
    #endregion

    #region Level
    public static Vector2 GridToWorld(IntVector2 position)
    {
        return new Vector2(position.x * TileSize, position.y * TileSize);
    }

    /// <summary>
    /// Builds the level anew. Map row 0 is the top row; expansion adds that many cells of open
    /// ground around the map (for the editor).
    /// </summary>
    public void ResetLevel(Level level, int expansion)
    {
        DeinitLevel();
        _level = level;

        string[] map = level.map ?? new string[0];
        int mapWidth = 0;
        for (int i = 0; i < map.Length; ++i)
        {
            mapWidth = Mathf.Max(mapWidth, map[i].Length);
        }
        _width = mapWidth + 2 * expansion;
        _height = map.Length + 2 * expansion;
        _tiles = new TileSet[_width, _height];
        _levelRoot = new GameObject("Level");

        for (int y = 0; y < _height; ++y)
        {
            for (int x = 0; x < _width; ++x)
            {
                IntVector2 position = new IntVector2(x, y);
                TileSet tileSet = new TileSet();
                _tiles[x, y] = tileSet;

                int row = _height - 1 - y - expansion;
                int column = x - expansion;
                string symbol = string.Empty;
                if (row >= 0 && row < map.Length && column >= 0 && column < map[row].Length)
                {
                    symbol = map[row][column].ToString();
                }

                TileDefinition definition = TileTypes.GetDefinition(symbol);
                TileBasic tile = definition != null ? CreateTile(definition, position) : null;
                TileDynamic dynamicTile = tile as TileDynamic;
                if (dynamicTile != null)
                {
                    AddDynamicTile(tileSet, dynamicTile);
                    tile = null;
                }
                if (tile == null)
                {
                    tile = CreateTile(TileTypes.GetDefinition(TileId.Empty), position);
                }
                tileSet.staticTile = tile;
            }
        }
        for (int y = 0; y < _height; ++y)
        {
            for (int x = 0; x < _width; ++x)
            {
                RefineTile(new IntVector2(x, y));
            }
        }

        _score = 0;
        _diamonds = 0;
        _tokens = 0;
        _timeLeft = level.timeToComplete;
        ScoreMultiplier = 1.0f;
        StopTime = false;
        Results_PrizeToken = false;
        Results_MasteryToken = false;
        currentState = State.Ready;

        if (_player != null)
        {
            _player.EnterLevel();
        }
        ResetHud();
    }

    /// <summary>
    /// Removes every tile of the level.
    /// </summary>
    public void DeinitLevel()
    {
        _powerUps.EndAll();
        if (_levelRoot != null)
        {
            Destroy(_levelRoot);
        }
        _levelRoot = null;
        _tiles = null;
        _width = 0;
        _height = 0;
        _dynamicTiles.Clear();
        _player = null;
        currentState = State.Ready;
    }

    public void ReadyToStart()
    {
        currentState = State.Playing;
    }

    public Level GetLevel()
    {
        return _level;
    }

    public TilePlayer GetPlayer()
    {
        return _player;
    }

    /// <summary>
    /// The centres of the upper left and lower right cells.
    /// </summary>
    public void GetLevelBounds(ref Vector2 UL, ref Vector2 LR)
    {
        UL = GridToWorld(new IntVector2(0, _height - 1));
        LR = GridToWorld(new IntVector2(_width - 1, 0));
    }

    /// <summary>
    /// The cell at position; null outside the level.
    /// </summary>
    public TileSet GetTile(IntVector2 position)
    {
        if (_tiles == null || position.x < 0 || position.y < 0 || position.x >= _width || position.y >= _height)
        {
            return null;
        }
        return _tiles[position.x, position.y];
    }

    /// <summary>
    /// Where a tile stepping in direction ends up: one cell on, or diagonally off a slant.
    /// </summary>
    public IntVector2 GetDestinationForDirection(TileDynamic tile, IntVector2 direction)
    {
        TileSet here = GetTile(tile.tileGridPosition);
        TileSlant slant = here != null ? here.staticTile as TileSlant : null;
        if (slant != null)
        {
            return slant.GetDestination(direction);
        }
        return tile.tileGridPosition + direction;
    }

    /// <summary>
    /// Puts a new tile of kind id into the cell: a moving tile joins the cell, a fixed tile
    /// replaces the cell's one. Null when the cell or the kind does not exist.
    /// </summary>
    public TileBasic InsertTile(IntVector2 position, TileId id, TileDirection direction)
    {
        TileSet tileSet = GetTile(position);
        TileDefinition definition = TileTypes.GetDefinition(id);
        if (tileSet == null || definition == null)
        {
            return null;
        }
        TileBasic tile = CreateTile(definition, position);
        if (tile == null)
        {
            return null;
        }
        tile.direction = direction;
        TileDynamic dynamicTile = tile as TileDynamic;
        if (dynamicTile != null)
        {
            AddDynamicTile(tileSet, dynamicTile);
        }
        else
        {
            if (tileSet.staticTile != null)
            {
                Destroy(tileSet.staticTile.gameObject);
            }
            tileSet.staticTile = tile;
            RefineSurroundingTiles(position);
        }
        return tile;
    }

    /// <summary>
    /// Puts a treasure token into the cell; a hidden one is out of sight until its dirt is dug.
    /// </summary>
    public void HideToken(IntVector2 position, bool hidden)
    {
        TileBasic token = InsertTile(position, TileId.Token, TileDirection._urdl);
        if (token != null && hidden)
        {
            token.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Kills everything within the square of the given size centred on position (3 is the
    /// centre and its eight neighbours): moving tiles, dirt and destructible walls. Rock, the exit
    /// and open ground stay.
    /// </summary>
    public void ExplodeTiles(IntVector2 position, int radius)
    {
        int reach = radius / 2;
        for (int dy = -reach; dy <= reach; ++dy)
        {
            for (int dx = -reach; dx <= reach; ++dx)
            {
                IntVector2 cell = position + new IntVector2(dx, dy);
                TileSet tileSet = GetTile(cell);
                if (tileSet == null)
                {
                    continue;
                }
                TileDynamic[] dynamicTiles = tileSet.dynamicTiles.ToArray();
                for (int i = 0; i < dynamicTiles.Length; ++i)
                {
                    KillTile(dynamicTiles[i]);
                }
                if (tileSet.staticTile is TileDirt)
                {
                    DigOut(cell);
                }
                else if (tileSet.staticTile is TileWallDestructible)
                {
                    TileBasic wall = tileSet.staticTile;
                    tileSet.staticTile = CreateTile(TileTypes.GetDefinition(TileId.Empty), cell);
                    Destroy(wall.gameObject, wall.RunOnKilled());
                }
            }
        }
    }

    /// <summary>
    /// Brings each fixed tile at and around position up to date with the open ground next to it
    /// (TileBasic.openSides), after a tile there was removed.
    /// </summary>
    public void RefineSurroundingTiles(IntVector2 position)
    {
        RefineTile(position);
        RefineTile(position + IntVector2.up);
        RefineTile(position + IntVector2.right);
        RefineTile(position + IntVector2.down);
        RefineTile(position + IntVector2.left);
    }

    /// <summary>
    /// Kills a moving tile: OnKilled runs once and the tile is destroyed after the delay it
    /// returns. The player is kept, to be revived on a continue, and can only die while playing.
    /// </summary>
    public void KillTile(TileDynamic tile)
    {
        if (tile == null || tile.isKilled)
        {
            return;
        }
        if (tile == _player && currentState != State.Playing)
        {
            return;
        }
        tile.SetKilled(true);
        float delay = tile.RunOnKilled();
        if (tile == _player)
        {
            return;
        }
        RemoveDynamicTile(tile);
        Destroy(tile.gameObject, delay);
    }

    /// <summary>
    /// Dirt at position is dug out: open ground takes its place and what was hidden in it shows.
    /// </summary>
    internal void DigOut(IntVector2 position)
    {
        TileSet tileSet = GetTile(position);
        TileBasic dirt = tileSet.staticTile;
        tileSet.staticTile = CreateTile(TileTypes.GetDefinition(TileId.Empty), position);
        Destroy(dirt.gameObject);
        for (int i = 0; i < tileSet.dynamicTiles.Count; ++i)
        {
            tileSet.dynamicTiles[i].gameObject.SetActive(true);
        }
        RefineSurroundingTiles(position);
    }

    /// <summary>
    /// Moves a tile into the cell at next if the cell lets it in, then settles what meets there:
    /// a falling boulder kills the player and buries enemies, the player and an enemy meeting
    /// kills the player, anything else is told that the tile entered (and, standing in for the
    /// engine's trigger contact, gets OnTriggerEnter with the mover's collider).
    /// </summary>
    internal bool MoveDynamicTile(TileDynamic tile, IntVector2 next)
    {
        TileSet to = GetTile(next);
        if (!tile.CheckIfSelfCanMoveToTileSet(to))
        {
            return false;
        }
        TileSet from = GetTile(tile.tileGridPosition);
        if (from != null)
        {
            from.dynamicTiles.Remove(tile);
        }
        to.dynamicTiles.Add(tile);

        Collider moverCollider = tile.GetComponent<Collider>();
        TileFalling falling = tile as TileFalling;
        TileDynamic[] others = to.dynamicTiles.ToArray();
        for (int i = 0; i < others.Length && !tile.isKilled; ++i)
        {
            TileDynamic other = others[i];
            if (other == tile || other.isKilled)
            {
                continue;
            }
            if (falling != null && falling.isFalling)
            {
                TileEnemy buried = other as TileEnemy;
                if (buried != null)
                {
                    buried.OnBuried();
                    KillTile(buried);
                }
                else if (other == _player)
                {
                    KillTile(_player);
                }
                continue;
            }
            if ((tile == _player && other is TileEnemy) || (tile is TileEnemy && other == _player))
            {
                KillTile(_player);
                continue;
            }
            other.OnDynamicTileEnter(tile);
            if (moverCollider != null)
            {
                other.SendMessage("OnTriggerEnter", moverCollider, SendMessageOptions.DontRequireReceiver);
            }
        }
        return true;
    }

    private TileBasic CreateTile(TileDefinition definition, IntVector2 position)
    {
        GameObject prefab = TileTypes.GetPrefab(definition);
        if (prefab == null)
        {
            return null;
        }
        Vector2 world = GridToWorld(position);
        GameObject tileObject = (GameObject)Instantiate(prefab, new Vector3(world.x, world.y, 0.0f), Quaternion.identity);
        tileObject.transform.parent = _levelRoot.transform;
        TileBasic tile = tileObject.GetComponent<TileBasic>();
        if (tile == null)
        {
            Destroy(tileObject);
            return null;
        }
        tile.SetGridPosition(position);
        return tile;
    }

    private void AddDynamicTile(TileSet tileSet, TileDynamic tile)
    {
        tileSet.dynamicTiles.Add(tile);
        _dynamicTiles.Add(tile);
        if (tile is TilePlayer)
        {
            _player = (TilePlayer)tile;
        }
    }

    private void RemoveDynamicTile(TileDynamic tile)
    {
        _dynamicTiles.Remove(tile);
        TileSet tileSet = GetTile(tile.tileGridPosition);
        if (tileSet != null)
        {
            tileSet.dynamicTiles.Remove(tile);
        }
        tileSet = GetTile(tile.tileGridPositionNext);
        if (tileSet != null)
        {
            tileSet.dynamicTiles.Remove(tile);
        }
    }

    private void RefineTile(IntVector2 position)
    {
        TileSet tileSet = GetTile(position);
        if (tileSet == null || tileSet.staticTile == null)
        {
            return;
        }
        TileDirection open = TileDirection.None;
        if (IsOpenGround(position + IntVector2.up))    { open |= TileDirection._u; }
        if (IsOpenGround(position + IntVector2.right)) { open |= TileDirection._r; }
        if (IsOpenGround(position + IntVector2.down))  { open |= TileDirection._d; }
        if (IsOpenGround(position + IntVector2.left))  { open |= TileDirection._l; }
        tileSet.staticTile.openSides = open;
    }

    private bool IsOpenGround(IntVector2 position)
    {
        TileSet tileSet = GetTile(position);
        return tileSet != null && tileSet.staticTile != null && tileSet.staticTile.GetType() == typeof(TileBasic);
    }
    #endregion

    #region Play
    void Update()
    {
        if (_tiles == null)
        {
            return;
        }

        if (currentState != _stateSeen)
        {
            _stateSeen = currentState;
            _handedOn = false;
            _stateEndTime = Time.time + (currentState == State.ContinueCooldown ? ContinueCooldownTime : EndDelay);
        }

        switch (currentState)
        {
            case State.Playing:
            case State.ContinueCooldown:
                if (_player != null)
                {
                    _player.ResolveInput();
                }
                TileDynamic[] tiles = _dynamicTiles.ToArray();
                for (int i = 0; i < tiles.Length; ++i)
                {
                    if (tiles[i] != null && !tiles[i].isKilled)
                    {
                        tiles[i].Tick(Time.deltaTime);
                    }
                }
                _powerUps.Update();

                if (currentState == State.ContinueCooldown)
                {
                    if (Time.time >= _stateEndTime)
                    {
                        currentState = State.Playing;
                    }
                }
                else if (currentState == State.Playing && !StopTime)
                {
                    _timeLeft -= Time.deltaTime;
                    if (_timeLeft <= 0.0f)
                    {
                        _timeLeft = 0.0f;
                        currentState = State.Failed;
                    }
                }
                break;

            case State.Failed:
                // The continue screen offers gold for more time, a restart or quitting.
                if (!_handedOn && Time.time >= _stateEndTime && UIController.GetInstance().InGame())
                {
                    _handedOn = true;
                    UIController.GetInstance().MoveForward("continue");
                }
                break;

            case State.Won:
                if (!_handedOn && Time.time >= _stateEndTime && UIController.GetInstance().InGame())
                {
                    _handedOn = true;
                    UIController.GetInstance().FinishLevel();
                }
                break;
        }

        UpdateHud();
    }

    /// <summary>
    /// Revives the player where it fell; with moreTime the clock starts again from the level's
    /// full time.
    /// </summary>
    public void RespawnPlayer(bool moreTime)
    {
        if (_player != null)
        {
            _player.Revive();
            if (_player.ptImmuneCountdown != null)
            {
                _player.ptImmuneCountdown.Play();
            }
        }
        if (moreTime && _level != null)
        {
            _timeLeft = _level.timeToComplete;
        }
    }

    internal void AddTime(int seconds)
    {
        _timeLeft += seconds;
    }

    public void IncrementScore(int amount)
    {
        _score += amount;
    }

    public void IncrementDiamonds(int amount)
    {
        _diamonds += amount;
    }

    public void IncrementToken(int amount)
    {
        _tokens += amount;
    }

    public int GetScore()
    {
        return _score;
    }

    public int GetDiamonds()
    {
        return _diamonds;
    }

    public int GetDiamondsToComplete()
    {
        return _level != null ? _level.diamondsToComplete : 0;
    }

    public int GetTokens()
    {
        return _tokens;
    }

    /// <summary>
    /// Whole seconds left, rounded up.
    /// </summary>
    public int GetTimeLeft()
    {
        return Mathf.CeilToInt(_timeLeft);
    }

    public bool CanEndLevel()
    {
        return _level != null && _diamonds >= _level.diamondsToComplete;
    }
    #endregion

    #region End of level
    /// <summary>
    /// The player reached the exit: the stars (at least one for a win), the best stars and the
    /// high score of the level are saved, the tokens go into the Inventory (as event chests in the
    /// event's levels), and a world that the new star total unlocks is noted for the results.
    /// </summary>
    public void EndLevel()
    {
        if (currentState != State.Playing && currentState != State.ContinueCooldown)
        {
            return;
        }
        currentState = State.Won;
        _powerUps.EndAll();

        int savedStars = Level.GetSavedStars(_level.name);
        int savedScore = Level.GetSavedHighScore(_level.name);
        _stars = Mathf.Max(1, StarsForScore(_score));
        _firstWin = savedStars == 0;
        _highScore = Mathf.Max(savedScore, _score);

        Controller controller = Controller.GetInstance();
        int starsBefore = controller.StarsCollected;
        Level.SaveResult(_level.name, Mathf.Max(savedStars, _stars), _highScore);
        controller.RefreshTotalStars();
        _newWorldUnlocked = FindWorldUnlockedByStars(starsBefore, controller.StarsCollected);

        Inventory inventory = GameObject.Find("/Inventory").GetComponent<Inventory>();
        if ("EventDungeon" == controller.GetLevelFlow().name)
        {
            AddEventChests(inventory);
        }
        else if (_tokens > 0)
        {
            inventory.AddItem(TileId.Token, _tokens);
        }

        if (_player != null)
        {
            _player.ExitLevel();
        }
    }

    /// <summary>
    /// In the event's levels the tokens are event chests: each one's kind is drawn by weight
    /// from the level's grind table (the event's "@default" one for a level it does not list),
    /// and the first three-star win of a level adds its mastery chest.
    /// </summary>
    private void AddEventChests(Inventory inventory)
    {
        EventManager events = EventManager.GetInstance();
        Dictionary<string, EventManager.LevelItem> levels = events.Event.levelTable;
        EventManager.LevelItem table = levels.ContainsKey(_level.name) ? levels[_level.name] : levels["@default"];
        int totalWeight = 0;
        foreach (EventManager.RewardItem reward in table.grindTable)
        {
            totalWeight += reward.weight;
        }
        for (int i = 0; i < _tokens; i++)
        {
            int roll = Random.Range(0, totalWeight);
            foreach (EventManager.RewardItem reward in table.grindTable)
            {
                roll -= reward.weight;
                if (roll < 0)
                {
                    inventory.AddEventToken(reward.id, 1);
                    break;
                }
            }
        }
        if (_stars == 3 && !events.HasMastered(_level.name))
        {
            inventory.AddEventToken(events.Master(_level.name), 1);
        }
    }

    public bool WonLevel()
    {
        return currentState == State.Won;
    }

    /// <summary>
    /// The stars of the win; while playing, the stars the score has reached so far.
    /// </summary>
    public int GetStars()
    {
        return currentState == State.Won ? _stars : StarsForScore(_score);
    }

    public int GetHighScore()
    {
        return currentState == State.Won ? _highScore : Level.GetSavedHighScore(_level.name);
    }

    public bool IsFirstWin()
    {
        return currentState == State.Won && _firstWin;
    }

    /// <summary>
    /// The cave the last win unlocked by stars; null if none.
    /// </summary>
    public string NewWorldUnlocked()
    {
        return currentState == State.Won ? _newWorldUnlocked : null;
    }

    /// <summary>
    /// Best stars so far in the current level, for the intro.
    /// </summary>
    public int GetIntroStars()
    {
        return Level.GetSavedStars(_level.name);
    }

    public int GetIntroScore()
    {
        return Level.GetSavedHighScore(_level.name);
    }

    private int StarsForScore(int score)
    {
        int stars = 0;
        int[] thresholds = { _level.star1Threshold, _level.star2Threshold, _level.star3Threshold };
        for (int i = 0; i < thresholds.Length; ++i)
        {
            if (thresholds[i] > 0 && score >= thresholds[i])
            {
                stars = i + 1;
            }
        }
        return stars;
    }

    private static string FindWorldUnlockedByStars(int starsBefore, int starsNow)
    {
        WorldsInfo worlds = WorldsInfo.Load();
        for (int i = 0; i < worlds.caves.Length; ++i)
        {
            CaveInfo cave = worlds.caves[i];
            if (CaveInfo.IsStarUnlock(cave.type) && !CaveInfo.IsDevOnly(cave.type)
                && cave.GetStarsRequired() > starsBefore && cave.GetStarsRequired() <= starsNow)
            {
                return cave.name;
            }
        }
        return null;
    }
    #endregion

    #region HUD
    /// <summary>
    /// The HUD shows, by child name: lbScore, lbTime, lbDiamonds ("got/needed"), lbTokens, a
    /// ScoreBar, and the power-up buttons PowerupGreen, PowerupBlue, PowerupYellow, PowerupRed.
    /// </summary>
    public void SetHUD(GameObject hud)
    {
        _hud = hud;
        _lbScore = FindHudLabel("lbScore");
        _lbTime = FindHudLabel("lbTime");
        _lbDiamonds = FindHudLabel("lbDiamonds");
        _lbTokens = FindHudLabel("lbTokens");
        _scoreBar = hud.GetComponentInChildren<ScoreBar>();
        for (int i = 0; i < _powerUpsEnabledInHud.Length; ++i)
        {
            _powerUpsEnabledInHud[i] = true;
        }
        ResetHud();
        RefreshPowerUps();
        ResetControllerConfig();
    }

    public void DestroyHUD()
    {
        if (_hud != null)
        {
            Destroy(_hud);
        }
        _hud = null;
        _lbScore = null;
        _lbTime = null;
        _lbDiamonds = null;
        _lbTokens = null;
        _scoreBar = null;
    }

    public void ShowHUD()
    {
        if (_hud != null)
        {
            _hud.SetActive(true);
        }
    }

    public void HideHUD()
    {
        if (_hud != null)
        {
            _hud.SetActive(false);
        }
    }

    /// <summary>
    /// Shows a button for each power-up that is available and enabled, and updates the counts.
    /// </summary>
    public void RefreshPowerUps()
    {
        if (_hud == null)
        {
            return;
        }
        for (int i = 0; i < HudPowerUps.Length; ++i)
        {
            Transform button = FindInHud(_hud.transform, HudPowerUpButtons[i]);
            if (button != null)
            {
                button.gameObject.SetActive(_powerUpsEnabledInHud[i] && _powerUps.IsAvailable(HudPowerUps[i]));
            }
        }
        _hud.BroadcastMessage("OnUpdateInventory", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Turns the HUD's power-up buttons on or off, e.g. so a tutorial lets only one be used.
    /// </summary>
    public void EnablePowerUpsInHUD(bool freeFloat, bool stopTime, bool score2x, bool dynamite)
    {
        _powerUpsEnabledInHud[0] = freeFloat;
        _powerUpsEnabledInHud[1] = stopTime;
        _powerUpsEnabledInHud[2] = score2x;
        _powerUpsEnabledInHud[3] = dynamite;
        RefreshPowerUps();
    }

    private void ResetHud()
    {
        if (_scoreBar != null && _level != null)
        {
            _scoreBar.Reset(_level.star1Threshold, _level.star2Threshold, _level.star3Threshold);
        }
        UpdateHud();
    }

    private void UpdateHud()
    {
        if (_hud == null)
        {
            return;
        }
        if (_lbScore != null)
        {
            _lbScore.text = _score.ToString();
        }
        if (_lbTime != null)
        {
            _lbTime.text = GetTimeLeft().ToString();
        }
        if (_lbDiamonds != null)
        {
            _lbDiamonds.text = _diamonds.ToString() + "/" + GetDiamondsToComplete().ToString();
        }
        if (_lbTokens != null)
        {
            _lbTokens.text = _tokens.ToString();
        }
        if (_scoreBar != null)
        {
            _scoreBar.SetScore(_score);
        }
    }

    private UILabel FindHudLabel(string name)
    {
        Transform child = FindInHud(_hud.transform, name);
        return child != null ? child.GetComponent<UILabel>() : null;
    }

    private static Transform FindInHud(Transform parent, string name)
    {
        foreach (Transform child in parent)
        {
            if (child.name == name)
            {
                return child;
            }
            Transform found = FindInHud(child, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
    #endregion
}
