/*
 * Draws an int in [0, max) that differs from the last caches.Length results, which are kept in a
 * ring buffer whose −1 slots never match.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomWithCache
{
    public int[] caches;
    public int current;
    public int max;
    public RandomWithCache(int max, int length)
    {
        caches = new int[length];
        for (int i = 0; i < length; i++)
        {
            caches[i] = -1;
        }
        this.max = max;
    }
    public int Random()
    {
        int output = UnityEngine.Random.Range(0, max);
        int findTimes = 0;
        for (int i = 0; i < caches.Length; i++)
        {
            if (output == caches[i])
            {
                // On a clash, steps to the next value and rescans: with max 3 and 0 and 1 cached,
                // a draw of 0 becomes 2. More than max steps returns −1.
                output = (output + 1) % max;
                i = -1;
                findTimes++;
            }
            if (findTimes > max)
            {
                return -1;
            }
        }
        caches[current] = output;
        current = (current + 1) % caches.Length;
        return output;
    }
}
