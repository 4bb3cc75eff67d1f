/*
 * Holds string constants whose values equal their own names, plus integer flags ON set to 1 and
 * OFF set to 0.
 */
using UnityEngine;

public class GameTime
{
    public const string LUDO_GAME = "LUDO_GAME";
    public const string LUDO_GOLD = "LUDO_GOLD";
    public const string LUDO_TEXT = "LUDO_TEXT";
    public const string LUDO_GOLD_TEXT = "LUDO_GOLD_TEXT";
    public const string LUDO_PRIME = "LUDO_PRIME";
    public const string LUDO_PRIME_TEXT = "LUDO_PRIME_TEXT";
    
    public const int ON = 1;
    public const int OFF = 0;
}
