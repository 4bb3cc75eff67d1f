using System;
using UnityEngine;

/// <summary>
/// Loan popup of the lobby; its private-game button asks the lobby to open a game with friends.
/// </summary>
public class LoanManagement : MonoBehaviour
{
    public static event Action onOpenPrivateGame;

    public void OpenPrivateGame()
    {
        if (onOpenPrivateGame != null) onOpenPrivateGame();
    }
}
