using Ads;
using UnityEngine;

/// <summary>
/// Shows the ads at the placements the game names: interstitials, none once Remove Ads is bought, and
/// rewarded videos that grant their reward when watched to the end.
/// </summary>
public class AdsManager : MonoBehaviourSingleton<AdsManager>, ManagerInterface
{
	void Awake()
	{
		GameEngine.Instance.AddManager(this);
	}

	public void Initialize() { }

	public void PostInitialize() { }

	public bool Ready() { return true; }

	public void ShowInterstitial(string placement)
	{
		if (AdsRemoved())
		{
			Debug.LogFormat("[AdsManager] No interstitial at {0}: ads removed", placement);
			return;
		}
		AdNetwork.ShowInterstitial(placement, null);
	}

	/// <summary>
	/// The reward goes through PlayerManager.AddReward once the video is watched to the end; addRewardFlag
	/// is handed on as AddReward's third argument.
	/// </summary>
	public void ShowRewardedVideo(IncentivesDataModel.EnumIncentiveType incentiveType, int amount, bool addRewardFlag, bool comeFromNextLevelUI)
	{
		string placement = comeFromNextLevelUI ? "LevelUpReward" : incentiveType.ToString();
		AdNetwork.ShowRewardedVideo(placement, watched =>
		{
			if (watched)
			{
				MonoBehaviourSingleton<PlayerManager>.Instance.AddReward(incentiveType, amount, addRewardFlag);
			}
		});
	}

	/// <summary>Remove Ads is a special pack: bought means ads removed.</summary>
	private bool AdsRemoved()
	{
		SpecialPackItemsManager packs = MonoBehaviourSingleton<SpecialPackItemsManager>.Instance;
		SpecialPackDataModel removeAds = packs == null ? null : packs.GetSpecialPackByType(SpecialPackDataModel.EnumSpecialPackType.RemoveAds);
		return removeAds != null && removeAds.Purchased();
	}
}
