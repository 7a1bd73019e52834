/*
 * Resets the board for a round from the server game config. It places the repair bonus from the
 * piston count, reinitializes every live bonus and obstacle, empties the score containers,
 * scatters coins, and finally closes the loading overlay. Coins go into a random multiplier-2
 * container when their position is "x2", and into a random multiplier-4 container otherwise.
 * Containers must be reset before coins are added, because the reset zeroes their coin counts and
 * hides their coins.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BobInitGameManager : MonoBehaviour
{
    [Header("Bonus Items")]
    [SerializeField]
    private RepareBonusHandler _repareBonusHandler;
    [SerializeField]
    private ScoreContainerHandler[] _scoreContainers;

    private APIJSON.MAINTENANCE.GameConfig _gameConfig;
    private List<MaintenanceBonusHandler> BonusHandlers => MaintenanceBonusHandler.GetInstances();
    /// <summary>
    /// Holds each obstacle that has run Awake and has not been destroyed, including ones a previous
    /// round shrank away; Init brings them back.
    /// </summary>
    private List<ObstacleHandler> ObstacleHandlers => ObstacleHandler.GetInstances();

    public void InitGame(APIJSON.MAINTENANCE.GameConfig gameConfig)
    {
        _gameConfig = gameConfig;
        InitGame();
    }

   private void InitGame()
    {
        _repareBonusHandler.Init(_gameConfig.piston); 
        InitBonus();
        InitObstacles();
        InitScoreContainers();
        InitAmCoins();

        // Closes the overlay opened by the rules or play request once the board is ready.
        FullScreenLoader.InfiniteLoader.StaticEndLoading(0.0f);
    }

    private void InitBonus()
    {
        foreach(MaintenanceBonusHandler bonusHandler in BonusHandlers)
        {
            bonusHandler.Init();
        }
    }

    private void InitObstacles()
    {
        foreach (ObstacleHandler obstacleHandler in ObstacleHandlers)
        {
            obstacleHandler.Init();
        }
    }

    private void InitScoreContainers()
    {
        foreach (ScoreContainerHandler scoreContainer in _scoreContainers)
        {
            scoreContainer.Reset();
        }
    }

    private void InitAmCoins()
    {
        // Containers are grouped by their inspector value. For example, with two x2 containers
        // each x2 coin goes to index 0 or 1, because integer Random.Range excludes its upper
        // bound.
        ScoreContainerHandler[] containers4 = _scoreContainers.Where(x => x.GetValue() == 4).ToArray();
        ScoreContainerHandler[] containers2 = _scoreContainers.Where(x => x.GetValue() == 2).ToArray();

        int n2 = containers2.Length;
        int n4 = containers4.Length;

        foreach (APIJSON.MAINTENANCE.AmCoinConfig amCoin in _gameConfig.amcoins)
        {
            if (amCoin.positionOn.Equals(scorePosition2))
                containers2[Random.Range(0, n2)].AddAMCoin();
            else
                containers4[Random.Range(0, n4)].AddAMCoin();
        }
    }

    #region Debug Data

    private const string scorePosition2 = "x2";
    private const string scorePosition4 = "x4";

    private APIJSON.MAINTENANCE.GameConfig GetFakeConfig(APIJSON.MAINTENANCE.GameConfig gameConfig)
    {
        gameConfig.piston = 1;

        _gameConfig.amcoins = new APIJSON.MAINTENANCE.AmCoinConfig[4];
        _gameConfig.amcoins[0] = new APIJSON.MAINTENANCE.AmCoinConfig();
        _gameConfig.amcoins[0].positionOn = scorePosition2;
        _gameConfig.amcoins[1] = new APIJSON.MAINTENANCE.AmCoinConfig();
        _gameConfig.amcoins[1].positionOn = scorePosition2;
        _gameConfig.amcoins[2] = new APIJSON.MAINTENANCE.AmCoinConfig();
        _gameConfig.amcoins[2].positionOn = scorePosition2;
        _gameConfig.amcoins[3] = new APIJSON.MAINTENANCE.AmCoinConfig();
        _gameConfig.amcoins[3].positionOn = scorePosition4;

        return gameConfig;
    }

    #endregion
}
