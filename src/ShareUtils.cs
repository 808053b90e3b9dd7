using System.IO;

/// <summary>
/// Hands a file to the device's share sheet; its answer is raised as ShareMedia.
/// </summary>
public static class ShareUtils
{
	private const string ImageType = "image/png";

	public static void ShareImage(string path, string message)
	{
		Share.ShareSheet.ShareFile(path, ImageType, message, success =>
		{
			MonoBehaviourSingleton<GameEngine>.Instance.EventManager.Raise(new GameEvents.ShareMedia
			{
				Success = success,
				Method = "ShareImage",
				ContentName = Path.GetFileName(path),
				ContentType = ImageType,
				ContentId = path
			});
		});
	}
}
