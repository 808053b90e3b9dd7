/*
 * Holds achievement records: SavedInfo keeps only an id, while InProgress copies the id of an
 * AchievementDataModel and passes that template's rules text to BaseInProgress.
 * AchievementDataModel reads Id and Rules through the base model's property store with an empty
 * string as the default, and neither can be set from outside the class.
 */
using UnityEngine;


//-----------------------------------------------------------------------------------------------------------
public class Achievement
{
  //-----------------------------------------------------------------------------------------------------------
  public class SavedInfo
  {
    public SavedInfo(string id)
    {
      Id = id;
    }

    public string Id { get; private set; }
  }

  //-----------------------------------------------------------------------------------------------------------
  public class InProgress : BaseInProgress
  {
    /// <summary>
    /// The base constructor receives the rules text before this body runs, so Id is still unset
    /// while BaseInProgress is being built.
    /// </summary>
    public InProgress(AchievementDataModel template) : base(template.Rules)
    {
      Id = template.Id;
    }

    public string Id { get; private set; }
  }
}


//-----------------------------------------------------------------------------------------------------------
public class AchievementDataModel : BaseDataModel
{
  public AchievementDataModel() {}

  //-----------------------------------------------------------------------------------------------------------
  public string Id
  {
    get { return GetProperty<string>(string.Empty, "Id"); }
    private set { SetProperty<string>(value, "Id"); }
  }
  
  //-----------------------------------------------------------------------------------------------------------
  public string Rules
  {
    get { return GetProperty<string>(string.Empty, "Rules"); }
    private set { SetProperty<string>(value, "Rules"); }
  }
}
