/*
 * Holds one crafting draw: its seed amount, element id and derived cost.
 */
using UnityEngine;

public class Seed
{
    public int seed;
    public int element;
    public int value;
}
