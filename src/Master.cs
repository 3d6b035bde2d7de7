/*
 * Holds the shared static game state, starting at Start.
 */
using UnityEngine;

public class Master : MonoBehaviour
{
    public static GameState gameState = GameState.Start;
}
