/*
 * Serializable data holder for coin and ticket amounts with a time value.
 */
using System;
using UnityEngine;

[Serializable]
public class DailyReward
{
    public int coins;
    public int tickets;
    public double time;
}
