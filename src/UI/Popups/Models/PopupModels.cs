// The popup controllers import this namespace; none of the game's types lives in it.
namespace UI.Popups.Models
{
}
