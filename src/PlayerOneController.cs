/*
 * Runs player one's turn. It spawns a random set of direction arrows around player one's figure.
 * Each matching W, S, D or A press removes one arrow, records that key in the game controller and
 * advances the figure's sprite. When no arrows remain it reveals the missing piece and waits for
 * Space to end the turn. A key with no matching arrow, or a second Space press before the turn can
 * end, ends the game as player one's loss.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerOneController : MonoBehaviour
{
    /// <summary>
    /// Set by the game controller; while false, Update ignores every key.
    /// </summary>
    [HideInInspector] public bool IsPlayerOneActive;
    /// <summary>
    /// Needs at least four sprites: 0 at the start, 1 and 2 while arrows are removed, and 3 when
    /// all are gone.
    /// </summary>
    public List<Sprite> PlayerOneSpritesList;
    public GameObject PlayerOneUpArrowPrefab;
    public GameObject PlayerOneDownArrowPrefab;
    public GameObject PlayerOneRightArrowPrefab;
    public GameObject PlayerOneLeftArrowPrefab;
    public GameController GameController;
    public GameObject PlayerOneSpaceReady;
    [HideInInspector] public GameObject PlayerOneGameObject;
    private SpriteRenderer _playerOneGameObjectSpriteRenderer;
    private List<GameObject> _spawnedArrowsList;
    /// <summary>
    /// Marks a Space press made while arrows remain, so that a second such press counts as a loss.
    /// </summary>
    private bool _spacePressed;
    private int _lastSpriteNumber;

    private void Start()
    {
        _spawnedArrowsList = new List<GameObject>();
        PlayerOneGameObject = GameObject.FindGameObjectWithTag("PlayerOne");
        PlayerOneGameObject.transform.position = new Vector2(-9, 0);
        _playerOneGameObjectSpriteRenderer = PlayerOneGameObject.GetComponent<SpriteRenderer>();
        _playerOneGameObjectSpriteRenderer.sprite = PlayerOneSpritesList[0];
        _spacePressed = false;
    }

    private void Update()
    {
        if (IsPlayerOneActive)
        {
            if (Input.GetKeyDown(KeyCode.W))
            {
                RemoveArrow("UpArrow", KeyCode.W);
            }

            if (Input.GetKeyDown(KeyCode.S))
            {
                RemoveArrow("DownArrow", KeyCode.S);
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                RemoveArrow("RightArrow", KeyCode.D);
            }
    
            if (Input.GetKeyDown(KeyCode.A))
            {
                RemoveArrow("LeftArrow", KeyCode.A);
            }

            // Runs every frame while the list is empty. This keeps the piece revealed and clears
            // the Space flag before the Space check below.
            if (!_spawnedArrowsList.Any())
            {
                PlayerOneSpaceReady.SetActive(true);
                GameController.MissingPieceRevealed();
                _spacePressed = false;
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                // With arrows left, the first Space only sets the flag and the second loses the
                // game. Once all arrows are gone the flag was just cleared, so Space ends the
                // turn.
                if (PlayerOneSpaceReady.activeInHierarchy && !_spacePressed)
                {
                    GameController.OnPlayerOneTurnEnd();
                    PlayerOneSpaceReady.SetActive(false);
                }
                else if (_spacePressed)
                {
                    GameController.SetGameOver(0);
                }
                _spacePressed = true;
            }
            
        }
    }

    private void RemoveArrow(string tag, KeyCode keycode)
    {
        // Any arrow with this tag may go, so presses can come in any order. That order is still
        // recorded in PlayerOneInputs for player two.
        if (_spawnedArrowsList.Any(x => x.CompareTag(tag)))
        {
            GameController.PlayerOneInputs.Add(keycode);
            var arrow = _spawnedArrowsList.FirstOrDefault(x => x.CompareTag(tag));
            Destroy(arrow);
            _spawnedArrowsList.Remove(arrow);
            _lastSpriteNumber += 1;
            if (!_spawnedArrowsList.Any())
            {
                _playerOneGameObjectSpriteRenderer.sprite = PlayerOneSpritesList[3];
            }
            else 
            {
                // Example with five arrows: the sprite goes 1, 2, 2, 2, then 3 on the last
                // removal.
                if (_lastSpriteNumber < 3)
                {
                    _playerOneGameObjectSpriteRenderer.sprite = PlayerOneSpritesList[_lastSpriteNumber];
                }
            }
        }
        else
        {
            GameController.SetGameOver(0);
        }
    }

    public void OnRoundEnd()
    {
        _spawnedArrowsList.Clear();
        _spacePressed = false;

    }

    public void SpawnRandomArrows()
    {
        // The int overload of Random.Range excludes its upper bound, so difficulty 1 gives 1 to 3
        // arrows.
        int arrowCount = Random.Range(GameController.Difficulty, GameController.Difficulty + 3);
        int up = 0;
        int down = 0;
        int right = 0;
        int left = 0;
        while (arrowCount > 0)
        {
            // Each quarter of Random.value picks a direction. If that direction already holds four
            // arrows, nothing is placed and the loop draws again.
            float randomValue = Random.value;
            Vector3 playerOnePosition = PlayerOneGameObject.transform.position;
            if (randomValue < 0.25f && up < 4)
            {
                GameObject newUpArrow = Instantiate(PlayerOneUpArrowPrefab);
            // Arrows of one direction stack outward: the first up arrow sits 5 units above player
            // one, the second 6, and so on.
            newUpArrow.transform.position = new Vector3(playerOnePosition.x, playerOnePosition.y + 5 + up);
            newUpArrow.transform.parent = PlayerOneGameObject.transform;
            _spawnedArrowsList.Add(newUpArrow);
            up += 1;
            arrowCount -= 1;
            } else if (0.25f <= randomValue && randomValue < 0.5f && down < 4)
            {
                GameObject newDownArrow = Instantiate(PlayerOneDownArrowPrefab);
                newDownArrow.transform.position = new Vector3(playerOnePosition.x, playerOnePosition.y - 5 - down);
                newDownArrow.transform.parent = PlayerOneGameObject.transform;
                _spawnedArrowsList.Add(newDownArrow);
                down += 1;
                arrowCount -= 1;
            } else if (0.5f <= randomValue && randomValue < 0.75f && right < 4)
            {
                GameObject newRightArrow = Instantiate(PlayerOneRightArrowPrefab);
                newRightArrow.transform.position = new Vector3(playerOnePosition.x + 5 + right, playerOnePosition.y);
                newRightArrow.transform.parent = PlayerOneGameObject.transform;
                _spawnedArrowsList.Add(newRightArrow);
                right += 1;
                arrowCount -= 1;
            } else if (0.75f <= randomValue && left < 4)
            {
                GameObject newLeftArrow = Instantiate(PlayerOneLeftArrowPrefab);
                newLeftArrow.transform.position = new Vector3(playerOnePosition.x - 5 - left, playerOnePosition.y);
                newLeftArrow.transform.parent = PlayerOneGameObject.transform;
                _spawnedArrowsList.Add(newLeftArrow);
                left += 1;
                arrowCount -= 1;
            }
        }
        // Passed right after spawning, before any arrow is removed, so player two copies the full
        // set.
        GameController.PassSpawnedArrowsToPlayerTwo(_spawnedArrowsList);
        // Resets the sprite step so the next removal shows sprite 1.
        _lastSpriteNumber = 0;
        _playerOneGameObjectSpriteRenderer.sprite = PlayerOneSpritesList[0];
    }
}
