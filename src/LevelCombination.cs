/*
 * Holds a pair of color indices, a primary and a secondary.
 */
using UnityEngine;

public struct LevelCombination
{
    public int color1;
    public int color2;
    public LevelCombination(int priCol, int secCol)
    {
        color1 = priCol;
        color2 = secCol;
    }
}
