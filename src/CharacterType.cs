/*
 * Two character kinds with explicit values: enemy 0 and player 1.
 */
using UnityEngine;

public enum CharacterType
{
    enemy = 0,
    player = 1
}
