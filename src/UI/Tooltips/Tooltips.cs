// HUDActivitiesViewController imports this namespace; none of the game's types lives in it.
namespace UI.Tooltips
{
}
