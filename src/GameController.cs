/*
 * Runs the two-player repair loop. Player one clears arrows, those key presses are recorded and
 * reversed into the sequence player two must replay, and all of it has to finish before the timer
 * runs out. Awake picks a random missing piece and finds both controllers, and Start spawns the
 * first arrows. Each controller calls back here when its turn ends. OnRoundEnd counts the repair,
 * may raise difficulty, picks a new piece and respawns arrows. SetGameOver stops both players and
 * shows the result screen, and Return then reloads the scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public enum AssembleObjectType
{
    Chair,
    Car,
    Heart,
    Vase,
    Shoes,
    Robot,
    Code
}

public class GameController : MonoBehaviour
{
    private PlayerOneController _playerOneController;
    private PlayerTwoController _playerTwoController;
    private bool _playerOneActivity;
    private bool _playerTwoActivity;
    [HideInInspector] public List<KeyCode> PlayerOneInputs;
    /// <summary>
    /// Static, so PlayerTwoController reads it through the class. After player one's turn it is the
    /// same list object as PlayerOneInputs, so removing entries here shrinks that list too.
    /// </summary>
    [HideInInspector] public static List<KeyCode> ExpectedInputs;
    [HideInInspector] public static AssembleObjectType CurrentAssembleObjectType;
    /// <summary>
    /// Parallel to MissingPiecePrefabs: one random index reads both lists, so entry i must be the
    /// type of prefab i.
    /// </summary>
    public List<AssembleObjectType> MissingPiecePrefabTypes;
    public List<GameObject> MissingPiecePrefabs;
    private GameObject _selectedMissingPiece;
    public Animator PlayerOnePanel;
    public Animator PlayerTwoPanel;

    public GameObject GameOverScreen;
    public Text GameOverScreenLostPlayer;
    public Text GameOverScreenScore;
    public AudioClip RoundEndSound;
    public Slider TimeSlider;

    /// <summary>
    /// Starts at 1 and rises by one every five repaired objects. The arrow spawner uses it as the
    /// low end of the arrow count.
    /// </summary>
    public int Difficulty
    {
        get { return _difficulty; }
        private set { }
    }

    private int _repairedObjects;
    private int _difficulty;
    private bool _isGameOver;
    private bool _isPlayerOneLost;
    private bool _timedOut;

    private float _time;
    /// <summary>
    /// Amount the timer loses per physics step. It grows every step and is not reset between
    /// rounds, so later rounds drain faster.
    /// </summary>
    private float _timeDropDelta;

    private int _health;

    private void Awake()
    {
        _difficulty = 1;
        GameOverScreen.SetActive(false);
        _isGameOver = false;
        _time = 100;
        _timeDropDelta = 0.02f;
        
        _playerOneController = GameObject.FindGameObjectWithTag("PlayerOneController").GetComponent<PlayerOneController>();
        _playerTwoController = GameObject.FindGameObjectWithTag("PlayerTwoController").GetComponent<PlayerTwoController>();
        
        int prefabIndex = Random.Range(0, MissingPiecePrefabs.Count);
        CurrentAssembleObjectType = MissingPiecePrefabTypes[prefabIndex];
        // The piece is parented to player one's controller and stays hidden until player one has
        // cleared every arrow.
        _selectedMissingPiece =
            Instantiate(MissingPiecePrefabs[prefabIndex], _playerOneController.transform);
        _selectedMissingPiece.SetActive(false);
        
        Debug.Log(CurrentAssembleObjectType.ToString());
        
    }

    public void SetPlayerOneActivity(bool activity)
    {
        _playerOneActivity = activity;
        _playerTwoActivity = !activity;
        // Only one panel is marked active at a time, because player two's flag is always the
        // opposite of player one's.
        PlayerOnePanel.SetBool("active", _playerOneActivity);
        PlayerTwoPanel.SetBool("active", _playerTwoActivity);
    }

    public void MissingPieceRevealed()
    {
        _playerOneController.PlayerOneGameObject.SetActive(false);
        _selectedMissingPiece.SetActive(true);
    }

    public void OnPlayerOneTurnEnd()
    {
        // Hands control to player two, then turns the recorded key presses into the sequence
        // player two must match.
        SetPlayerOneActivity(false);
        _playerOneController.IsPlayerOneActive = _playerOneActivity;
        _playerTwoController.IsPlayerTwoActive = _playerTwoActivity;
        CreateExpectedList();
    }

    public void OnPlayerTwoTurnEnd()
    {
        // Hides player two's figure and the revealed piece, gives control back to player one, then
        // starts the next round.
        _playerTwoController.PlayerTwoGameObject.SetActive(false);
        _selectedMissingPiece.SetActive(false);
        SetPlayerOneActivity(true);
        _playerOneController.IsPlayerOneActive = _playerOneActivity;
        _playerTwoController.IsPlayerTwoActive = _playerTwoActivity;
        OnRoundEnd();
    }

    public void OnRoundEnd()
    {
        // In the normal turn flow both names refer to one list, so these two calls clear the same
        // recorded inputs.
        ExpectedInputs.Clear();
        PlayerOneInputs.Clear();
        // Each controller drops its old arrow state before new arrows are spawned below, so player
        // two's cleanup does not touch the new copies.
        _playerOneController.OnRoundEnd();
        _playerTwoController.OnRoundEnd();
        _repairedObjects += 1;
        Destroy(_selectedMissingPiece);
        
        // Example: after the 5th, 10th and 15th repair, difficulty goes from 1 to 2, 3 and 4.
        if (_repairedObjects % 5 == 0)
        {
            _difficulty += 1;
        }

        Debug.Log(_difficulty);
        
        int newPrefabIndex = Random.Range(0, MissingPiecePrefabs.Count);
        CurrentAssembleObjectType = MissingPiecePrefabTypes[newPrefabIndex];
        _selectedMissingPiece =
            Instantiate(MissingPiecePrefabs[newPrefabIndex], _playerOneController.transform);
        _selectedMissingPiece.SetActive(false);
        
        _playerOneController.SpawnRandomArrows();
        _playerOneController.PlayerOneGameObject.SetActive(true);
        _playerTwoController.PlayerTwoGameObject.SetActive(true);
        // Refills the timer for the new round; the drain rate keeps its current value.
        _time = 100;
        AudioSource.PlayClipAtPoint(RoundEndSound, transform.position);
        

    }

    private void CreateExpectedList()
    {
        // Reversed in place: if player one pressed W, D, S, player two must enter S, D, W.
        PlayerOneInputs.Reverse();
        ExpectedInputs = PlayerOneInputs;
    }

    public void PassSpawnedArrowsToPlayerTwo(List<GameObject> spawnedArrows)
    {
        // Player two receives the list itself and makes its own copies of the arrows.
        _playerTwoController.SetSpawnedArrowsList(spawnedArrows);
    }

    /// <summary>
    /// lostSide 0 means player one lost, 1 means player two lost, and 2 means the timer ran out.
    /// Clearing both activity flags stops each controller's Update from reading keys.
    /// </summary>
    public void SetGameOver(int lostSide)
    {
        if (lostSide == 0)
        {
            _isPlayerOneLost = true;
        }
        if (lostSide == 1)
        {
            _isPlayerOneLost = false;
        }
        if (lostSide == 2)
        {
            _timedOut = true;
        }
        _playerOneController.IsPlayerOneActive = false;
        _playerTwoController.IsPlayerTwoActive = false;
        TimeSlider.gameObject.SetActive(false);
        GameOver();
    }

    private void GameOver()
    {
        GameOverScreen.SetActive(true);
        // The timeout message is written last, so it replaces the player message whenever the
        // timer ended the game.
        if (_isPlayerOneLost) GameOverScreenLostPlayer.text = "Player One Lost!";
        if (!_isPlayerOneLost) GameOverScreenLostPlayer.text = "Player Two Lost!";
        if (_timedOut) GameOverScreenLostPlayer.text = "Time run out!";
        GameOverScreenScore.text = "You repaired " + _repairedObjects.ToString() + " objects.";
        _isGameOver = true;
    }

    private void Start()
    {
        _playerOneController.SpawnRandomArrows();
        SetPlayerOneActivity(true);
        _playerOneController.IsPlayerOneActive = _playerOneActivity;
        _playerTwoController.IsPlayerTwoActive = _playerTwoActivity;
        _repairedObjects = 0;
    }

    private void Update()
    {
        // Reloading the scene rebuilds its objects, which starts the score, timer and difficulty
        // over.
        if (_isGameOver && Input.GetKeyDown(KeyCode.Return))
        {
            SceneManager.LoadScene("GameScene");
        }
        // The _isGameOver check keeps the timeout from firing again on later frames.
        if (!_isGameOver && _time <= 0F)
        {
            SetGameOver(2);
        }
        
        
    }

    private void FixedUpdate()
    {
        // Example: the first physics step removes 0.02 and the hundredth removes 0.02 + 99 ×
        // 0.0003 = 0.0497.
        _time -= _timeDropDelta;
        _timeDropDelta += 0.0003f;
        TimeSlider.value = _time;
    }
}
