/*
 * Serializable leaderboard row: rank position, score and player nickname.
 */
using System;

[Serializable]
public class RankItem
{
    public int rank;
    public int score;
    public string nickName;
}
