/*
 * Runs player two's turn with faded copies of player one's arrows. Arrow-key presses are accepted
 * only in the order held in GameController.ExpectedInputs, which is player one's sequence
 * reversed. Each correct press makes the matching copy opaque and moves the figure's sprite toward
 * the repaired look for the current object type. When no copies remain, Space ends the turn. A
 * wrong key, or a second Space press before that, ends the game as player two's loss.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerTwoController : MonoBehaviour
{
    [HideInInspector] public bool IsPlayerTwoActive;
    public List<AssembleObjectType> PlayerTwoSpritesListTypes;
    /// <summary>
    /// Four sprites per type, in the order of PlayerTwoSpritesListTypes: index 4*i is the start
    /// sprite, 4*i+1 and 4*i+2 follow placements, and 4*i+3 shows the finished object.
    /// </summary>
    public List<Sprite> PlayerTwoSpritesList;
    [HideInInspector] public GameObject PlayerTwoGameObject;
    private SpriteRenderer _playerTwoGameObjectSpriteRenderer;
    public GameObject PlayerTwoSpaceReady;
    private List<GameObject> _spawnedArrowsList;
    private List<GameObject> _deactivateArrowsList;
    public GameController GameController;
    private bool _spacePressed;
    private int _lastSpriteNumber;
    

    private void Start()
    {
        PlayerTwoGameObject = GameObject.FindGameObjectWithTag("PlayerTwo");
        PlayerTwoGameObject.transform.position = new Vector2(9, 0);
        _playerTwoGameObjectSpriteRenderer = PlayerTwoGameObject.GetComponent<SpriteRenderer>();
        StartCoroutine(InitializePlayerTwoSprite(0.4f));
        _spacePressed = false;
    }

    private void Update()
    {
        if (IsPlayerTwoActive)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                // Arrow keys are translated to player one's W, S, D, A codes so they can be
                // compared with the recorded inputs.
                PlaceArrow("UpArrow", KeyCode.W);
            }

            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                PlaceArrow("DownArrow", KeyCode.S);
            }

            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                PlaceArrow("RightArrow", KeyCode.D);
            }
    
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                PlaceArrow("LeftArrow", KeyCode.A);
            }

            if (!_spawnedArrowsList.Any())
            {
                PlayerTwoSpaceReady.SetActive(true);
                _spacePressed = false;
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (PlayerTwoSpaceReady.activeInHierarchy && !_spacePressed)
                {
                    GameController.OnPlayerTwoTurnEnd();
                    PlayerTwoSpaceReady.SetActive(false);
                }
                else if (_spacePressed)
                {
                    GameController.SetGameOver(1);
                }
                _spacePressed = true;
            }
            
        }
    }
    
    private void PlaceArrow(string tag, KeyCode keycode)
    {
        // An empty expected list means no more presses are wanted, so any further key loses.
        if (GameController.ExpectedInputs.Count != 0)
        {
            if (GameController.ExpectedInputs[0] == keycode)
            {
            GameController.ExpectedInputs.RemoveAt(0);
            // Copies of one direction are interchangeable here; the first pending one with the tag
            // is taken.
            var arrow = _spawnedArrowsList.FirstOrDefault(x => x.CompareTag(tag));
            arrow.transform.parent = PlayerTwoGameObject.transform;
            var color = arrow.GetComponent<SpriteRenderer>().color;
            // Full alpha marks the copy as placed, against the 0.4 alpha of pending copies.
            arrow.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 1f);
            _spawnedArrowsList.Remove(arrow);
            _lastSpriteNumber += 1;
            if (!_spawnedArrowsList.Any())
            {
                // Example: if the current type sits at index 2 in PlayerTwoSpritesListTypes,
                // placements show sprites 9 and 10, and the last one shows 11.
                _playerTwoGameObjectSpriteRenderer.sprite =
                    PlayerTwoSpritesList[4 * PlayerTwoSpritesListTypes.IndexOf(GameController.CurrentAssembleObjectType) + 3];
            }
            else 
            {
                if (_lastSpriteNumber < 3)
                {
                    _playerTwoGameObjectSpriteRenderer.sprite =
                        PlayerTwoSpritesList[4 * PlayerTwoSpritesListTypes.IndexOf(GameController.CurrentAssembleObjectType) + _lastSpriteNumber];
                }
            }
        }
        else
        {
            GameController.SetGameOver(1);
        }
        }
        else
        {
            GameController.SetGameOver(1);
        }
    }
    
    
    public void OnRoundEnd()
    {
        // Destroy takes effect at the end of the frame, so childCount does not shrink during this
        // loop and every placed or pending copy is removed.
        for (int i = 0; i < PlayerTwoGameObject.transform.childCount; i++)
        {
            Destroy(PlayerTwoGameObject.transform.GetChild(i).gameObject);
        }

        _spawnedArrowsList.Clear();

    }

    /// <summary>
    /// Called by the game controller right after player one's arrows spawn; the lists are created
    /// on first use.
    /// </summary>
    public void SetSpawnedArrowsList(List<GameObject> list)
    {
        if (_spawnedArrowsList == null)
        {
            _spawnedArrowsList = new List<GameObject>();
        }

        if (_deactivateArrowsList == null)
        {
            _deactivateArrowsList = new List<GameObject>();
        }

        foreach (var arrow in list)
        {
            var copiedArrow = Instantiate(arrow, PlayerTwoGameObject.transform);
            copiedArrow.transform.parent = PlayerTwoGameObject.transform;
            // Hidden until InitializeArrowSprites shows it 0.4 seconds later.
            copiedArrow.SetActive(false);
            StartCoroutine(InitializeArrowSprites(0.4f, copiedArrow));
            _spawnedArrowsList.Add(copiedArrow);
        }
        StartCoroutine(InitializePlayerTwoSprite(0.4f));
        // Reset so the delayed sprite initializer sees zero unless a copy is placed first.
        _lastSpriteNumber = 0;
    }

    /// <summary>
    /// Started in Start and on every new round; sets the figure to the first of the current type's
    /// four sprites.
    /// </summary>
    private IEnumerator InitializePlayerTwoSprite(float time)
    {
        yield return new WaitForSeconds(time);
        // An arrow placed during the delay has already moved the sprite on.
        if (_lastSpriteNumber == 0)
        {
            _playerTwoGameObjectSpriteRenderer.sprite = PlayerTwoSpritesList[4 * PlayerTwoSpritesListTypes.IndexOf(GameController.CurrentAssembleObjectType)];
        }
    }
    
    /// <summary>
    /// Shows a copy that was hidden when it was made, once the delay has passed.
    /// </summary>
    private IEnumerator InitializeArrowSprites(float time, GameObject arrow)
    {
        yield return new WaitForSeconds(time);
        arrow.SetActive(true);
        var color = arrow.GetComponent<SpriteRenderer>().color;
        // Only arrows still pending fade; one placed during the delay stays opaque.
        if (_spawnedArrowsList.Contains(arrow))
        {
            arrow.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0.4f);
        }
    }
}
