using UnityEngine;

namespace UI.Popups.Presenters
{
/// <summary>
/// Stats popup whose background texture is picked from the player's current room before the popup
/// is shown.
/// </summary>
public class PopupStatsShareViewPresenter:PopupStatsViewPresenter
{
    //These are a clone of daily stats, with the Background mech overriden to allow elements!
    public UITexture BackgroundEnvironment;
    public Texture2D ScreenshotTexture;

    public override void Show(System.Action endAnimationCallback)
    {

        //Decide and Change the background texture, we use resources since these textures won't be used very often
        //And they are a max of 512x512 small images!
        // Gym background
        if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateGym>() ||
			MonoBehaviourSingleton<GameStateManager>.Instance.PlayerIsInGymActivity)
        {
            // Gym is checked first, so a gym activity wins over any room state. Resources.Load
            // returns null if the named asset is missing.
            this.BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Gym");
        }
        else
        {
            //Bedroom background
            if (MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateBedroom>() ||
                MonoBehaviourSingleton<GameStateManager>.Instance.IsInState<GameStateSleep>())
            {
                // Both the bedroom and sleep states use the bedroom picture.
                this.BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Bedroom");
            }
            else
            {
                // Any other state falls back to the kitchen picture.
                this.BackgroundEnvironment.mainTexture = Resources.Load<Texture>("Background_Kitchen");
            }
        }

        // The background is assigned before the base Show so that it is already in place when the
        // popup appears.
        base.Show(endAnimationCallback);

        //Special case call!
        XpRadialProgressBar.Show();
    }

    public override void Hide(System.Action endAnimationCallback)
    {
        base.Hide(endAnimationCallback);
    }

}
}
