namespace GooglePlayGames.BasicApi.Multiplayer
{
    // Delegate to notify clients when a match has been received
    // while the game is in the foreground.
    public delegate void MatchDelegate(TurnBasedMatch match,
                                       bool shouldAutoLaunch);
}
