// Stand-in for the games service's multiplayer types that the first commit's delegates name; no
// multiplayer service is rebuilt, so they are empty.
namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}
