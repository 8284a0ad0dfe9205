/*
 * Holds the state of the current run in one shared object created on first use: the chosen car and
 * level, pickups, counters, timers and multiplayer data. Four score values (max distance, level
 * money, bonus points, diamonds) store a hash next to the value each time their setter changes
 * them. VerifyChecksum recomputes those hashes and sets HackDetected on any mismatch. Reset clears
 * per-run values between runs and also clears multiplayer data when asked for a complete reset.
 * CarParameter and CurrentLevel index into shared tables, so CurrentCarIndex and CurrentLevelIndex
 * must be set away from their initial -1 before either is read.
 */
using Assets;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
  public class GameStatus
  {
    #region Checksums

    private int maxDistance;
    private int levelMoney;
    private int levelBonusPoints;
    private int levelDiamonds;
    /// <summary>
    /// Checksums start empty, and VerifyChecksum skips any value whose checksum is empty, so a
    /// value whose setter never changed it is not checked.
    /// </summary>
    private string checksumDistance = string.Empty;
    private string checksumMoney = string.Empty;
    private string checksumBonusPoints = string.Empty;
    private string checksumDiamonds = string.Empty;
    private int _currentLevelIndex;

    #endregion

    private static GameStatus instance;

    /// <summary>
    /// -1 marks that nothing is selected yet; reading CarParameter now would index the car table
    /// with -1, and CurrentLevel would index the level table with -2.
    /// </summary>
    private GameStatus() { CurrentCarIndex = -1; CurrentLevelIndex = -1; }

    public Car CarParameter { get { return Car.AvailableCars[CurrentCarIndex]; } }

    public int CurrentCarIndex { get; set; }

    public Level CurrentLevel
    {
      get
      {
        // 99 and 50 pick the two special levels; any other index is one-based, so index 1 returns
        // AvailableLevels[0].
        if (CurrentLevelIndex == 99)
          return Level.BonusLevel;
        if (CurrentLevelIndex == 50)
          return Level.MultiplayerLevel1;
        return Level.AvailableLevels[CurrentLevelIndex - 1];
      }
    }
    public bool IsBonusLevel { get { return CurrentLevelIndex == 99; } }

    public bool LuckyFuel { get; set; }

    public bool ChestCollected { get; set; }
    public bool DiamondCollected { get; set; }
    public bool CoinCollected { get; set; }

    public bool CarColorChanged { get; set; }
    public float CarColor { get; set; }

    public int CurrentLevelIndex
    {
      get { return _currentLevelIndex; }
      // The backing field is assigned first because IsBonusLevel reads it. LevelIndexForCoinFactor
      // follows every index except 99, so setting 3 and then 99 leaves it at 3.
      set
      {
        _currentLevelIndex = value;
        if (!IsBonusLevel)
          LevelIndexForCoinFactor = value;
      }
    }

    public int LevelIndexForCoinFactor { get; set; }

    public float CurrentFuel { get; set; }

    public float CurrentNitro { get; set; }

    public float CurrentMethane { get; set; }

    public int CurrentStage { get; set; }

    public float CurrentSpeed { get; set; }

    public bool HackDetected { get; set; }

    public int MaxDistance
    {
      get { return maxDistance; }
      // The checksum is recomputed only when the value changes. MoneyLevel, bonus points and
      // diamonds follow the same pattern. Writing a backing field directly would leave a stale
      // hash, and VerifyChecksum would then fail.
      set
      {
        if (maxDistance != value)
        {
          maxDistance = value;
          UpdateChecksumDistance();
        }
      }
    }

    public int PlayTimeInSeconds { get; set; }

    public int LevelMoney
    {
      get { return levelMoney; }
      set
      {
        if (levelMoney != value)
        {
          levelMoney = value;
          UpdateChecksumMoney();
        }
      }
    }

    public int LevelBonusPoints
    {
      get { return levelBonusPoints; }
      set
      {
        if (levelBonusPoints != value)
        {
          levelBonusPoints = value;
          UpdateChecksumBonusPoints();
        }
      }
    }

    public int LevelDiamonds
    {
      get { return levelDiamonds; }
      set
      {
        if (levelDiamonds != value)
        {
          levelDiamonds = value;
          UpdateChecksumDiamonds();
        }
      }
    }

    public float LevelFactor { get; set; }

    public float CoinFactor { get; set; }

    public bool ChestFoundInLevel { get; set; }

    /// <summary>
    /// Diamonds are not counted in this total.
    /// </summary>
    public int TotalPoints { get { return LevelMoney + LevelBonusPoints; } }

    public int SumJumpWidth { get; set; }

    public int SumJumpHeight { get; set; }

    public int SumFlips { get; set; }

    public int SumBackFlips { get; set; }

    public int SumWheelies { get; set; }

    public int SumNitro { get; set; }

    public int SumMethane { get; set; }

    public bool IsInHiddenArea { get; set; }

    public bool IsMultiplayerGame { get; set; }

    public int MultiplayerOpponentId { get; set; }

    public bool TriggerMultiplayerStart { get; set; }

    public MultiPlayerListEntry MultiPlayerGame { get; set; }

    public string MultiPlayerGameReplayGameId { get; set; }

    public List<CarPosition> CurrentCarPositions { get; set; }

    public StartMultiPlayerGamePlayer1Result StartMultiPlayerGamePlayer1Result { get; set; }

    #region Checksums

    private void UpdateChecksumDistance()
    {
      checksumDistance = HashCommonFunctions.ComputeHash(MaxDistance);
    }

    private void UpdateChecksumMoney()
    {
      checksumMoney = HashCommonFunctions.ComputeHash(LevelMoney);
    }

    private void UpdateChecksumBonusPoints()
    {
      checksumBonusPoints = HashCommonFunctions.ComputeHash(LevelBonusPoints);
    }

    private void UpdateChecksumDiamonds()
    {
      checksumDiamonds = HashCommonFunctions.ComputeHash(LevelDiamonds);
    }

    /// <summary>
    /// Passes only when each of the four checksums is empty or equal to a fresh hash of its value.
    /// On failure it flags the shared Instance, which is this object because only Instance calls
    /// the private constructor. Nothing in this class clears the flag afterwards, including Reset.
    /// </summary>
    public bool VerifyChecksum()
    {
      if ((string.IsNullOrEmpty(checksumDistance) || HashCommonFunctions.ComputeHash(MaxDistance) == checksumDistance)
              && (string.IsNullOrEmpty(checksumMoney) || HashCommonFunctions.ComputeHash(LevelMoney) == checksumMoney)
              && (string.IsNullOrEmpty(checksumBonusPoints) || HashCommonFunctions.ComputeHash(LevelBonusPoints) == checksumBonusPoints)
              && (string.IsNullOrEmpty(checksumDiamonds) || HashCommonFunctions.ComputeHash(LevelDiamonds) == checksumDiamonds))
        return true;
      Instance.HackDetected = true;
      return false;
    }

    #endregion


    public TimeSpan TimeLeft { get; set; }

    public GameObject CarGameObject { get; set; }

    public bool IsCarDamaged { get; set; }

    public bool IsShieldActive { get; set; }

    public int ShieldTimeLeftInSeconds { get; set; }

    public bool IsMagnetActive { get; set; }

    public int MagnetTimeLeftInSeconds { get; set; }

    public bool IsInDarkArea { get; set; }

    public bool IsGameOver { get; set; }

    public bool TimeCollected { get; set; }

    public ShowHelpType ShowHelp { get; set; }

    /// <summary>
    /// Score values are reset through their setters, so a nonzero value gets a fresh hash of 0.
    /// CurrentFuel, ShieldTimeLeftInSeconds, HackDetected and the car and level indices keep their
    /// values across this reset.
    /// </summary>
    public void Reset(bool complete)
    {
      IsGameOver = false;
      CurrentStage = 0;
      CurrentSpeed = 0;
      MaxDistance = 0;
      LevelMoney = 0;
      LevelBonusPoints = 0;
      IsCarDamaged = false;
      IsShieldActive = false;
      IsMagnetActive = false;
      CurrentNitro = 0;
      CurrentMethane = 0;
      PlayTimeInSeconds = 0;
      MagnetTimeLeftInSeconds = 0;
      SumJumpWidth = 0;
      SumJumpHeight = 0;
      ChestFoundInLevel = false;
      IsInHiddenArea = false;
      IsInDarkArea = false;
      TimeCollected = false;
      LevelDiamonds = 0;
      CurrentCarPositions = null;
      SumBackFlips = 0;
      SumFlips = 0;
      SumJumpHeight = 0;
      SumJumpWidth = 0;
      SumMethane = 0;
      SumNitro = 0;
      SumWheelies = 0;
      // Multiplayer session data is kept unless a complete reset is asked for, so a partial reset
      // can restart a run inside the same match.
      if (complete)
      {
        MultiPlayerGame = null;
        MultiPlayerGameReplayGameId = null;
        IsMultiplayerGame = false;
        StartMultiPlayerGamePlayer1Result = null;
      }
    }

    /// <summary>
    /// Created on first access and shared by every caller afterwards; all state persists between
    /// runs until Reset changes it.
    /// </summary>
    public static GameStatus Instance
    {
      get
      {
        if (instance == null)
          instance = new GameStatus();
        return instance;
      }
    }
  }

  
}
