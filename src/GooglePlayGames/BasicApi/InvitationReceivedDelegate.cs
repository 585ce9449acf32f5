namespace GooglePlayGames.BasicApi
{
    using GooglePlayGames.BasicApi.Multiplayer;

    // Delegate to notify clients when an invitation has been recieved
    // while the game is in the foreground.
    public delegate void InvitationReceivedDelegate(
      Invitation invitation,
      bool shouldAutoAccept);
}
