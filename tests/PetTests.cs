/*
 * Checks the spawned pet's body and outfits, its music setting and the sound pool, each reached
 * through the game's manager singletons after boot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PetTests : GameTest
{
	[Fact]
	public void TheBodyBlendFollowsAFatChange()
	{
		BootUntilThePetIsSpawned();
		Player player = Player.Instance;

		// Fat at 30 should set the body's Fat blend shape to 30 and the fat pose layer to 0.3, one
		// hundredth of that.
		MonoBehaviourSingleton<StatsManager>.Instance.SetResource(StatDataModel.EnumStatsType.FAT, 30f);
		Wait(0.1f);

		Mesh body = player.skinnedMesh.sharedMesh;
		Assert.Equal(30f, player.skinnedMesh.GetBlendShapeWeight(body.GetBlendShapeIndex("Fat")), 1);
		Assert.Equal(0.3f, player.animator.GetLayerWeight(player.animator.GetLayerIndex(AnimationConstants.Layers.FatPose)), 2);
	}

	[Fact]
	public void AnOutfitChangeEquipsTheNewOneAndRemovesTheOld()
	{
		BootUntilThePetIsSpawned();
		Player player = Player.Instance;
		var outfits = MonoBehaviourSingleton<WardrobeItemsManager>.Instance.GetWardrobeItems();
		WardrobeDataModel cap = outfits.Find(w => w.PrefabName == "Wearable1");
		WardrobeDataModel belt = outfits.Find(w => w.PrefabName == "Wearable2");
		Transform head, hips;
		// The wearables attach to these bones, so their child counts show what is worn.
		Assert.True(player.TryGetBone(HumanBodyBones.Head, out head));
		Assert.True(player.TryGetBone(HumanBodyBones.Hips, out hips));

		player.SetWardrobe(cap);
		Wait(0.1f);
		Assert.Equal("Wearable1(Clone)", player.GetComponentsInChildren<PlayerWardrobe>().Single().name);
		Assert.Equal(1, head.childCount);

		// The belt replaces the cap: the cap's clone leaves the head and a single wearable remains
		// on the player.
		player.SetWardrobe(belt);
		Wait(0.1f);
		PlayerWardrobe worn = player.GetComponentsInChildren<PlayerWardrobe>().Single();
		Assert.Equal("Wearable2(Clone)", worn.name);
		Assert.Equal(0, head.childCount);
		Assert.Equal(1, hips.childCount);
		Assert.Same(belt, MonoBehaviourSingleton<WardrobeItemsManager>.Instance.CurrentWardrobe);

		// The outfit follows the body's fat blend.
		SkinnedMeshRenderer outfit = worn.GetComponentInChildren<SkinnedMeshRenderer>();
		Assert.Equal(player.GetFatBlendAmount(), outfit.GetBlendShapeWeight(outfit.sharedMesh.GetBlendShapeIndex("Fat")), 1);
	}

	[Fact]
	public void MusicOffAndOnThroughThePlayerSettingsReachesTheSoundManager()
	{
		BootUntilThePetIsSpawned();
		Assert.True(MusicPlaying());

		// Turning music off through PlayerManager stops the looping sound within a second.
		MonoBehaviourSingleton<PlayerManager>.Instance.ActiveMusic(false);
		Wait(1f);
		Assert.False(MusicPlaying());

		// The choice survives a restart.
		Restart();
		// Restart is not followed by a second Boot, so only the wait for the pet is needed.
		BootUntilThePetIsSpawned(false);
		Assert.False(MusicPlaying());

		MonoBehaviourSingleton<PlayerManager>.Instance.ActiveMusic(true);
		Wait(1f);
		Assert.True(MusicPlaying());

		MonoBehaviourSingleton<PlayerManager>.Instance.ActiveAudio(false);
		// Turning audio off mutes every sound but the UI ones.
		Assert.True(MonoBehaviourSingleton<SoundManager>.Instance.MuteAllExceptUI);
	}

	[Fact]
	public void AnEndedSoundFreesItsPoolSlot()
	{
		BootUntilThePetIsSpawned();
		int free = FreeSounds();

		// As the eating clip's animation event does.
		Player.Instance.animationEventDispatcher.SendMessage("OnAnimationEvent", "StartEating");
		Sound eating = Object.FindObjectsOfType<Sound>().Single(s => s.Clip.name == "eat");
		Assert.True(eating.IsPlaying);
		// The eating clip holds one slot of the pool.
		Assert.Equal(free - 1, FreeSounds());

		// A placeholder clip lasts one second.
		Wait(1.5f);
		Assert.False(eating.gameObject.activeSelf);
		Assert.Equal(free, FreeSounds());
	}

	private static void BootUntilThePetIsSpawned(bool boot = true)
	{
		if (boot)
		{
			Boot();
		}
		// Polls for the pet for up to 300 frames of 1/30 second, which is ten seconds.
		for (int i = 0; i < 300 && Player.Instance == null; i++)
		{
			Wait(1f / 30f);
		}
		Assert.NotNull(Player.Instance);
		Wait(0.1f);
	}

	// The music is the one looping sound.
	private static bool MusicPlaying()
	{
		return Object.FindObjectsOfType<Sound>().Any(s => s.IsPlaying && s.GetComponent<AudioSource>().loop);
	}

	private static int FreeSounds()
	{
		// Inactive Sound children are the free slots, and passing true includes them in the
		// search.
		return MonoBehaviourSingleton<SoundManager>.Instance.GetComponentsInChildren<Sound>(true).Count(s => !s.gameObject.activeSelf);
	}
}
